public class StringUtils
{
	/// <summary>
	/// The number with its thousands split by commas: 1234567 gives "1,234,567".
	/// </summary>
	public static string GetSplitNumberString(int number)
	{
		return number.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
	}
}
