using UnityEngine;

/// <summary>
/// Plays a character's animations. No clips run here: a clip lasts CLIP_LENGTH seconds, after which
/// the idle loop plays.
/// </summary>
public class AnimationViewer : MonoBehaviour
{
	public const float CLIP_LENGTH = 1f;

	static readonly string IDLE = EW_STATE_LIST.STATE_IDLE.ToString();

	AnimationState _currentAniState = new AnimationState();

	float _clipEnd;

	public AnimationState CurrentAniState
	{
		get { return _currentAniState; }
	}

	void Awake()
	{
		_currentAniState.name = IDLE;
	}

	public void Play(string name)
	{
		_currentAniState = new AnimationState();
		_currentAniState.name = name;
		_currentAniState.length = CLIP_LENGTH;
		_clipEnd = Time.time + CLIP_LENGTH;
	}

	void Update()
	{
		if (_currentAniState.name != IDLE && Time.time >= _clipEnd)
		{
			_currentAniState = new AnimationState();
			_currentAniState.name = IDLE;
		}
	}
}
