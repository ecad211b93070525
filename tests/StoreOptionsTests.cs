/*
 * Starts the Menu scene through TestGame, taps into the store or options screen, and checks screen
 * text, Storage and BonusInfo after taps, swipes and the back key. Open clears Storage and keeps
 * the output writer in a field, so billing and sound lines can be searched afterwards; Page taps
 * an arrow and waits 0.6 s per page. The last test instead runs the whole program twice on one
 * prefs file through ProgramRun, driven by a semicolon-separated script, to show that purchases
 * and options persist across a restart.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The store and the options screens, reached from the menu, and what survives a restart.</summary>
public class StoreOptionsTests
{
	/// <summary>
	/// Set by Open; tests search it for "[billing]" and "[sound]" lines.
	/// </summary>
	StringWriter output;

	/// <summary>Starts the menu with this much gold and no progress, and taps the menu button.</summary>
	void Open(string menuButton, int gold = 0)
	{
		Storage.Reset();
		Storage.SaveGold(gold);
		Director.CurrentScene = Director.Scene.Menu;
		output = TestGame.Start("Menu");
		Assert.True(Host.Tap(menuButton));
		Host.Run(0.5f);
	}

	static void Page(int count, string arrow = "ArrowRight")
	{
		for (int i = 0; i < count; i++)
		{
			Assert.True(Host.Tap(arrow));
			Host.Run(0.6f);
		}
	}

	static PurchaseObject PageOf(BonusInfo.BonusInfoBase item)
	{
		// Single throws unless exactly one purchase page holds this item.
		return PurchaseObject.GetAll().Single(p => p.Info == item);
	}

	[Fact]
	public void BuyingABoostLevelSpendsItsPriceAndRaisesTheLevelAndItsGems()
	{
		// Five pages on is the Boost page; buying level 1 from 300 gold leaves 50, so its price is
		// 250, and the first of five gems is lit.
		Open("S T O R E", 300);
		Page(5);
		Assert.Contains("label UI Root/PurchasesList/6Boost/Title: Boost", TestGame.Look());

		Assert.True(Host.Tap("BuyButton"));
		Assert.Equal(50, Store.Gold);
		Assert.Equal(50, Storage.GetGold());
		Assert.Equal(1, BonusInfo.Boost.Level);
		Assert.Equal("50", GameObject.Find("GoldLabel").GetComponent<UILabel>().text);
		PurchaseObject page = PageOf(BonusInfo.Boost);
		Assert.Equal(new[] { "PickedGem", "EmptyGem", "EmptyGem", "EmptyGem", "EmptyGem" },
			Enumerable.Range(1, 5).Select(i => page.transform.Find("Indicator/Gem" + i).GetComponent<UISprite>().spriteName));
		Assert.Equal(BonusInfo.Boost.Price, page.Price);
		Assert.Contains("6Boost/Description: Current Level: 1", TestGame.Look());
		TestGame.NoExceptions();
	}

	[Fact]
	public void WithoutEnoughGoldTheStoreOffersAGoldPackWhichBillingRefuses()
	{
		Open("S T O R E", 100);
		Page(5);
		// With 100 gold the Boost price is out of reach, so no level is bought and a gold pack is
		// offered instead.
		Host.Tap("BuyButton");
		Assert.Equal(0, BonusInfo.Boost.Level);
		string look = TestGame.Look();
		Assert.Contains("label UI Root/MessageBox/Text: You haven't got enough money. Do you want to Get 3000 Gold for &", look);
		Assert.Contains("button UI Root/MessageBox/NoButton", look);

		Assert.True(Host.Tap("YesButton"));
		Host.Run(0.2f);
		// The offer goes to billing as Gold1, and the refused purchase leaves the gold at 100.
		Assert.Contains("[billing] purchase of " + BonusInfo.Gold1.Id, output.ToString());
		Assert.Contains("label UI Root/MessageBox/Text: Purchase Failed", TestGame.Look());
		Assert.Equal(100, Store.Gold);
		TestGame.NoExceptions();
	}

	[Fact]
	public void AGoldPackGoesToBillingAndNeverAddsGold()
	{
		Open("S T O R E", 40);
		Page(3);
		Assert.Contains("4Gold60000/Title", TestGame.Look());
		Host.Tap("BuyButton");
		Host.Run(0.2f);
		Assert.Contains("[billing] purchase of " + BonusInfo.Gold5.Id, output.ToString());
		Assert.Contains("MessageBox/Text: Purchase Failed", TestGame.Look());
		Assert.Equal(40, Store.Gold);
		Assert.False(Store.Purchasing);

		// Hidden and shown again, the dialog answers its button once.
		MessageBox.Hide();
		MessageBox.Show("Earn more gold in the game");
		int oks = 0;
		// The handler is added after Show; a count of two would mean the button fired twice.
		MessageBox.Instance.Ok += () => oks++;
		Host.Tap("OkButton");
		Assert.Equal(1, oks);
		Assert.DoesNotContain("MessageBox", TestGame.Look());
		TestGame.NoExceptions();
	}

	[Fact]
	public void ArrowsAndSwipesPageTheListAndBackReturnsToTheMenu()
	{
		Open("S T O R E");
		string look = TestGame.Look();
		Assert.Contains("1Gold3000/Title", look);
		Assert.DoesNotContain("2Gold9000", look);
		// The first page has no left arrow, and only one item shows at a time.
		Assert.DoesNotContain("ArrowLeft", look);

		Page(1);
		look = TestGame.Look();
		Assert.Contains("2Gold9000/Title", look);
		Assert.DoesNotContain("1Gold3000", look);
		// A left swipe pages forward like ArrowRight and a right swipe back, each given the same
		// 0.6 s as an arrow tap.
		Host.Swipe("left");
		Host.Run(0.6f);
		Assert.Contains("3Gold18000/Title", TestGame.Look());
		Host.Swipe("right");
		Host.Run(0.6f);
		Page(1, "ArrowLeft");
		Assert.Contains("1Gold3000/Title", TestGame.Look());

		Host.Back();
		Host.Run(0.2f);
		Assert.Equal("Menu", Host.SceneName);
		Assert.Equal(Director.Scene.Menu, Director.CurrentScene);
		TestGame.NoExceptions();
	}

	[Fact]
	public void CheckboxesChangeTheOptionsWhichStayAfterBackAndAReload()
	{
		Open("O P T I O N S");
		string look = TestGame.Look();
		Assert.Contains("1MusicChBx [x]", look);
		Assert.Contains("2SoundChBx [x]", look);
		Assert.Contains("3TutorialChBx [x]", look);
		Assert.DoesNotContain("3VibroChBx", look);

		Host.Tap("1MusicChBx");
		Host.Tap("2SoundChBx");
		Host.Tap("3TutorialChBx");
		Assert.False(Storage.Music);
		Assert.False(Storage.Sound);
		// The music setting is already written to PlayerPrefs as 0 before leaving the screen.
		Assert.Equal(0, PlayerPrefs.GetInt("Music", 1));
		Host.Back();
		Host.Run(0.5f);
		Assert.Equal("Menu", Host.SceneName);
		Assert.False(Storage.Tutorial);

		int mark = output.ToString().Length;
		Assert.True(Host.Tap("O P T I O N S"));
		Host.Run(0.5f);
		look = TestGame.Look();
		Assert.Contains("1MusicChBx [ ]", look);
		Assert.Contains("2SoundChBx [ ]", look);
		Assert.Contains("3TutorialChBx [ ]", look);
		// With sound now off, reopening the options plays no sound.
		Assert.DoesNotContain("[sound]", output.ToString().Substring(mark));
		TestGame.NoExceptions();
	}

	[Fact]
	public void ResetErasesGoldAndLevelsOnlyWhenConfirmed()
	{
		Open("O P T I O N S", 500);
		BonusInfo.Boost.LevelUp();
		// Reset asks first: No keeps gold, levels and the screen, while Yes zeroes gold and levels
		// and goes to the menu.
		Host.Tap("ResetButton");
		Assert.Contains("MessageBox/Text: Are you sure you want to erase all your gold and progress?", TestGame.Look());
		Assert.True(Host.Tap("NoButton"));
		Assert.Equal(500, Storage.GetGold());
		Assert.Equal(1, BonusInfo.Boost.Level);
		Assert.Equal("Options", Host.SceneName);

		Host.Tap("ResetButton");
		Assert.True(Host.Tap("YesButton"));
		Host.Run(0.2f);
		Assert.Equal(0, Storage.GetGold());
		Assert.Equal(0, BonusInfo.Boost.Level);
		Assert.Equal("Menu", Host.SceneName);
		TestGame.NoExceptions();
	}

	[Fact]
	public void GoldLevelsResurrectionsAndOptionsSurviveANewProgramStart()
	{
		// Both runs share a prefs file seeded with 1000 gold; the first buys on pages five and six
		// (Resurrection, then Boost) and turns music and tutorial off. Boost's 250 leaves 750, so
		// the 250 read at the second start means Resurrection took 500.
		string prefs = ProgramRun.NewPrefs("Gold\t1000\n");
		string toResurrection = string.Concat(Enumerable.Repeat("tap ArrowRight;wait 1;", 4));
		ProgramRun.Run(prefs, "tap S T O R E;wait 1;" + toResurrection + "tap BuyButton;tap ArrowRight;wait 1;tap BuyButton;back;wait 1;"
			+ "tap O P T I O N S;wait 1;tap 1MusicChBx;tap 3TutorialChBx;back;wait 1");

		string second = ProgramRun.Run(prefs, "tap S T O R E;wait 1;" + toResurrection + "look;tap ArrowRight;wait 1;look;back;wait 1;"
			+ "tap O P T I O N S;wait 1;look");
		Assert.Contains("GoldCounter/GoldLabel: 250", second);
		Assert.Contains("5Resurrection/Count: 1", second);
		Assert.Contains("6Boost/Description: Current Level: 1", second);
		Assert.Contains("1MusicChBx [ ]", second);
		Assert.Contains("2SoundChBx [x]", second);
		Assert.Contains("3TutorialChBx [ ]", second);
		// Music is off at the second start, so no background music plays, while sound stays on.
		Assert.DoesNotContain("[sound] Background", second);
		File.Delete(prefs);
	}
}
