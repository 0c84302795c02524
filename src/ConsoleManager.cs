using UnityEngine;

/// <summary>
/// The in-game debug console; its lines go to the log.
/// </summary>
public class ConsoleManager : MonoBehaviour
{
	static ConsoleManager _instance;

	public static ConsoleManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public void OutputToConsole(string text, EW_OUTPUT_TYPE type)
	{
		Logger.log(LOG_TYPE.NetworkDebug, "[" + type + "] " + text);
	}
}
