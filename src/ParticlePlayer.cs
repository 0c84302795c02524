using System;
using UnityEngine;

/// <summary>
/// One played effect. Its life ends on time (a negative life takes DEFAULT_LIFE, the length of an
/// effect here); then the callback runs and the effect is removed.
/// </summary>
public class ParticlePlayer : MonoBehaviour
{
	public const float DEFAULT_LIFE = 1f;

	int _id;

	float _life;

	bool _playing;

	Action _onOver;

	public Transform ThisTransform
	{
		get { return transform; }
	}

	public int Id
	{
		get { return _id; }
	}

	public void Init(int id, float life, Action onOver)
	{
		_id = id;
		_life = life < 0f ? DEFAULT_LIFE : life;
		_onOver = onOver;
	}

	public void Play()
	{
		_playing = true;
	}

	/// <summary>
	/// Ends the effect after delay seconds, with its callback.
	/// </summary>
	public void Stop(float delay)
	{
		_playing = true;
		_life = delay;
		if (delay <= 0f)
		{
			Over();
		}
	}

	void Update()
	{
		if (!_playing)
		{
			return;
		}
		_life -= Time.deltaTime;
		if (_life <= 0f)
		{
			Over();
		}
	}

	void Over()
	{
		_playing = false;
		ParticleManager.Instance.Remove(_id);
		if (_onOver != null)
		{
			Action onOver = _onOver;
			_onOver = null;
			onOver();
		}
		Destroy(gameObject);
	}
}
