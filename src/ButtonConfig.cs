using UnityEngine;

/// <summary>
/// A popup button: labelled _text, it invokes _method on script by name.
/// </summary>
public class ButtonConfig
{
	public string _text;

	public MonoBehaviour script;

	public string _method;

	/// <summary>
	/// Labels the button and points its tap at the method.
	/// </summary>
	public void ApplyTo(UIButton button)
	{
		button.Text = _text;
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = _method;
	}
}
