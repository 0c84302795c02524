/// <summary>
/// Enumerates five target choices, with buffered variants paired to All and Others.
/// </summary>
public enum Targets
{
	All,
	AllBuffered,
	Others,
	OthersBuffered,
	Server
}
