/// <summary>
/// Wave trigger ids. MAX_TRIGGER_ID bounds the valid ids and is not a trigger itself.
/// </summary>
public enum TRIGGER_ID
{
	HORDE_ZERO_WAVE,
	MAX_TRIGGER_ID,
}
