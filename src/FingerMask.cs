/// <summary>
/// The tutorial's pointing finger. TouchMask names the controls it points at, as the masks
/// TutorialManager.OnPressButton takes (1 attack, 2 skill).
/// </summary>
public class FingerMask
{
	public static class TouchMask
	{
		public const int MoveButton = 4;
	}
}
