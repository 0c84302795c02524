using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The combat's message line: queued messages are shown one at a time, each for its interval. An
/// urgent message goes before the waiting ones.
/// </summary>
public class MessageController : MonoBehaviour
{
	class Message
	{
		public string text;
		public float interval;
	}

	static MessageController _instance;

	public SpriteText _text;

	public float SHOW_INTERVAL = 3f;

	List<Message> _queue = new List<Message>();

	float _shownUntil;

	public static MessageController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		_text.Text = string.Empty;
	}

	public void AddMessage(string text)
	{
		AddMessage(text, SHOW_INTERVAL, false);
	}

	public void AddMessage(string text, float interval, bool urgent)
	{
		Message message = new Message();
		message.text = text;
		message.interval = interval;
		_queue.Insert(urgent ? 0 : _queue.Count, message);
	}

	void Update()
	{
		if (Time.realtimeSinceStartup < _shownUntil)
		{
			return;
		}
		if (_queue.Count == 0)
		{
			_text.Text = string.Empty;
			return;
		}
		_text.Text = _queue[0].text;
		_shownUntil = Time.realtimeSinceStartup + _queue[0].interval;
		_queue.RemoveAt(0);
	}
}
