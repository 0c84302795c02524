/// <summary>
/// A damage over time, as the hit cores' GetDot and RefreshState take it; no hit makes one.
/// </summary>
public class HIT_DotSys
{
}
