/*
 * Checks the store's rules directly against the static Store, BonusInfo and Storage state, which
 * these tests share through one prefs file. Each test starts from a reset, buys or levels up, then
 * reads both the in-memory values and PlayerPrefs to show that a purchase is stored as soon as it
 * is made.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules under the store: Store.Buy, the catalogue's levels, prices and counts, Storage and its file.</summary>
public class StoreRulesTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test and no gold,
	/// level or count carries over between them.
	/// </summary>
	public StoreRulesTests()
	{
		Storage.Reset();
	}

	[Fact]
	public void BuyingAnUpgradeSpendsItsPriceAndRaisesTheLevel()
	{
		Store.Gold = 300;
		Assert.Equal(Store.BuyResult.Success, Store.Buy(BonusInfo.Boost));
		// 300 gold less the level-0 upgrade price of 250 leaves 50, too little for the next level.
		Assert.Equal(50, Store.Gold);
		Assert.Equal(1, BonusInfo.Boost.Level);
		Assert.Equal(1, PlayerPrefs.GetInt("Boost"));
		Assert.Equal(50, Storage.GetGold());

		Assert.Equal(Store.BuyResult.NotEnoughMoney, Store.Buy(BonusInfo.Boost));
		Assert.Equal(50, Store.Gold);
		Assert.Equal(1, BonusInfo.Boost.Level);
	}

	[Fact]
	public void AnUpgradeStopsAtLevelFive()
	{
		Store.Gold = 100000;
		for (int i = 0; i < 5; i++)
			Assert.Equal(Store.BuyResult.Success, Store.Buy(BonusInfo.Magnet));
		// The five Magnet prices sum to 18750, which leaves 81250.
		Assert.Equal(100000 - 250 - 1000 - 2500 - 5000 - 10000, Store.Gold);
		// At level 5, Buy reports NotEnoughMoney even with 81250 gold on hand, and the gold is
		// left as it was.
		Assert.Equal(Store.BuyResult.NotEnoughMoney, Store.Buy(BonusInfo.Magnet));
		Assert.Equal(5, BonusInfo.Magnet.Level);
		Assert.Equal(81250, Store.Gold);
		Assert.Throws<System.ArgumentException>(() => BonusInfo.Magnet.LevelUp());
	}

	[Fact]
	public void ResurrectionsAreCountedAndCannotGoBelowZero()
	{
		Store.Gold = 600;
		Assert.Equal(Store.BuyResult.Success, Store.Buy(BonusInfo.Resurrection));
		Assert.Equal(1, BonusInfo.Resurrection.Count);
		// A resurrection costs 500, so 600 leaves 100, which is not enough for a second one.
		Assert.Equal(100, Store.Gold);
		Assert.Equal(Store.BuyResult.NotEnoughMoney, Store.Buy(BonusInfo.Resurrection));
		Assert.Equal(1, PlayerPrefs.GetInt("Resurrection"));
		Assert.Throws<System.ArgumentException>(() => BonusInfo.Resurrection.Count = -1);
		Assert.Throws<System.ArgumentException>(() => Store.Gold = -1);
	}

	[Fact]
	public void PricesAndDescriptionsFollowTheLevel()
	{
		Assert.Equal(250f, BonusInfo.Invisibility.Price);
		Assert.StartsWith("Current Level: 0", BonusInfo.Invisibility.Description);
		BonusInfo.Invisibility.LevelUp();
		BonusInfo.Invisibility.LevelUp();
		// Two level-ups take Invisibility to level 2, whose price of 2500 matches Magnet's third
		// price.
		Assert.Equal(2500f, BonusInfo.Invisibility.Price);
		Assert.Equal("Current Level: 2\nNext Level: Make Invisibility powerup last longer", BonusInfo.Invisibility.Description);
		Assert.Equal("Get 9000 Gold", BonusInfo.Gold2.Description);
		Assert.Equal(500f, BonusInfo.Resurrection.Price);
	}

	[Fact]
	public void ResetErasesGoldAndProgressAndRestoresTheDefaults()
	{
		Store.Gold = 5000;
		Store.Buy(BonusInfo.Boost);
		// The catalogue's own reset stores the levels it clears.
		BonusInfo.ResetBonuses();
		Assert.Equal(0, PlayerPrefs.GetInt("Boost"));
		Store.Buy(BonusInfo.Boost);
		BonusInfo.Resurrection.Count = 3;
		Storage.Music = false;
		Storage.Tutorial = false;

		Storage.Reset();

		Assert.Equal(0, Storage.GetGold());
		Assert.Equal(0, BonusInfo.Boost.Level);
		Assert.Equal(0, BonusInfo.Resurrection.Count);
		Assert.True(Storage.Music);
		Assert.True(Storage.Sound);
		Assert.True(Storage.Tutorial);
		Assert.False(Storage.Vibrate);
		Assert.Equal(0, Storage.MaxDistance);
	}

	[Fact]
	public void PrefsSurviveAReloadOfTheirFile()
	{
		Storage.SaveGold(1234);
		Storage.Sound = false;
		// Assigns the same path Init already set before reading back, so the gold and sound values
		// must still hold after that assignment.
		PlayerPrefs.FilePath = TestGame.PrefsPath;
		Assert.Equal(1234, Storage.GetGold());
		Assert.Equal(0, PlayerPrefs.GetInt("Sound", 1));
		Storage.Sound = true;
	}
}
