using UnityEngine;

/// <summary>
/// Music and effect switches, kept in PlayerPrefs. There is no audio output here: the manager
/// notes the effect and music that would play.
/// </summary>
public class SoundManager : MonoBehaviour
{
	static SoundManager _instance;

	string _lastEffect;

	bool _bgmPlaying = true;

	public static SoundManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public bool EnableBGM
	{
		get { return PlayerPrefs.GetInt("EnableBGM", 1) == 1; }
		set { PlayerPrefs.SetInt("EnableBGM", value ? 1 : 0); }
	}

	public bool EnableSFX
	{
		get { return PlayerPrefs.GetInt("EnableSFX", 1) == 1; }
		set { PlayerPrefs.SetInt("EnableSFX", value ? 1 : 0); }
	}

	public void PlaySoundEffect(string name)
	{
		if (EnableSFX)
		{
			_lastEffect = name;
			Logger.log(LOG_TYPE.Normal, "sound effect: " + _lastEffect);
		}
	}

	public void StopBGM(float fadeTime)
	{
		_bgmPlaying = false;
		Logger.log(LOG_TYPE.Normal, "music stops in " + fadeTime + "s, playing: " + _bgmPlaying);
	}
}
