using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Combat (jobs 26-28, 30, 31, 33): a stage entered through GameManager and fought with the host's commands.</summary>
public class CombatTests
{
	public CombatTests()
	{
		// xUnit makes a new instance of the class for every test, so every test starts from its
		// own boot.
		GameRun.Boot();
	}

	static CombatController Combat { get { return CombatController.Instance; } }

	static PlayerWarrior Player { get { return CombatController.Instance.PlayerController; } }

	static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

	static void EnterStage(string stageId)
	{
		GameManager.Instance.SelectedStageId = stageId;
		GameManager.Instance.GotoState(GameManager.State.COMBAT);
		// Two frames are run after the state change before the tests read Combat, its player and
		// its enemies; the split-screen test below does without them.
		Engine.Frame();
		Engine.Frame();
	}

	internal static void Press(string button)
	{
		// A press is a down command followed by an up command, with no frame run between the two.
		Engine.Execute("button " + button + " down");
		Engine.Execute("button " + button + " up");
	}

	/// <summary>Puts every enemy beside the player, within its reach.</summary>
	internal static void BringEnemiesClose()
	{
		foreach (ActionController enemy in Combat.Enemys)
		{
			// One unit along x from the player; the first test shows this is within attack reach,
			// while the second enemy's starting place is not.
			enemy.transform.position = Player.transform.position + new Vector3(1f, 0f, 0f);
		}
	}

	[Fact]
	public void AnAttackPressHitsTheEnemiesInReachOnly()
	{
		EnterStage("tower_01_level_01");
		Assert.Equal(2, Combat.Enemys.Count);
		ActionController near = Combat.Enemys[0];
		ActionController far = Combat.Enemys[1];
		near.transform.position = Player.transform.position + new Vector3(1f, 0f, 0f);

		Press("Attack");

		// One press takes exactly the player's Attack from the near enemy, compared to 3 decimal
		// places; the far enemy keeps full health.
		Assert.Equal(near.MaxHitPoints - Player.Attack, near.HitPoints, 3);
		Assert.Equal(far.MaxHitPoints, far.HitPoints);
	}

	[Fact]
	public void TappingAttackHitsAndARunOfHitsEndsInACriticalOneWithItsBanner()
	{
		EnterStage("tower_01_level_01");
		ActionController near = Combat.Enemys[0];
		near.transform.position = Player.transform.position + new Vector3(1f, 0f, 0f);
		PackedSprite banner = EZCriticalBar.Instance._criticalPanel;

		// Each tap heals the target first, so it survives the run and every hit is measured from
		// full health; the banner stays hidden before every tap, and only after the last of the
		// HITS_FOR_CRITICAL taps is it shown.
		for (int i = 0; i < ComboCounter.HITS_FOR_CRITICAL; i++)
		{
			Assert.True(banner.IsHidden());
			near.Heal(near.MaxHitPoints);
			Engine.Execute("tap ATTACK");
		}

		// The last hit is critical: with an Attack of 10 and a CRITICAL_DAMAGE of 2, the target
		// ends at MaxHitPoints - 20.
		Assert.Equal(near.MaxHitPoints - Player.Attack * ComboCounter.CRITICAL_DAMAGE, near.HitPoints, 3);
		Assert.False(banner.IsHidden());
		Assert.Equal("0", banner.CurrentAnim);

		// Called off while it shows, the banner goes at once.
		EZCriticalBar.Instance.Show(false);
		Assert.True(banner.IsHidden());
	}

	[Fact]
	public void AnEnemysDeathDropsCoinsThatFlyOutAndThePlayerPicksUp()
	{
		EnterStage("tower_01_level_00_tutorial");
		int coins = Profile.CurrentSoftCurrency;
		BringEnemiesClose();
		// Up to ten presses, stopping as soon as the tutorial's enemies are all gone.
		for (int i = 0; i < 10 && Combat.Enemys.Count > 0; i++)
		{
			Press("Attack");
		}
		Assert.Empty(Combat.Enemys);
		ParticleLoot coin = Object.FindObjectOfType<ParticleLoot>();
		Vector3 fell = coin.transform.position;
		Engine.Wait(0.5f);
		// Half a second after the drop, the coin has moved half a unit along -z from where it
		// fell, to within 0.1.
		Assert.True(Vector3.Distance(fell + new Vector3(0f, 0f, -0.5f), coin.transform.position) < 0.1f);

		// A further second later, the coin is gone and its value has been added to soft currency.
		Engine.Wait(1f);

		Assert.Null(Object.FindObjectOfType<ParticleLoot>());
		GameManager game = GameManager.Instance;
		// Ten coins drop; with the coin buff on, the amount is 10 * CoinBuffEffect / 100 in
		// integer division, so an effect of 150 gives 15.
		int dropped = game.IsCoinBuffOn ? 10 * game.CoinBuffEffect / 100 : 10;
		Assert.Equal(coins + dropped, Profile.CurrentSoftCurrency);
	}

	[Fact]
	public void ThePadMovesThePlayerAndItsReleaseStopsHim()
	{
		EnterStage("tower_01_level_01");
		Vector3 start = Player.transform.position;

		Engine.Execute("axis Horizontal 1");
		Engine.Wait(0.5f);
		Engine.Execute("axis Horizontal 0");
		Vector3 stopped = Player.transform.position;
		Engine.Wait(0.5f);

		// Half a second of full right input moves the player more than one unit along x and not at
		// all along z; once the axis is back at 0, he stays put for another half second.
		Assert.True(stopped.x - start.x > 1f);
		Assert.Equal(start.z, stopped.z, 3);
		Assert.Equal(stopped, Player.transform.position);
	}

	[Fact]
	public void ThePauseButtonShowsThePauseWindowAndResumeOrTheControllersPressGoesOn()
	{
		EnterStage("tower_01_level_01");
		Assert.False(Combat._pauseWindow.IsShowing());

		Engine.Execute("tap _buttonInput/PAUSE");
		Assert.True(Combat._pauseWindow.IsShowing());
		Assert.True(CombatController._inPause);
		// Pause freezes the enemies: the position sampled here is unchanged after half a second of
		// frames.
		Vector3 enemy = Combat.Enemys[0].transform.position;
		Engine.Wait(0.5f);
		Assert.Equal(enemy, Combat.Enemys[0].transform.position);

		// Tapping _button1 closes the window and ends the pause, and the same half-second wait
		// then moves the enemy.
		Engine.Execute("tap _pauseWindow/_button1");
		Assert.False(Combat._pauseWindow.IsShowing());
		Assert.False(CombatController._inPause);
		Engine.Wait(0.5f);
		Assert.NotEqual(enemy, Combat.Enemys[0].transform.position);

		// On a controller the attack button presses the menu's selected button, Resume (job 29).
		Engine.Execute("tap _buttonInput/PAUSE");
		Engine.Execute("button Attack down");
		// One frame lets the held attack button act on the open menu.
		Engine.Frame();
		Assert.False(CombatController._inPause);
		Assert.False(Combat._pauseWindow.IsShowing());

		// Past the menu tutorial, the back key closes the menu too.
		Profile.TutorialUIFinished = true;
		Engine.Execute("tap _buttonInput/PAUSE");
		Engine.Execute("key Escape");
		Assert.False(CombatController._inPause);
	}

	/// <summary>Split screen is switched off by its own Awake: its key asks for it in vain, and the buttons take the phone layout.</summary>
	[Fact]
	public void SplitScreenStaysOffAndTheButtonsTakeThePhoneLayout()
	{
		// No frames are run here, so the checks see the state right after GotoState.
		GameManager.Instance.SelectedStageId = "tower_01_level_01";
		GameManager.Instance.GotoState(GameManager.State.COMBAT);
		ButtonInput input = Combat._buttonInput;
		// The phone slot is moved to a known point first; an equal position after the key shows
		// the button was placed from btnPosPvEDefaultPhone.
		input.btnPosPvEDefaultPhone[0].position = new Vector3(1f, 2f, 0f);
		Engine.Execute("key KeypadEnter");
		Assert.False(AirPlayManager.Instance.SplitScreenEnabled);
		Assert.Equal(new Vector3(1f, 2f, 0f), input.btns[0].transform.position);
	}

	[Fact]
	public void ABuffIsPaidAndAppliedWithEnoughHardCurrencyAndOpensTheOfferWithout()
	{
		EnterStage("tower_01_level_01");
		PromotionData discount = PromotionManager.Instance.getPromotionData("Buff_potions_discount");
		int price = GameManager.Instance.LateGameConst.AttackBuffPrice;
		// The price is scaled only while the discount promotion is in time, so the hard currency
		// given is exactly one buff's cost and the first tap leaves 0.
		if (discount.isInTime())
		{
			price = discount.scaleInt(price);
		}
		Profile.CurrentHardCurrency = price;
		Engine.Execute("tap _buttonInput/PAUSE");

		Engine.Execute("tap _pauseWindow/_buffAttackButton");
		Assert.Equal(0, Profile.CurrentHardCurrency);
		Assert.Equal(GameManager.Instance.LateGameConst.AttackBuffEffect, Player.AttackBuffPercent);

		// With no hard currency left, the defence buff is not applied, and either the
		// recommended-purchase popup or the popup panel shows.
		Engine.Execute("tap _pauseWindow/_buffDefendButton");
		Assert.Equal(0, Profile.CurrentHardCurrency);
		Assert.Equal(0f, Player.DefenceBuffPercent);
		Assert.True(Combat.isShowingRecommendedIAPPopUp || PopupManager.Instance._panel.gameObject.activeSelf);
	}

	[Fact]
	public void AHpPotionIsTakenFromTheInventoryOrBoughtWithHardCurrency()
	{
		EnterStage("tower_01_level_01");
		// Damage is dealt first so healing can show; one inventory potion restores half of
		// MaxHitPoints, so a maximum of 1000 adds 500.
		Player.TakeDamage(300f, null);
		float hurt = Player.HitPoints;
		PlayerInventory inventory = Profile.PlayerInventory;
		inventory.AddItem(GameManager.Instance.ItemDatabase["potion_hp"], inventory.CreateItemInfo(), 1);
		Profile.CurrentHardCurrency = 0;

		Press("POWER");
		Assert.Equal(0, inventory.GetDrugCount(0));
		Assert.Equal(hurt + Player.MaxHitPoints / 2f, Player.HitPoints, 3);

		Player.TakeDamage(300f, null);
		hurt = Player.HitPoints;
		// The inventory is empty now and hard currency is 0, so the second press heals nothing and
		// opens a purchase popup.
		Press("POWER");
		Assert.Equal(hurt, Player.HitPoints);
		Assert.True(PopupManager.Instance._panel.gameObject.activeSelf || Combat.isShowingRecommendedIAPPopUp);

		// Given exactly the potion's hard-currency price, the third press spends all of it and
		// heals.
		Profile.CurrentHardCurrency = Combat._potionHcPrice;
		Press("POWER");
		Assert.Equal(0, Profile.CurrentHardCurrency);
		Assert.True(Player.HitPoints > hurt);
	}

	[Fact]
	public void TheBlockLockCountsDownAndReenablesTheBlockButton()
	{
		EnterStage("tower_01_level_01");
		UIButton block = Combat._buttonInput.btns[(int)ButtonInput.BUTTONID.SKILL2];

		Press("Skill2");
		Assert.True(Player.IsBlocking);
		Assert.False(block.controlIsEnabled);
		// The countdown shows whole seconds: 3 at once, 2 after 1.5 s, and empty text once the
		// lock has ended by 3.5 s.
		Assert.Equal("3", Combat._buttonInput._defenseCDTime.Text);

		Engine.Wait(1.5f);
		Assert.False(block.controlIsEnabled);
		Assert.Equal("2", Combat._buttonInput._defenseCDTime.Text);

		Engine.Wait(2f);
		Assert.True(block.controlIsEnabled);
		Assert.Equal(string.Empty, Combat._buttonInput._defenseCDTime.Text);
	}

	[Fact]
	public void TheTutorialFightsStepsLeadToTheBlockStepWhichHoldingTheBlockButtonEnds()
	{
		EnterStage("tower_01_level_00_tutorial");
		TutorialManager tutorial = TutorialManager.Instance;
		Engine.Execute("axis Horizontal 1");
		Engine.Execute("axis Horizontal 0");
		// Moving, attacking and Skill1 carry the tutorial to its block step.
		Press("Attack");
		Press("Skill1");
		Assert.True(tutorial.IsTutorialBlock);

		// In the block step a plain Skill2 press does not block; the SKILL2 tap does, and it ends
		// the step.
		Press("Skill2");
		Assert.False(Player.IsBlocking);
		Engine.Execute("tap SKILL2");
		Assert.True(Player.IsBlocking);
		Assert.False(tutorial.IsTutorialBlock);

		// Booting again from the same data folder shows that the finished block step was kept in
		// saved data.
		GameRun.Boot(System.Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
		Assert.True(TutorialManager.Instance.IsTutorialBlockFinish);
	}

	[Fact]
	public void AFightAfterATutorialFightLeftInItsBlockStepTakesThePlayersPresses()
	{
		EnterStage("tower_01_level_00_tutorial");
		Engine.Execute("axis Horizontal 1");
		Engine.Execute("axis Horizontal 0");
		Press("Attack");
		Press("Skill1");
		// The tutorial fight is left for home in the middle of its block step; in the normal stage
		// that follows, the Skill2 press must still block.
		GameManager.Instance.GotoState(GameManager.State.HOME);
		Engine.Frame();
		EnterStage("tower_01_level_01");
		Press("Skill2");
		Assert.True(Player.IsBlocking);
	}

	[Fact]
	public void ClearingTheLastWaveFinishesTheMissionAndUnlocksTheNextLevel()
	{
		EnterStage("tower_01_level_01");
		int coins = Profile.CurrentSoftCurrency;
		Assert.Equal(2, Combat.WaveCount);
		// Up to 100 rounds of pulling the enemies close and attacking, ending once level 02
		// unlocks; enemies of later waves are pulled close in later rounds.
		for (int i = 0; i < 100 && !Profile.IsLevelUnLocked("tower_01_level_02"); i++)
		{
			BringEnemiesClose();
			Press("Attack");
		}

		Assert.True(Profile.IsLevelUnLocked("tower_01_level_02"));
		// The mission reward adds at least 100 soft currency to the starting amount.
		Assert.True(Profile.CurrentSoftCurrency >= coins + 100);

		// 2.5 seconds later the game is back in the home level with stage select open, not level
		// select.
		Engine.Wait(2.5f);
		Assert.Equal("home", Application.loadedLevelName);
		Assert.False(GameManager.Instance.GoToLevelSelect);
		Assert.True(HomeUIController.Instance.isShowingStageSelect);
	}

	[Fact]
	public void ThePlayersDeathOffersARevivePaidInHardCurrencyOrFailsTheMission()
	{
		EnterStage("tower_01_level_01");
		Profile.CurrentHardCurrency = 5;
		// Damage far beyond the player's health kills him at once and opens the revive window.
		Player.TakeDamage(100000f, null);
		Assert.True(Combat.isShowingResurgeWindow);

		Engine.Execute("tap " + LanguageTextManager.GetString("IDS_BUTTON_REVIVE"));
		// Reviving costs all 5 of the hard currency given and restores full health.
		Assert.Equal(0, Profile.CurrentHardCurrency);
		Assert.True(Player.IsAlive);
		Assert.Equal(Player.MaxHitPoints, Player.HitPoints);

		Player.TakeDamage(100000f, null);
		// Giving up sets the fail-recommendation flag and leaves level 02 locked.
		Engine.Execute("tap " + LanguageTextManager.GetString("IDS_BUTTON_GIVE_UP"));
		Assert.True(GameManager.Instance.NeedTryShowFailRecommendInStore);
		Assert.False(Profile.IsLevelUnLocked("tower_01_level_02"));
	}

	[Fact]
	public void AnEnemyTargetsThePlayerAndHitsHimWhenInReach()
	{
		EnterStage("tower_01_level_01");
		EnemyController enemy = (EnemyController)Combat.Enemys[0];
		Assert.Same(Player, enemy.Threat.CurrentActor);
		float distance = Vector3.Distance(enemy.transform.position, Player.transform.position);

		// Over four seconds the enemy closes in and lands a hit, while every enemy stays alive.
		Engine.Wait(4f);

		Assert.True(Vector3.Distance(enemy.transform.position, Player.transform.position) < distance);
		Assert.True(Player.HitPoints < Player.MaxHitPoints);
		Assert.True(Combat.Enemys.All(e => e.IsAlive));
	}
}
