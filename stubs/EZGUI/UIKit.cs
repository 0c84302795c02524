// Stand-in for the UI kit's drawing and touch input: what `show` prints of a control and what `tap` presses.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class UIKit
{
	/// <summary>Where the UI camera stands, looking along +z: what the game moves behind it (its screens' MoveOut) is out of view.</summary>
	internal const float CameraZ = -5f;

	internal static bool InView(Component c) { return c.transform.position.z >= CameraZ; }

	/// <summary>A visible control's kind, text and state, a visible plain sprite's kind; null for anything else.</summary>
	internal static string Describe(Component c)
	{
		if (!InView(c))
			return null;
		if (c is SpriteText label)
			return label.IsHidden() || label.Text.Length == 0 ? null : "[SpriteText] \"" + label.Text + "\"";
		if (c is AutoSpriteControlBase control && !control.IsHidden())
			return "[" + control.Kind + "]" + (control.Text.Length > 0 ? " \"" + control.Text + "\"" : "") + (control.controlIsEnabled ? "" : " (disabled)")
				+ (control is UIButton b && b.controlState == UIButton.CONTROL_STATE.OVER ? " (highlighted)" : "");
		if (c is SpriteRoot sprite && !(c is AutoSpriteControlBase) && !sprite.IsHidden() && Array.TrueForAll(c.GetComponents<Renderer>(), r => r.enabled))
			return "[" + c.GetType().Name + "]";
		return null;
	}

	/// <summary>Presses the first control whose name, text or path is given, preferring one that takes touches.</summary>
	internal static void Tap(string target)
	{
		List<AutoSpriteControlBase> found = new List<AutoSpriteControlBase>();
		foreach (AutoSpriteControlBase c in UnityEngine.Object.FindObjectsOfType<AutoSpriteControlBase>())
		{
			string path = Engine.PathOf(c.gameObject);
			if (c.name == target || c.Text == target || path == target || path.EndsWith("/" + target, StringComparison.Ordinal))
				found.Add(c);
		}
		AutoSpriteControlBase hit = found.Find(c => c.Tappable);
		if (hit != null)
		{
			// A finger holds the control down for a frame before it lifts, so what polls the control's state sees the press.
			hit.Press();
			Engine.Frame();
			hit.Release();
			Engine.Frame();
		}
		else
			Console.WriteLine(found.Count > 0 ? target + " is disabled or hidden" : "no control " + target);
	}
}
