/// <summary>
/// Pairs a timer-expiry callback with an interface for starting and removing timers by id.
/// </summary>
public interface TimerCallBack
{
	void onTimeUp (int id, float passTime);
}

public interface TimerDelegate
{
	void onStartTimer (float time, int id, bool isRealTime);

	float onRemoveTimer (int id, bool isRealTime);
}
