using UnityEngine;

/// <summary>
/// The combat's combo count. CurrentCriLevel is the critical level reached, which picks the
/// critical banner's animation.
/// </summary>
public class ComboCounter : MonoBehaviour
{
	static ComboCounter _instance;

	public int CurrentCriLevel;

	public static ComboCounter Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}
}
