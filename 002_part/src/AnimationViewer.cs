using UnityEngine;

/// <summary>
/// Plays a character's animations. No clips run here: the state last played is the current one.
/// </summary>
public class AnimationViewer : MonoBehaviour
{
	AnimationState _currentAniState = new AnimationState();

	public AnimationState CurrentAniState
	{
		get { return _currentAniState; }
	}

	public void Play(string name)
	{
		_currentAniState = new AnimationState();
		_currentAniState.name = name;
	}
}
