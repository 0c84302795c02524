using UnityEngine;

/// <summary>
/// Moves a piece of the UI between its positions: play(n) takes it to position n over _time
/// seconds (reverse goes back to where the scene placed it, immediately skips the motion).
/// </summary>
public class UIMove : MonoBehaviour
{
	public Vector3[] _positions;

	public float _time = 0.5f;

	Vector3 _start;

	Vector3 _from;

	Vector3 _to;

	float _elapsed;

	bool _isPlaying;

	public bool IsPlaying
	{
		get { return _isPlaying; }
	}

	public void play(int index, bool reverse)
	{
		play(index, reverse, false);
	}

	void Awake()
	{
		_start = transform.localPosition;
	}

	public void play(int index, bool reverse, bool immediately)
	{
		Vector3 end = index < _positions.Length ? _positions[index] : transform.localPosition;
		_from = transform.localPosition;
		_to = reverse ? _start : end;
		_elapsed = 0f;
		_isPlaying = !immediately;
		if (immediately)
		{
			transform.localPosition = _to;
		}
	}

	void Update()
	{
		if (!_isPlaying)
		{
			return;
		}
		_elapsed += Time.deltaTime;
		transform.localPosition = Vector3.Lerp(_from, _to, _elapsed / _time);
		_isPlaying = _elapsed < _time;
	}
}
