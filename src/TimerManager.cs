using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Countdowns that call TimerCallBack.onTimeUp(id, passTime) when they run out. register counts
/// game time, which stops while the game is paused; registerReal counts real time. A callback's
/// new timer replaces its pending one of the same id.
/// </summary>
public class TimerManager : MonoBehaviour
{
	class TimerEvent
	{
		public TimerCallBack callback;
		public int id;
		public float time;
		public float startTime;
		public bool repeat;
		public bool isReal;
	}

	static TimerManager _instance;

	List<TimerEvent> _events = new List<TimerEvent>();

	public static TimerManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	static float Now(bool isReal)
	{
		return isReal ? Time.realtimeSinceStartup : Time.time;
	}

	public void register(float time, TimerCallBack callback, bool repeat)
	{
		register(time, callback, 0, repeat);
	}

	public void register(float time, TimerCallBack callback, int id, bool repeat)
	{
		add(time, callback, id, repeat, false);
	}

	public void registerReal(float time, TimerCallBack callback, int id, bool repeat)
	{
		add(time, callback, id, repeat, true);
	}

	void add(float time, TimerCallBack callback, int id, bool repeat, bool isReal)
	{
		TimerEvent e = new TimerEvent();
		e.callback = callback;
		e.id = id;
		e.time = time;
		e.repeat = repeat;
		e.isReal = isReal;
		e.startTime = Now(isReal);
		_events.RemoveAll(old => old.callback == callback && old.id == id);
		_events.Add(e);
	}

	/// <summary>
	/// Removes every game-time timer of the callback; its real-time ones go by removeEventReal.
	/// </summary>
	public void removeAllOfOne(TimerCallBack callback)
	{
		_events.RemoveAll(e => e.callback == callback && !e.isReal);
	}

	/// <summary>
	/// Removes the callback's real-time timers with that id and returns the seconds the last of
	/// them had left (0 when there was none).
	/// </summary>
	public float removeEventReal(TimerCallBack callback, int id)
	{
		float left = 0f;
		foreach (TimerEvent e in _events.FindAll(e => e.callback == callback && e.id == id && e.isReal))
		{
			left = Mathf.Max(0f, e.time - (Now(true) - e.startTime));
			_events.Remove(e);
		}
		return left;
	}

	void Update()
	{
		foreach (TimerEvent e in _events.ToArray())
		{
			float passTime = Now(e.isReal) - e.startTime;
			if (passTime < e.time || !_events.Contains(e))
			{
				continue;
			}
			if (e.repeat)
			{
				e.startTime = Now(e.isReal);
			}
			else
			{
				_events.Remove(e);
			}
			e.callback.onTimeUp(e.id, passTime);
		}
	}
}
