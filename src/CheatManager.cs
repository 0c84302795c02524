/// <summary>
/// Debug switches. All are off in this build.
/// </summary>
public class CheatManager
{
	public static bool _useURLTest = false;

	public static bool _isForceToCreateRoom = false;

	public static bool _isPvPUsePowerToSearch = false;

	public static bool _isSeachAgain = false;

	public static int _forcePromotionState = 0;
}
