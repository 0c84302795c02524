using UnityEngine;

/// <summary>
/// A countdown shown in _text, in real seconds. When it runs out it calls onCountDownTimeUp on
/// the connected script, which is by default the CountDownCallBack above it in the hierarchy,
/// with the whole seconds that passed beyond its end (0 when a frame ends it on time).
/// </summary>
public class TimerController : MonoBehaviour
{
	public enum TimeFormat
	{
		hour_min_second,
		min_second,
	}

	public SpriteText _text;

	public string _customFormat = "{0}";

	public TimeFormat _format;

	public float curTime;

	CountDownCallBack _callback;

	bool _running;

	public void ConnectCallbackScript(CountDownCallBack callback)
	{
		_callback = callback;
	}

	void Start()
	{
		for (Transform t = transform.parent; _callback == null && t != null; t = t.parent)
		{
			_callback = t.GetComponent<CountDownCallBack>();
		}
	}

	public void startTimer(float time)
	{
		curTime = time;
		_running = true;
		ShowTime();
	}

	public void stop()
	{
		_running = false;
	}

	public void hide(bool isHide)
	{
		_text.Hide(isHide);
	}

	void Update()
	{
		if (!_running)
		{
			return;
		}
		curTime -= Time.unscaledDeltaTime;
		int passTime = 0;
		if (curTime <= 0f)
		{
			passTime = (int)-curTime;
			curTime = 0f;
			_running = false;
		}
		ShowTime();
		if (!_running && _callback != null)
		{
			_callback.onCountDownTimeUp(this, passTime);
		}
	}

	void ShowTime()
	{
		int seconds = Mathf.CeilToInt(curTime);
		string time = _format == TimeFormat.min_second
			? string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60)
			: string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		_text.Text = string.Format(_customFormat, time);
	}
}
