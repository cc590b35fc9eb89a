namespace GarneTo.Core;

/// <summary>
/// Where the pet is and what it is doing along the dock, and the quiet business
/// it gets up to when the machine is not asking anything of it.
///
/// It walks to where it is going and does not hover there: each stop is a place
/// across the dock, and walking up to it gets there the short way.
/// </summary>
public sealed class PetWalk
{
    private readonly Random _random;
    /// <summary>
    /// Points per second along the dock.
    /// </summary>
    public const double WalkSpeed = 24, RunSpeed = 72;

    double? _target;
    /// <summary>
    /// The first quirk comes after 8 seconds of idling; later gaps are drawn at random.
    /// </summary>
    double _restLeft, _quirkLeft, _nextQuirk = 8;

    public PetWalk(Random random)
    {
        _random = random;
        // NaN marks "not placed yet"; Step places the pet in the middle half of the room on its
        // first call.
        Position = double.NaN; // decided on the first step, when the room is known
        Action = PetAction.Sitting;
    }

    /// <summary>Along the dock, in points: 0 the bar's leading edge.</summary>
    public double Position { get; private set; }

    public bool FacesLeft { get; private set; }
    public PetAction Action { get; private set; }

    /// <summary>How long the pet has been doing what it is doing now, to pick a frame with.</summary>
    public double ActionTime { get; private set; }

    /// <summary>
    /// The food, in points along the dock where it was put down. <c>null</c> once
    /// eaten or there had never been any — the pet is then free to walk where it
    /// likes again.
    /// </summary>
    public double? Bowl { get; private set; }
    public const double MealLength = 30;       // 30 sec
    double? _foodLeft;

    /// <summary>
    /// Puts food down: the pet will come and sit on it, eat a while, and only then
    /// get up to anything else. The bowl goes near the leading end of the dock.
    /// </summary>
    public void Feed(double room, double seconds = MealLength)
    {
        _foodLeft = seconds;
        // The bowl sits at 12% of the room as passed now; a later change in room does not move it.
        Bowl = room * 0.12;
        // Clears any walk or pause so the pet heads for the food on the next step.
        _target = null; _restLeft = 0; _quirkLeft = 0;
    }

    /// <summary>
    /// Where the pet walks to next: a place on the dock away from where it is now,
    /// or, when a few tries find none, the far side of the dock.
    /// </summary>
    private double PickTarget(double room)
    {
        // Six tries to find a spot more than a fifth of the room away; if none turns up, fall back
        // to the far side.
        for (var i = 0; i < 6; i++)
        {
            var where = _random.NextDouble() * room;
            if (Math.Abs(where - Position) > room * 0.2) return where;
        }
        return Position < room / 2 ? room * 0.85 : room * 0.15;
    }

    public void Step(double seconds, double room, PetPace pace)
    {
        if (room <= 0) return;
        // Placed at a random point between 25% and 75% of the room.
        if (double.IsNaN(Position)) Position = room * (0.25 + _random.NextDouble() * 0.5);
        // Brings the pet back inside when the room has shrunk since the last step.
        Position = Math.Clamp(Position, 0, room);
        var was = Action;

        if (_foodLeft is { } left && Bowl is { } bowl)
        {
            // Eating wins even if the machine has since got busy.
            var toBowl = bowl - Position;
            // More than a quarter of the room away means it runs to the food, otherwise it walks.
            var runs = Math.Abs(toBowl) > room * 0.25;
            var speed = (runs ? RunSpeed : WalkSpeed) * seconds;
            // Snaps onto the bowl when this step would reach or overshoot it, so it never
            // oscillates around it.
            if (Math.Abs(toBowl) <= speed)
            {
                Position = bowl;
                FacesLeft = false;
                Action = PetAction.Eating;
                _foodLeft = left - seconds;
                // Once the food is finished, both the bowl and the remaining food are cleared, and
                // a 2-second pause follows before wandering.
                if (_foodLeft <= 0) { _foodLeft = null; Bowl = null; _restLeft = 2; }
            }
            else
            {
                FacesLeft = toBowl < 0;
                Position += Math.Sign(toBowl) * speed;
                Action = runs ? PetAction.Running : PetAction.Walking;
            }
        }
        else if (pace.Gait == PetGait.Sitting)
        {
            // Drops the walk target so the next lap starts with a fresh pick.
            _target = null;
            if (pace.IsAsleep) Action = PetAction.Sleeping;
            else Idle(seconds);
        }
        else
        {
            // Pause after arriving somewhere, shown as idling, quirks included.
            if (_restLeft > 0)
            {
                _restLeft -= seconds;
                Idle(seconds);
            }
            else
            {
                _target ??= PickTarget(room);
                var speed = pace.Gait == PetGait.Running ? RunSpeed : WalkSpeed;
                var toTarget = _target.Value - Position;
                FacesLeft = toTarget < 0;
                var step = speed * seconds;
                if (Math.Abs(toTarget) <= step)
                {
                    Position = _target.Value;
                    _target = null;
                    // Pauses are shorter when running (0.4 to 1.4 s) than when walking (1 to 3.5
                    // s).
                    _restLeft = pace.Gait == PetGait.Running ? 0.4 + _random.NextDouble() : 1 + _random.NextDouble() * 2.5;
                }
                else Position += Math.Sign(toTarget) * step;
                Action = pace.Gait == PetGait.Running ? PetAction.Running : PetAction.Walking;
            }
        }

        // Frame time restarts whenever the action changes, so each animation starts on its first
        // frame.
        ActionTime = Action == was ? ActionTime + seconds : 0;
    }

    private void Idle(double seconds)
    {
        // A quirk plays for its full 1.4 seconds before the countdown to the next one resumes.
        if (_quirkLeft > 0)
        {
            _quirkLeft -= seconds;
            Action = PetAction.Quirk;
            return;
        }
        _nextQuirk -= seconds;
        if (_nextQuirk <= 0)
        {
            _quirkLeft = 1.4;
            // The next quirk comes 9 to 21 seconds of idling later.
            _nextQuirk = 9 + _random.NextDouble() * 12;
            Action = PetAction.Quirk;
        }
        else Action = PetAction.Sitting;
    }

    /// <summary>
    /// How quickly each action's frames turn over, in frames a second.
    /// </summary>
    public static double FramesPerSecond(PetAction action) => action switch
    {
        PetAction.Running => 12,
        PetAction.Walking => 7,
        PetAction.Quirk => 4,

        // Estimated: a gulp is a little slower than a step.
        PetAction.Eating => 4,
        PetAction.Sitting => 1.5,
        _ => 1,
    };
}
