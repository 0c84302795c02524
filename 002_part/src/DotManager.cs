using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the damage over time of the combat until each runs out.
/// </summary>
public class DotManager : MonoBehaviour
{
	static DotManager _instance;

	List<HIT_DotSys> _dots = new List<HIT_DotSys>();

	public static DotManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public void AddDot(HIT_DotSys dot)
	{
		_dots.Add(dot);
	}

	public void RemoveAllDot()
	{
		_dots.Clear();
	}

	void Update()
	{
		foreach (HIT_DotSys dot in _dots.ToArray())
		{
			float time = Mathf.Min(Time.deltaTime, dot._timeLeft);
			dot._timeLeft -= time;
			if (dot._target != null)
			{
				dot._target.TakeDamage(dot._damagePerSecond * time, dot._source);
			}
			if (dot._timeLeft <= 0f)
			{
				_dots.Remove(dot);
			}
		}
	}
}
