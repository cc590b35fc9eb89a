/*
 * Reports download and upload rates in bytes per second. Each sample sums the counters of every
 * up, non-loopback interface and divides their growth by the time since the previous sample. A
 * result is reused for two seconds, and History holds the last 30 rates.
 */
using System.Net.NetworkInformation;

namespace GarneTo.App.Widgets;

/// <summary>Download/upload throughput between two samples of the OS interface counters.</summary>
internal sealed class NetworkMeter
{
    readonly List<(double down, double up)> _history = new();
    long _received, _sent;
    DateTime _at;
    (double down, double up) _rate;

    public IReadOnlyList<(double down, double up)> History => _history;

    public (double down, double up) Rate()
    {
        if ((DateTime.Now - _at).TotalSeconds < 2) return _rate;
        long received = 0, sent = 0;
        try
        {
            foreach (var iface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (iface.OperationalStatus != OperationalStatus.Up
                    || iface.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                var stats = iface.GetIPStatistics();
                received += stats.BytesReceived;
                sent += stats.BytesSent;
            }
        }
        catch (Exception) { return _rate; }

        var now = DateTime.Now;
        // The first sample only stores the counters, so the rate stays (0, 0) until a second
        // sample. A failed read keeps both the old rate and the old timestamp.
        if (_at != default)
        {
            var seconds = Math.Max((now - _at).TotalSeconds, 0.1);
            // Counters that fall are clamped to 0; for example, 3,000,000 more bytes over 2.5
            // seconds gives 1,200,000.
            _rate = (Math.Max(received - _received, 0) / seconds,
                     Math.Max(sent - _sent, 0) / seconds);
            _history.Add(_rate);
            if (_history.Count > 30) _history.RemoveAt(0);
        }
        _received = received;
        _sent = sent;
        _at = now;
        return _rate;
    }
}
