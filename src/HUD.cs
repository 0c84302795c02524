using UnityEngine;

/// <summary>
/// The combat's heads-up display: the player's hit points and rage, the wave and enemies left, and
/// in PvP the round, its timer and the round results.
/// </summary>
public class HUD : MonoBehaviour
{
	static readonly string[] ROUND_RESULT_IDS = { "IDS_PVP_ROUND_WIN", "IDS_PVP_ROUND_DRAW", "IDS_PVP_ROUND_LOSE" };

	static HUD _instance;

	public SpriteText _hpText;

	public SpriteText _rageText;

	public SpriteText _waveText;

	public SpriteText _pvpRoundText;

	public SpriteText _pvpRoundTimerText;

	public SpriteText _roundSignText;

	public static HUD Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		_roundSignText.Text = string.Empty;
	}

	void Update()
	{
		CombatController combat = CombatController.Instance;
		if (combat == null || combat.PlayerController == null)
		{
			return;
		}
		PlayerWarrior player = combat.PlayerController;
		_hpText.Text = string.Format(LanguageTextManager.GetString("IDS_HUD_HP"), Mathf.CeilToInt(player.HitPoints), Mathf.CeilToInt(player.MaxHitPoints));
		_rageText.Text = string.Format(LanguageTextManager.GetString("IDS_HUD_RAGE"), Mathf.FloorToInt(player.Rage));
		_waveText.Text = string.Format(LanguageTextManager.GetString("IDS_HUD_WAVE"), combat.CurrentWave, combat.WaveCount, combat.Enemys.Count);
	}

	/// <summary>
	/// roundResult is (round - 1) * 3 plus 0 for a win, 1 for a draw, 2 for a loss.
	/// </summary>
	public void ShowRoundSigns(int round, int roundResult)
	{
		string result = LanguageTextManager.GetString(ROUND_RESULT_IDS[roundResult % 3]);
		_roundSignText.Text = string.Format(LanguageTextManager.GetString("IDS_PVP_ROUND_SIGN"), round, result);
	}
}
