using System;
using System.Text;
using UnityEngine;

public static class Utils
{
	/// <summary>
	/// Puts the object and all its children on the named layer.
	/// </summary>
	public static void ChangeLayerAllByName(this GameObject go, string layerName)
	{
		go.layer = LayerMask.NameToLayer(layerName);
		foreach (Transform child in go.transform)
		{
			ChangeLayerAllByName(child.gameObject, layerName);
		}
	}

	/// <summary>
	/// Base64 of the text's bytes in the named encoding ("utf-8").
	/// </summary>
	public static string EncodeBase64(string encoding, string text)
	{
		return Convert.ToBase64String(Encoding.GetEncoding(encoding).GetBytes(text));
	}

	public static string DecodeBase64(string encoding, string base64)
	{
		return Encoding.GetEncoding(encoding).GetString(Convert.FromBase64String(base64));
	}
}
