using System;

/// <summary>
/// Dates as the data files write them: year, month, day, hour, minute and second joined by a
/// separator ("2013,6,1,0,0,0").
/// </summary>
public class TimeUtils
{
	/// <summary>
	/// Now in Pacific time, the clock that sale dates are written in.
	/// </summary>
	public static DateTime GetPSTDateTime()
	{
		TimeZoneInfo pacific;
		try
		{
			pacific = TimeZoneInfo.FindSystemTimeZoneById("America/Los_Angeles");
		}
		catch (TimeZoneNotFoundException)
		{
			return DateTime.UtcNow.AddHours(-8);
		}
		return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, pacific);
	}

	public static DateTime ConvertFromStringWithSplit(string text, string split)
	{
		string[] parts = text.Split(new string[] { split }, StringSplitOptions.None);
		int[] v = new int[6];
		for (int i = 0; i < v.Length && i < parts.Length; i++)
		{
			v[i] = int.Parse(parts[i].Trim());
		}
		return new DateTime(v[0], v[1], v[2], v[3], v[4], v[5]);
	}

	public static string ConvertTimeDataToSplitString(DateTime time)
	{
		return time.Year + "," + time.Month + "," + time.Day + "," + time.Hour + "," + time.Minute + "," + time.Second;
	}
}
