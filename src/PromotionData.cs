/*
 * Holds one timed promotion with a multiplier ratio. init parses the start and end times,
 * getCountDownSeconds seeds a per-second timer, and subTimer advances it and pushes each value to
 * the attached PromotionUI listeners. A non-negative timer means the promotion is running and
 * holds the seconds left. Before the start, the timer holds minus the seconds until start and
 * counts up, then switches to the remaining run time. init must run before the timer methods,
 * which compare against the parsed times.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PromotionData
{
	public string _id;			
	public string _start;			
	public string _end;			
	public float _ratio;			
		
	DateTime _startTime;			
	DateTime _endTime;	
	
	//change by counter
	int _timer;
	
	List<PromotionUI> _ui;
	bool _shouldAdd;
	
	public void init()
	{
		// "0" gives DateTime's default value, which is always in the past. Any other value is six
		// comma-separated fields (year, month, day, hour, minute, second), then moved forward 8
		// hours.
		if (_start == "0")
		{
			_startTime = new DateTime();
		}
		else
		{
			string[] parts = _start.Split(',');
			_startTime=new DateTime( Convert.ToInt32(parts[0]),Convert.ToInt32(parts[1]),Convert.ToInt32(parts[2]),Convert.ToInt32(parts[3]),Convert.ToInt32(parts[4]),Convert.ToInt32(parts[5]));
		_startTime=_startTime.AddHours(8);
		}
		
		if (_end == "0")
		{
			_endTime = new DateTime();
		}
		else
		{
			string[] parts = _end.Split(',');
			_endTime=new DateTime( Convert.ToInt32(parts[0]),Convert.ToInt32(parts[1]),Convert.ToInt32(parts[2]),Convert.ToInt32(parts[3]),Convert.ToInt32(parts[4]),Convert.ToInt32(parts[5]));
			_endTime=_endTime.AddHours(8);
		}
	}
	
	public int scaleInt(int number)
	{
		// The cast truncates, and a zero result becomes 1, so 3 with ratio 0.2 gives 0.6, then 0,
		// then 1.
		number=(int)(number*_ratio);
		if(number==0)
		{
			return 1;
		}
		return number;
	}
	
	public void addUI(PromotionUI ui)
	{
		if(_ui==null)
		{
			_ui=new List<PromotionUI>();
		}
		// The UI receives the current timer and ratio even if it is already attached; the
		// reference check then stops a duplicate entry.
		ui.onAttch(_timer,_ratio);
		foreach(PromotionUI attached in _ui)
		{
			if((object)attached==(object)ui)
			{
				return;
			}
		}
		_ui.Add(ui);
	}
	
	public void removeUI(PromotionUI ui)
	{
		if(_ui==null)
		{
			return;
		}
		_ui.Remove(ui);
	}
	
	public int Timer
	{
		get{return _timer;}
		// A direct set also ends the pre-start count-up mode.
		set{_timer=value;_shouldAdd=false;}
	}
	
	public void subTimer(int count)
	{
		if(_shouldAdd)
		{
			// Before the start the timer climbs toward zero. For example, -3 plus 5 reaches 2, and
			// the timer is then recomputed as the seconds left until _endTime.
			_timer+=count;
			if(_timer>=0)
			{
				_shouldAdd=false;
				_timer=(int)_endTime.Subtract(DateTime.UtcNow).TotalSeconds;
			}
		}
		else if(_timer>=0)
		{
			// A running timer counts down until it goes negative, then stops changing.
			_timer-=count;
		}
		if(_ui!=null)
		{
			foreach(PromotionUI ui in _ui)
			{
				ui.onChange(_timer);
			}
		}
	}
	
	public bool shouldSub()
	{
		// True while the timer still moves: running, or waiting to start.
		return _timer>=0 || _shouldAdd;	
	}
	
	
	public DateTime StartTime
	{
		get{return _startTime;}
	}
	public DateTime EndTime
	{
		get{return _endTime;}
	}
	
	public bool isInTime()
	{
		// The cheat state -1 forces the promotion off and 1 forces it on; any other value uses the
		// timer.
		if(CheatManager._forcePromotionState==-1)
		{
			return false;
		}
		if(CheatManager._forcePromotionState==1)
		{
			return true;
		}
		return _timer>=0;
	}
	
	public int getCountDownSeconds()
	{
		
		// Recomputes the timer from the clock. Before the start it becomes minus the seconds to
		// start, so 90 seconds out gives -90, with count-up enabled. After the end it is -1, and
		// otherwise it is the seconds until the end.
		_shouldAdd=false;
		if((DateTime.Compare(DateTime.UtcNow,_startTime))<0)
		{
			_timer=-(int)_startTime.Subtract(DateTime.UtcNow).TotalSeconds;
			_shouldAdd=true;
		}
		else if((DateTime.Compare(DateTime.UtcNow, _endTime))>0)
		{
			_timer=-1;
		}
		else
		{
			_timer= (int)_endTime.Subtract(DateTime.UtcNow).TotalSeconds;
		}
		return _timer;
	}
	
	/// <summary>
	/// Unlike the timer, this returns the positive seconds until start, using -1 where that
	/// truncates to 0. It returns 0 after the end and the seconds until the end while running.
	/// </summary>
	public int getLeftTime()
	{
		int timer;
		if((DateTime.Compare(DateTime.UtcNow, _startTime))<=0)
		{
			timer=(int)_startTime.Subtract(DateTime.UtcNow).TotalSeconds;
			if(timer==0)
			{
				timer=-1;
			}
		}
		else if((DateTime.Compare(DateTime.UtcNow, _endTime))>0)
		{
			timer=0;
		}
		else
		{
			timer= (int)_endTime.Subtract(DateTime.UtcNow).TotalSeconds;
		}
		return timer;
	}
}

public class PromotionDataList : ScriptableObject
{
	public List<PromotionData> _list;
}
