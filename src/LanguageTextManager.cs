using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The game's text by id, from the table Resources/Strings.json. An id the table lacks is
/// returned as it is.
/// </summary>
public class LanguageTextManager
{
	static Dictionary<string, string> _table;

	public static string CurSystemLang
	{
		get { return Application.systemLanguage == SystemLanguage.English ? "en" : Application.systemLanguage.ToString().ToLower(); }
	}

	public static string GetString(string id)
	{
		if (_table == null)
		{
			_table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load("Strings", typeof(TextAsset)) as TextAsset;
			JsonData data = JsonMapper.ToObject(asset.text);
			foreach (string key in data.Keys)
			{
				_table[key] = (string)data[key];
			}
		}
		string text;
		return id != null && _table.TryGetValue(id, out text) ? text : id;
	}
}
