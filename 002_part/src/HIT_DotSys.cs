/// <summary>
/// A damage over time on a character: so much damage a second for so many seconds.
/// </summary>
public class HIT_DotSys
{
	public ActionController _target;

	public ActionController _source;

	public float _damagePerSecond;

	public float _timeLeft;
}
