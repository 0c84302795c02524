using UnityEngine;

/// <summary>
/// The combat's combo count: the player's strikes that land in a row; a strike that hits nothing
/// ends the combo. Every HITS_FOR_CRITICAL-th hit in a row is a critical one: it deals
/// CRITICAL_DAMAGE times the damage and shows the critical banner. CurrentCriLevel is the critical
/// level reached, 0 at the combo's first critical and one more at each next up to MAX_CRI_LEVEL,
/// which picks the critical banner's animation.
/// </summary>
public class ComboCounter : MonoBehaviour
{
	public const int HITS_FOR_CRITICAL = 5;

	public const float CRITICAL_DAMAGE = 2f;

	public const int MAX_CRI_LEVEL = 2;

	static ComboCounter _instance;

	public int CurrentCriLevel;

	int _hits;

	public static ComboCounter Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// Whether the player's next strike, if it lands, is a critical one.
	/// </summary>
	public bool NextIsCritical
	{
		get { return (_hits + 1) % HITS_FOR_CRITICAL == 0; }
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// A strike of the player's: one that lands adds to the combo, and a critical one shows the
	/// banner at its level; one that misses ends the combo.
	/// </summary>
	public void CountStrike(bool landed)
	{
		if (!landed)
		{
			_hits = 0;
			return;
		}
		_hits++;
		if (_hits % HITS_FOR_CRITICAL == 0)
		{
			CurrentCriLevel = Mathf.Min(_hits / HITS_FOR_CRITICAL - 1, MAX_CRI_LEVEL);
			EZCriticalBar.Instance.Show(true);
		}
	}
}
