/*
 * Drives the home screen as a player would, with taps, keys, touches and waits on the booted game.
 * Outcomes are read from the profile, the panels found under "Home", popup texts and recorded
 * plugin calls. StartAtHome sets up a returning player before the free-to-play notice is
 * dismissed, so Continue leads home rather than into the tutorial fight.
 * ReturnFromFailedLevelToStore loses a level so the store opens with its recommendation.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start and the home screen (jobs 1, 3-7, 10), through the scenes the program builds.</summary>
public class HomeTests
{
	static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

	static HomeUIController Home { get { return HomeUIController.Instance; } }

	static bool Shown(string panel)
	{
		// GameObject.Find returns only active objects, so a panel that exists but is hidden counts
		// as not shown.
		return GameObject.Find("Home/" + panel) != null;
	}

	/// <summary>A returning player (tutorials done, the one-off offers seen, today's bonus taken) past the free-to-play notice, at home.</summary>
	static void StartAtHome()
	{
		GameRun.Boot();
		// These flags are set before Continue is tapped, because Continue decides between home and
		// the tutorial fight.
		Profile.TutorialLevelFinished = Profile.TutorialUIFinished = true;
		Profile.HavePopupGuangnum = Profile.IsIapRecommendShowed = true;
		Profile.DailyBonusDate = System.DateTime.Today.ToString("yyyy-MM-dd");
		Engine.Wait(0.2f);
		// The waits give the notice time to appear and the home scene time to load.
		Engine.Execute("tap Continue");
		Engine.Wait(0.5f);
	}

	[Fact]
	public void TheNoticeLeadsANewPlayerIntoTheTutorialFightAndAReturningOneHome()
	{
		GameRun.Boot();
		Engine.Wait(0.2f);
		Assert.StartsWith("THIS GAME IS FREE TO PLAY", PopupManager.Instance._message.Text);
		Engine.Execute("tap Continue");
		Engine.Wait(0.5f);
		// A new profile goes straight into the tutorial level in the combat scene.
		Assert.Equal("combat", Application.loadedLevelName);
		Assert.Equal("tower_01_level_00_tutorial", GameManager.Instance.SelectedStageId);

		// StartAtHome boots again, so the returning player starts on a fresh profile.
		StartAtHome();
		Assert.Equal("home", Application.loadedLevelName);
		Assert.True(Shown("HomePanel"));
		Assert.False(PopupManager.Instance._panel.gameObject.activeSelf);
	}

	[Fact]
	public void TheMainMenusTogglesOpenTheirPanelsOneAtATime()
	{
		StartAtHome();
		MainMenuController menu = MainMenuController.Instance;
		Engine.Execute("tap _storyBtn");
		// The story button opens the single-player entry; the multiplayer button swaps it for the
		// lobby entry.
		Assert.False(menu._singlePlayerBtn.IsHidden());
		Engine.Execute("tap _multiplayerBtn");
		Assert.True(menu._singlePlayerBtn.IsHidden());
		Assert.False(menu._multiBtnLobby.IsHidden());
		Engine.Execute("tap _questBtn");
		Assert.False(menu._rewanBtn.IsHidden());
		// Tapping the quest button again hides its reward button.
		Engine.Execute("tap _questBtn");
		Assert.True(menu._rewanBtn.IsHidden());
	}

	[Fact]
	public void ScreensOpenAndCloseAndTheBackKeyAtHomeAsksToQuit()
	{
		StartAtHome();
		Engine.Execute("tap Shop");
		Assert.True(Shown("StorePanel"));
		Assert.False(Shown("HomePanel"));
		Engine.Execute("tap Home/StorePanel/_mboxButton");
		// From the mystery box opened inside the store, Escape goes back to the store, and a
		// second Escape goes home.
		Engine.Execute("key Escape");
		Assert.True(Shown("StorePanel"));
		Engine.Execute("key Escape");
		Assert.True(Shown("HomePanel"));

		Engine.Execute("key Escape");
		Assert.Equal(LanguageTextManager.GetString("IDS_EXIT_PROMPT"), PopupManager.Instance._message.Text);
		Engine.Execute("tap " + LanguageTextManager.GetString("IDS_BUTTON_NO"));
		Assert.False(PopupManager.Instance._panel.gameObject.activeSelf);
		// Answering No closes the prompt and keeps the game running.
		Assert.True(Engine.Running);
	}

	[Fact]
	public void AFlagSetInCombatOpensItsScreenOnArrivalOnce()
	{
		StartAtHome();
		// The flag is set before combat and acted on when the game returns home. It is cleared
		// then, so the Options screen opens only once.
		GameManager.Instance.GoToOption = true;
		GameManager.Instance.GotoState(GameManager.State.COMBAT);
		Engine.Wait(0.2f);
		GameManager.Instance.GotoState(GameManager.State.HOME);
		Engine.Wait(0.5f);
		Assert.True(Shown("Options"));
		Assert.False(GameManager.Instance.GoToOption);
		Engine.Execute("key Escape");
		Engine.Wait(0.2f);
		Assert.True(Shown("HomePanel"));
	}

	[Fact]
	public void TheQuestPanelCountsFinishedQuestsAndAClaimPaysAndMovesTheCardOn()
	{
		StartAtHome();
		// Unlocking stage 2 completes the "Reach Stage 2 of Tower I" quest, once CheckMission has
		// run.
		Profile.UnlockLevel("tower_01_level_02", 0);
		MissionManager.Instance.CheckMission();
		Engine.Execute("tap _questBtn");
		Engine.Execute("tap _missionBtn");
		Engine.Wait(0.2f);
		// The counter reads "(n/4)", and the daily card's timer ends in hh:mm.
		Assert.Matches(@"^\(\d/4\)$", MissionUIController.Instance._countText.Text);
		ItemMissionCardController daily = GameObject.Find("Home/MissionPanel/_list/_itemPrefab0").GetComponent<ItemMissionCardController>();
		Assert.Matches(@" \d\d:\d\d$", daily._timer.Text);
		ItemMissionCardController card = GameObject.Find("Home/MissionPanel/_list").GetComponentsInChildren<ItemMissionCardController>()
			.First(c => c._title.Text == "Reach Stage 2 of Tower I");
		int coins = Profile.CurrentSoftCurrency;
		Engine.Execute("tap Home/MissionPanel/_list/" + card.name + "/_claimButton");
		// Claiming pays 500 coins, and the card moves on to the next stage's quest.
		Assert.Equal(coins + 500, Profile.CurrentSoftCurrency);
		Assert.Equal("Reach Stage 3 of Tower I", card._title.Text);
		Engine.Execute("tap _btnBack");
		Assert.True(Shown("HomePanel"));
	}

	[Fact]
	public void TheInventoryFilterDisablesEmptyCategoriesAndAJumpClosesIt()
	{
		StartAtHome();
		Profile.PlayerInventory.Items.Add(new ItemInfo { _itemId = "potion_hp", _count = 1 });
		Engine.Execute("tap _inventoryButton");
		Engine.Execute("tap _filterButton");
		UIButton[] buttons = InventoryFilterController.Instance._filterButtons;
		// Nine categories, with only the last enabled; it matches the one potion in the inventory.
		Assert.Equal(new[] { false, false, false, false, false, false, false, false, true }, buttons.Select(b => b.controlIsEnabled));
		Engine.Execute("tap " + LanguageTextManager.GetString("IDS_FILTER_POTIONS"));
		Assert.False(InventoryFilterController.Instance._filterPanel.gameObject.activeSelf);
	}

	[Fact]
	public void EachGiftIsAPopupWhoseOkPutsTheItemInTheInventory()
	{
		StartAtHome();
		GiftManager.Instance.GiftDataList.Add(new GiftData { _productID = "potion_hp" });
		Home.CheckGift();
		Engine.Execute("tap OK");
		Engine.Wait(0.2f);
		// Drug slot 0 holds the potion; the gift is used up and the inventory opens.
		Assert.Equal(1, Profile.PlayerInventory.GetDrugCount(0));
		Assert.Empty(GiftManager.Instance.GiftDataList);
		Assert.True(Shown("InventoryPanel"));
	}

	[Fact]
	public void AfterAFailedLevelTheStoreOffersTheWeakestArmourAndBuyingPaysAndEquipsIt()
	{
		StartAtHome();
		// Losing stage 3 makes the store offer the Iron Helm, the lowest-scoring armour slot.
		GameManager.Instance.SelectedStageId = "tower_01_level_03";
		Profile.CurrentHardCurrency = 25;
		ReturnFromFailedLevelToStore();
		Assert.Contains("Iron Helm", PopupManager.Instance._message.Text);

		PluginCalls.Recorded.Clear();
		Engine.Execute("tap " + LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP"));
		Assert.DoesNotContain(PluginCalls.Recorded, c => c.Contains("RECOMMEND_NOT_BOUGHT"));
		// 25 - 20 leaves 5; the helm armor_helm_02 is equipped and listed as owned.
		Assert.Equal(5, Profile.CurrentHardCurrency);
		Assert.True(Profile.EquippedArmors.ContainsKey("HELM"));
		Assert.Equal("armor_helm_02", Profile.PlayerInventory.GetItem(Profile.EquippedArmors["HELM"])._itemId);
		Assert.EndsWith("own 1", GameObject.Find("Home/StorePanel/_list/_itemPrefab2").GetComponent<UIListItem>().Text);

		// Unequipping makes the helm the offer again, and 5 gems are not enough. The failed
		// purchase is tracked with the level's id.
		Profile.EquippedArmors.Clear();
		ReturnFromFailedLevelToStore();
		Engine.Execute("tap " + LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP"));
		Assert.Equal(5, Profile.CurrentHardCurrency);
		Assert.Equal(LanguageTextManager.GetString("IDS_HC_NOT_ENOUGH"), PopupManager.Instance._message.Text);
		Assert.Contains("Flurry.LogEvent RECOMMEND_NOT_BOUGHT id=tower_01_level_03", PluginCalls.Recorded);
	}

	[Fact]
	public void AStoreRowsTapBuysItsEntryOrSaysTheCurrencyIsShortAndASwipeTurnsThePage()
	{
		StartAtHome();
		Profile.CurrentSoftCurrency = 300;
		Engine.Execute("tap Shop");
		Engine.Execute("tap _itemPrefab0");
		// Row 0 costs 250 of the 300 coins and gives five HP potions.
		Assert.Equal(50, Profile.CurrentSoftCurrency);
		Assert.Equal(5, Profile.PlayerInventory.GetDrugCount(0));
		Assert.EndsWith("own 5", GameObject.Find("Home/StorePanel/_list/_itemPrefab0").GetComponent<UIButton>().Text);

		// A downward swipe from y 100 to y 300 turns the page, so row 4 becomes the Broad Sword.
		// With 50 coins left, buying it is refused.
		Engine.Execute("touch 0 Began 100 100");
		Engine.Execute("touch 0 Ended 100 300");
		Assert.StartsWith("Broad Sword", GameObject.Find("Home/StorePanel/_list/_itemPrefab4").GetComponent<UIButton>().Text);
		Engine.Execute("tap _itemPrefab4");
		Assert.Equal(50, Profile.CurrentSoftCurrency);
		Assert.Equal(0, Profile.PlayerInventory.GetWeaponAndArmorCount());
		Assert.Equal(LanguageTextManager.GetString("IDS_SC_NOT_ENOUGH"), PopupManager.Instance._message.Text);
	}

	[Fact]
	public void TheBarsBuyButtonOpensThePackViewWhoseUnpaidPurchaseThePopupAndThenTheViewCloseOnTheBackKey()
	{
		StartAtHome();
		int hc = Profile.CurrentHardCurrency;
		Engine.Execute("tap Shop");
		Engine.Execute("tap _buyButton");
		Assert.StartsWith("10 gems", GameObject.Find("Home/StorePanel/_list/_itemPrefab0").GetComponent<UIButton>().Text);
		// Buying a pack does not complete, so the failure popup shows and no gems are added.
		Engine.Execute("tap _itemPrefab1");
		Engine.Frame();
		Assert.Equal(LanguageTextManager.GetString("IDS_IAP_PURCHASE_FAILED"), PopupManager.Instance._message.Text);
		Assert.Equal(hc, Profile.CurrentHardCurrency);

		// The first Escape closes only the popup. The second closes the pack view, goes home and
		// tracks the exit as not in game.
		Engine.Execute("key Escape");
		Assert.False(PopupManager.Instance._panel.gameObject.activeSelf);
		Assert.True(StoreUIController.Instance.isShowingCurreny);
		PluginCalls.Recorded.Clear();
		Engine.Execute("key Escape");
		Assert.False(StoreUIController.Instance.isShowingCurreny);
		Assert.True(Shown("HomePanel"));
		Assert.Contains("Flurry.LogEvent IAP_EXIT in_game=False", PluginCalls.Recorded);
	}

	[Fact]
	public void WithNoArmourSlotBelowTheLevelsScoreTheStoreOffersHpPotionsAndBuyingChargesTheirPrice()
	{
		StartAtHome();
		GameManager.Instance.SelectedStageId = "tower_01_level_01";
		foreach (string id in new[] { "armor_helm_02", "armor_shoulder_02", "armor_breast_02", "armor_leg_02", "armor_arm_01" })
		{
			ItemInfo piece = Profile.PlayerInventory.CreateItemInfo();
			// Five pieces, each with a score of 40, fill every armour slot, so for stage 1 the
			// store offers HP potions instead.
			piece._params = new[] { 40f };
			Profile.PlayerInventory.AddItem(GameManager.Instance.ItemDatabase[id], piece, 1);
			Profile.EquipItem(GameManager.Instance.ItemDatabase[id], piece);
		}
		Profile.CurrentSoftCurrency = 1000;
		ReturnFromFailedLevelToStore();
		Engine.Execute("tap " + LanguageTextManager.GetString("IDS_BUTTON_BUY"));
		Assert.Equal(3, Profile.PlayerInventory.GetDrugCount(0));
		// Three potions at 50 coins each: 1000 - 150.
		Assert.Equal(1000 - 3 * 50, Profile.CurrentSoftCurrency);
	}

	[Fact]
	public void TheSpecialEquipmentOfferShowsOnceOnStoreEntry()
	{
		StartAtHome();
		// Clearing the seen flag lets the offer show on the next store entry; after it is closed,
		// it does not show again.
		Profile.HavePopupGuangnum = false;
		UIPanel offer = GangnamPopupController.Instance._panel;
		Engine.Execute("tap Shop");
		Assert.True(offer.gameObject.activeSelf);
		Engine.Execute("tap GangnamPopup/_panel/_closeButton");
		Assert.False(offer.gameObject.activeSelf);
		Engine.Execute("key Escape");
		Engine.Execute("tap Shop");
		Assert.True(Shown("StorePanel"));
		Assert.False(offer.gameObject.activeSelf);
	}

	/// <summary>A lost fight, which goes back to the store.</summary>
	static void ReturnFromFailedLevelToStore()
	{
		GameManager.Instance.GotoState(GameManager.State.COMBAT);
		Engine.Wait(0.2f);
		// Reporting a loss, then waiting past the finish delay, takes the game back to the store.
		CombatController.Instance.MissionFinished(false);
		Engine.Wait(CombatController.MISSION_FINISH_DELAY + 0.5f);
	}

	[Fact]
	public void TheMysteryBoxsTipItemShowsItsDetailAndAnOpenChargesTheShownPriceHalvedAfterAGiveUp()
	{
		StartAtHome();
		Profile.CurrentHardCurrency = 100;
		Engine.Execute("tap _dragonTitleButton");
		MBoxUIController box = MBoxUIController.Instance;
		Assert.Equal("10", box._costText.Text);
		Engine.Execute("tap _tipItem1/_detailButton");
		Assert.Equal("Iron Helm", ItemDetailController.Instance._name.Text);
		Engine.Execute("tap _closeButton");
		Engine.Execute("tap _openBtn");
		// The wait covers the opening; the charge is the 10 shown, 100 to 90.
		Engine.Wait(14f);
		Assert.Equal(90, Profile.CurrentHardCurrency);
		// Giving up halves the next price to 5, and that is what the next open charges.
		Engine.Execute("tap _giveupBtn");
		Engine.Wait(1f);
		Assert.Equal("5", box._costText.Text);
		Engine.Execute("tap _openBtn");
		Assert.Equal(85, Profile.CurrentHardCurrency);
	}

	[Fact]
	public void TheMysteryBoxDrawsByWeightAndGrantsTheDrawnEntry()
	{
		GameRun.Boot();
		MBoxManager box = MBoxManager.Instance;
		// A fixed seed makes the 1000 draws repeat. Each count is rounded to the nearest 50, so a
		// count of 412 reads as 400; the counts follow the entries' weights.
		Random.seed = 3;
		int[] counts = new int[box.RandomList.Count];
		foreach (int index in box.getOpenAllRewards(1000))
			counts[index]++;
		Assert.Equal(new[] { 400, 100, 300, 150, 50 }, counts.Select(c => (int)System.Math.Round(c / 50.0) * 50));

		int coins = Profile.CurrentSoftCurrency;
		// Entry 0 grants 1000 coins. Two draws of entry 2 bring the HP potions to 6, and entry 4
		// grants weapon_sword_03.
		box.receiveReward(0);
		Assert.Equal(coins + 1000, Profile.CurrentSoftCurrency);
		box.receiveReward(new[] { 2, 2 });
		Assert.Equal(6, Profile.PlayerInventory.GetDrugCount(0));
		box.receiveReward(4);
		Assert.Equal(1, Profile.PlayerInventory.GetWeaponAndArmorCount());
		Assert.Equal("weapon_sword_03", Profile.PlayerInventory.Items.Last()._itemId);
	}
}
