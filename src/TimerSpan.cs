/// <summary>
/// A span of time on a PvP clock.
/// </summary>
public class TimerSpan
{
}
