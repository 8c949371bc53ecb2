/*
 * Holds a duration as a number plus a unit, choosing the unit when converting from a TimeSpan and
 * converting back through ToTimeSpan.
 */
namespace BriraTra.Swip.Swan.Project;
internal class SwanTimeSpan
{
    public SwanTimeSpan(double value, SwanDurationTimeStep unit)
    {
        Value = value;
        Unit = unit;
    }

    public SwanTimeSpan(TimeSpan timespan)
    {
        // Components, not totals, pick the unit: 90 s has Seconds 30, giving 90 SEC, and 36 h has
        // only Hours 12 set, giving 36 HR. Spans of 500 ms, or negative spans, fall through to a
        // fractional DAY value.
        if (timespan.Seconds > 0)
        {
            Value = timespan.TotalSeconds;
            Unit = SwanDurationTimeStep.SEC;
            return;
        }

        if (timespan.Minutes > 0)
        {
            Value = timespan.TotalMinutes;
            Unit = SwanDurationTimeStep.MIN;
            return;
        }

        if (timespan.Hours > 0)
        {
            Value = timespan.TotalHours;
            Unit = SwanDurationTimeStep.HR;
            return;
        }

        Value = timespan.TotalDays;
        Unit = SwanDurationTimeStep.DAY;
    }

    public double Value { get; set; }

    public SwanDurationTimeStep Unit { get; set; }

    /// <summary>
    /// A unit outside the four handled values throws NotImplementedException.
    /// </summary>
    public TimeSpan ToTimeSpan() => Unit switch
    {
        SwanDurationTimeStep.SEC => TimeSpan.FromSeconds(Value),
        SwanDurationTimeStep.MIN => TimeSpan.FromMinutes(Value),
        SwanDurationTimeStep.HR => TimeSpan.FromHours(Value),
        SwanDurationTimeStep.DAY => TimeSpan.FromDays(Value),
        _ => throw new NotImplementedException()
    };
}
