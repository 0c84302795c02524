/*
 * Checks the inventory, pricing, wallet and roll rules against the loaded program. InventoryTests
 * boots in its constructor, and xUnit builds a new instance for each test, so each test starts on
 * a fresh boot. The restart test then boots again on its own data folder. WalletAndRollTests boots
 * only where it needs the profile, and its roll test uses RollUtility alone with a seeded Random.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules the store and inventory jobs rest on, through the profile and data the program loads.</summary>
public class InventoryTests
{
	public InventoryTests()
	{
		GameRun.Boot();
	}

	static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

	static ItemData Item(string id) { return GameManager.Instance.ItemDatabase[id]; }

	[Fact]
	public void PotionsStackWhileEquipmentTakesAnEntryEachAndBothSurviveARestart()
	{
		string data = GameRun.NewDataFolder();
		GameRun.Boot(data);
		PlayerInventory inventory = Profile.PlayerInventory;
		// Potions of one id merge into a single stack: 5 + 3 = 8 at drug index 0, with the rage
		// potion at index 1.
		inventory.AddItem(Item("potion_hp"), inventory.CreateItemInfo(), 5);
		inventory.AddItem(Item("potion_hp"), inventory.CreateItemInfo(), 3);
		inventory.AddItem(Item("potion_rage"), inventory.CreateItemInfo(), 2);
		EquipAttList att = ScriptableObject.CreateInstance<EquipAttList>();
		// Two parameters of the same kind add up, 50 + 10 = 60. That total is read back as atk
		// after the restart.
		att.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, 50, true);
		att.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, 10, true);
		ItemInfo sword = inventory.CreateItemInfo();
		inventory.AddItem(Item("weapon_sword_01"), sword, att);
		// A second sword, even from another source, takes its own entry, so the weapon-and-armor
		// count is 2.
		inventory.AddItem(Item("weapon_sword_01"), inventory.CreateItemInfo(), att, EquipAttList.eEquipFrom.FromLevelRecommendArmor);
		Profile.EquipItem(Item("weapon_sword_01"), sword);

		Assert.Equal(8, inventory.GetDrugCount(0));
		Assert.Equal(2, inventory.GetDrugCount(1));
		Assert.Equal(2, inventory.GetWeaponAndArmorCount());
		// The profile is saved explicitly before the reboot reads the same data folder.
		GameManager.Instance.Save();

		GameRun.Boot(data);
		Assert.Equal(8, Profile.PlayerInventory.GetDrugCount(0));
		Assert.Equal("weapon_sword_01", Profile.getEquipmentWeaponId());
		Profile.getEquippedItemScore(out int perfection, out int atk);
		Assert.Equal(60, atk);
		Assert.Equal(0, perfection);
	}

	[Fact]
	public void APotionCostsThePriceOfTheHighestLevelRowNotAboveThePlayers()
	{
		// Levels 1 and 9 cost 50, level 10 costs 100 and level 99 costs 200. So a row starts at
		// 10, and the top row covers 99.
		Assert.Equal(50, PotionManager.Instance.GetHpPotionPrice(1));
		Assert.Equal(50, PotionManager.Instance.GetHpPotionPrice(9));
		Assert.Equal(100, PotionManager.Instance.GetHpPotionPrice(10));
		Assert.Equal(200, PotionManager.Instance.GetHpPotionPrice(99));
		Assert.Null(StoreDataManager.Instance.GetStoreData("no_such_entry"));
	}
}

/// <summary>The wallet and the weighted roll that loot rests on.</summary>
public class WalletAndRollTests
{
	[Fact]
	public void TheWalletRefusesToGoBelowZeroAndTakesNothingThen()
	{
		GameRun.Boot();
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		GWalletHelper.AddCurrency(10, "CREDIT_IN_GAME_AWARD", "test");
		profile.AddSoftCurrency(40);
		// Subtracting 11 from 10 returns SUBTRACT_NOT_ENOUGH and takes nothing. Subtracting
		// exactly 10 reaches 0. The 40 soft stays untouched either way.
		Assert.Equal(GWalletHelper.SUBTRACT_NOT_ENOUGH, GWalletHelper.SubtractCurrency(11, "DEBIT_IN_APP_PURCHASE", "test"));
		Assert.Equal(10, profile.CurrentHardCurrency);
		Assert.Equal(GWalletHelper.SUBTRACT_OK, GWalletHelper.SubtractCurrency(10, "DEBIT_IN_APP_PURCHASE", "test"));
		Assert.Equal(0, profile.CurrentHardCurrency);
		Assert.Equal(40, profile.CurrentSoftCurrency);
	}

	[Fact]
	public void AWeightedRollFollowsTheWeightsAndSkipsWeightlessEntries()
	{
		RollData rare = new RollData { _value = "rare", _weight = 1 };
		RollData common = new RollData { _value = "common", _weight = 3 };
		RollData never = new RollData { _value = "never", _weight = 0 };
		// Putting the weightless entry between the others checks that it is skipped in any
		// position. Expected commons are 400 × 3/4 = 300, and the check allows 260 to 340.
		RollData[] table = { rare, never, common };
		// The fixed seed makes the range check repeatable.
		Random.seed = 7;
		int commons = 0;
		for (int i = 0; i < 400; i++)
		{
			RollData result = RollUtility.GetRollResult(table);
			Assert.NotSame(never, result);
			commons += result == common ? 1 : 0;
		}
		Assert.InRange(commons, 260, 340);
		// A table of weightless entries alone gives null.
		Assert.Null(RollUtility.GetRollResult(new[] { never }));
		Assert.False(RollUtility.IsHit(0f));
		Assert.True(RollUtility.IsHit(100f));
	}
}
