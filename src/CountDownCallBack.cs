/// <summary>
/// Callback an object implements to be handed a TimerController sender and an integer passTime.
/// </summary>
public interface CountDownCallBack
{
	void onCountDownTimeUp(TimerController sender, int passTime);
}
