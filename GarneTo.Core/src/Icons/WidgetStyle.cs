using System.Text.Json;
using System.Text.Json.Serialization;

namespace GarneTo.Core.Icons;

// Decoded from a STYLE FILE, never from a widget: a widget cannot grant itself the authority to choose
// its own colours and effects.
public sealed record WidgetStyle(
    double[] Face, double[] Bounds, double Slice, WidgetStyle.Effects Effect,
    WidgetStyle.Fonts Font, WidgetStyle.Weights Weight,
    IReadOnlyDictionary<string, WidgetStyle.Tone> Tones, string DefaultTone,
    IReadOnlyDictionary<string, string> Kinds)
{
    // Every measure is a FRACTION of the artwork.
    public double[] Face { get; init; } = Face;
    public double[] Bounds { get; init; } = Bounds;
    public double Slice { get; init; } = Slice;
    public Effects Effect { get; init; } = Effect;
    public Fonts Font { get; init; } = Font;
    public Weights Weight { get; init; } = Weight;
    public IReadOnlyDictionary<string, Tone> Tones { get; init; } = Tones;
    public string DefaultTone { get; init; } = DefaultTone;
    public IReadOnlyDictionary<string, string> Kinds { get; init; } = Kinds;

    public enum Effects
    {
        Flat,
        Clay,
        Glow,
    }

    public enum Fonts
    {
        Default,
        Rounded,
        Mono,
    }

    public enum Weights
    {
        Regular,
        Medium,
        Semibold,
        Bold,
        Heavy,
    }

    public sealed record Tone(string Base, WidgetContrast.Rgb Ink, WidgetContrast.Rgb Secondary,
        WidgetContrast.Rgb Accent, IReadOnlyList<WidgetContrast.Rgb> Surfaces);

    public Tone ToneFor(string? kindKey)
    {
        // An unknown or absent kind still draws: it wears the style's default tone rather than failing.
        if (kindKey != null && Kinds.TryGetValue(kindKey, out var tone) && Tones.TryGetValue(tone, out var found))
            return found;
        // Decode never builds an empty Tones, so a decoded style always returns a tone here.
        return Tones.TryGetValue(DefaultTone, out var fallback) ? fallback : Tones.Values.FirstOrDefault()!;
    }

    public sealed record Manifest(
        [property: JsonPropertyName("face")] double[]? Face,
        [property: JsonPropertyName("bounds")] double[]? Bounds,
        [property: JsonPropertyName("slice")] double? Slice,
        [property: JsonPropertyName("effect")] string? Effect,
        [property: JsonPropertyName("font")] string? Font,
        [property: JsonPropertyName("weight")] string? Weight,
        [property: JsonPropertyName("tone")] string? Tone,
        [property: JsonPropertyName("tones")] Dictionary<string, ManifestTone>? Tones,
        [property: JsonPropertyName("kinds")] Dictionary<string, string>? Kinds);

    public sealed record ManifestTone(
        [property: JsonPropertyName("base")] string? Base,
        [property: JsonPropertyName("ink")] string? Ink,
        [property: JsonPropertyName("secondary")] string? Secondary,
        [property: JsonPropertyName("accent")] string? Accent,
        [property: JsonPropertyName("surfaces")] string[]? Surfaces);

    // Everything risky is settled here, ONCE, where a colour is still a number: `ink` is measured against
    // every surface the tone lists, because which one wins is decided later by the widget's own data,
    // which no style owns.
    public static WidgetStyle? Decode(Manifest manifest, string folder)
    {
        if (manifest?.Tones is null) return null;
        var root = Path.GetFullPath(folder);
        // The trailing separator keeps a sibling folder that shares the name's start, such as
        // "blue2" beside "blue", from passing the prefix test.
        var prefix = Path.EndsInDirectorySeparator(root) ? root : root + Path.DirectorySeparatorChar;
        var tones = new Dictionary<string, Tone>();
        foreach (var (key, raw) in manifest.Tones)
        {
            var file = raw?.Base;
            if (file is not { Length: > 0 }) continue;
            var artwork = Path.GetFullPath(Path.Combine(folder, file));
            // A tone's artwork must lie inside its own style folder.
            if (!artwork.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || !File.Exists(artwork)) continue;
            var surfaces = (raw!.Surfaces ?? []).Select(WidgetContrast.Rgb.Parse).OfType<WidgetContrast.Rgb>().ToList();
            // With no parsable surface there is nothing to measure ink against, so the whole tone
            // is dropped.
            if (surfaces.Count == 0) continue;
            var ink = WidgetContrast.Ink(WidgetContrast.Rgb.Parse(raw.Ink) ?? WidgetContrast.Rgb.White, surfaces, 4.5);
            // Ink is settled first because secondary and accent fall back to the adjusted ink, and
            // each is then measured again against every surface.
            var secondary = WidgetContrast.Ink(WidgetContrast.Rgb.Parse(raw.Secondary) ?? ink, surfaces, 4.5);
            // Accent needs only 3:1 against each surface, while text needs 4.5:1.
            var accent = WidgetContrast.Ink(WidgetContrast.Rgb.Parse(raw.Accent) ?? ink, surfaces, 3);
            tones[key] = new Tone(artwork, ink, secondary, accent, surfaces);
        }
        if (tones.Count == 0) return null;
        var named = manifest.Tone;
        // If the named default is absent or its tone was dropped, the ordinally first remaining
        // key is used, so the same manifest always gives the same default.
        var fallback = named is not null && tones.ContainsKey(named) ? named : tones.Keys.Order(StringComparer.Ordinal).First();
        // A kind naming a tone the manifest never gave one is dropped, then draws in the default tone.
        var kinds = (manifest.Kinds ?? []).Where(pair => tones.ContainsKey(pair.Value))
            .ToDictionary(pair => pair.Key, pair => pair.Value);
        return new WidgetStyle(
            Rect(manifest.Face) ?? [0, 0, 1, 1], Rect(manifest.Bounds) ?? Rect(manifest.Face) ?? [0, 0, 1, 1],
            Math.Clamp(manifest.Slice ?? 0.3, 0.05, 0.5),
            Parse(manifest.Effect, Effects.Flat), Parse(manifest.Font, Fonts.Default), Parse(manifest.Weight, Weights.Semibold),
            tones, fallback, kinds);
    }

    private static T Parse<T>(string? text, T fallback) where T: struct, Enum =>
        Enum.TryParse<T>(text, ignoreCase: true, out var value) ? value : fallback;

    // Four finite fractions inside the artwork — `x + width <= 1` with SOME `width` left. A rect that
    // fails falls back to the face, never a crash.
    private static double[]? Rect(double[]? values)
    {
        if (values is null || values.Length != 4 || values.Any(v => !double.IsFinite(v))) return null;
        if (values[0] < 0 || values[1] < 0 || values[2] <= 0 || values[3] <= 0) return null;
        // The 0.0001 slack admits sums a hair over 1 from decimal rounding, such as 1.00005, but
        // 1.01 fails.
        return values[0] + values[2] <= 1.0001 && values[1] + values[3] <= 1.0001 ? values : null;
    }
}
