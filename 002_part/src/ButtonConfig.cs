using UnityEngine;

/// <summary>
/// A popup button: labelled _text, it invokes _method on script by name.
/// </summary>
public class ButtonConfig
{
	public string _text;

	public MonoBehaviour script;

	public string _method;
}
