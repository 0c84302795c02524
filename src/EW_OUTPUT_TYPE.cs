/// <summary>
/// Console line kinds; OutputToConsole writes the kind in brackets before the text, as "[NETWORK]
/// text".
/// </summary>
public enum EW_OUTPUT_TYPE
{
	NETWORK,
}
