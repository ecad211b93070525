using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelTestKit;

/// <summary>
/// Power-ups, sword mode, stumble and hounds, resurrection and the tutorial, played in the
/// "Level" scene with LevelTestKit's pilot. Power-ups, gold and obstacles are put on the track ahead the way RoadBuilder
/// puts them (the scene's own prefabs, parented to a block, Init), so a test needs no luck and no long run to meet them;
/// the sword mode is started with RoadBuilder.ChangeGameMode, as Game does at its mode marker.
/// </summary>
public class LevelPowerTests
{
	public LevelPowerTests()
	{
		Storage.Reset();
		Store.Gold = 0;
	}

	#region Power-ups

	[Fact]
	public void AMagnetOfLevelThreeDoublesTheGoldAndPullsTheGoldWithinItsCollider()
	{
		Buy(BonusInfo.Magnet, 3);
		StartRun();
		float lane = Runner.transform.localPosition.x;
		BlockBase before = RoadFrom(Runner.CurrentBlock.NextSkip(1)), magnetBlock = RoadFrom(before.Next), after = RoadFrom(magnetBlock.NextSkip(1));
		float aside = OffLane(before, lane);
		Gold beforeOnLane = PlaceGold(before, lane), beforeAside = PlaceGold(before, aside);
		Bonus magnet = PlaceBonus(Common.Bonuses.MagnetPrefab, magnetBlock, lane);
		Gold afterOnLane = PlaceGold(after, lane), afterAside = PlaceGold(after, aside);

		var gained = new Dictionary<Bonus, int>();
		var pulledFrom = new Dictionary<Bonus, Vector3>();
		int gold = Runner.Gold;
		Transform magnetCollider = Runner.transform.Find("MagnetCollider");
		// Game's handlers were subscribed first, so the runner's gold already counts the bar when these run.
		Action<Bonus> picked = b =>
		{
			gained[b] = Runner.Gold - gold;
			gold = Runner.Gold;
		};
		Action<Bonus> affected = b => pulledFrom[b] = magnetCollider.InverseTransformPoint(b.transform.position);
		Bonus.Picked += picked;
		Bonus.Affected += affected;
		try
		{
			Pilot(() => Runner.CurrentBlock > after, 10f, "the runner to pass the gold after the magnet");
		}
		finally
		{
			Bonus.Picked -= picked;
			Bonus.Affected -= affected;
		}

		Assert.Equal(1, gained[beforeOnLane]);
		Assert.False(gained.ContainsKey(beforeAside), "gold beside the runner was picked before the magnet");
		Assert.False(pulledFrom.ContainsKey(beforeAside), "gold was pulled before the magnet");
		Assert.True(gained.ContainsKey(magnet), "the magnet was not picked");
		Assert.Equal(PowerUpType.Magnet, Runner.PowerUpType);
		Assert.Equal(2, gained[afterOnLane]);
		Assert.True(pulledFrom.ContainsKey(afterAside), "the magnet did not pull the gold beside the runner");
		Assert.Equal(2, gained[afterAside]);
		// Pulled from inside the magnet's box (give or take the bar's own size).
		var box = magnetCollider.GetComponent<BoxCollider>();
		Vector3 offset = pulledFrom[afterAside] - box.center;
		Assert.True(Mathf.Abs(offset.x) <= box.size.x / 2 + 1f && Mathf.Abs(offset.z) <= box.size.z / 2 + 1f, "pulled from " + offset);
		Assert.False(Runner.IsDied);
		TestGame.NoExceptions();
	}

	[Fact]
	public void BoostSpeedsUpJumpsPitsByItselfIgnoresBarriersAndEndsAfterItsBlocks()
	{
		Buy(BonusInfo.Boost, 1);
		StartRun();
		BlockBase road = null;
		Pilot(() => (road = RoadBeforeAPitAndABarrier()) != null, 40f, "a pit and a barrier on the track ahead");
		Bonus boost = PlaceBonus(Common.Bonuses.BoostPrefab, road, Runner.transform.localPosition.x);
		float speed = Runner.VelocityVector.z;

		int exits = 0, endedAt = -1;
		Action<Player, BlockBase> exited = (p, b) => exits++;
		Action<PowerUpType> ended = t => endedAt = exits;
		Runner.ExitBlock += exited;
		Runner.PowerUpEnded += ended;
		Pilot(() => Runner.PowerUpType == PowerUpType.Boost, 10f, "the boost to be picked");
		exits = 0;
		int length = boost.Length;
		Assert.True(length > 0);

		var pits = new HashSet<BlockBase>();
		var jumpedPits = new HashSet<BlockBase>();
		var barriers = new HashSet<BlockBase>();
		float boosted = 0f;
		RunUntil(() =>
		{
			Assert.False(Runner.IsDied, "died under boost on " + Runner.CurrentBlock.name);
			boosted = Math.Max(boosted, Runner.VelocityVector.z);
			BlockBase block = Runner.CurrentBlock;
			if (block is Pit)
			{
				pits.Add(block);
				if (Runner.ActionType == PlayerActionType.Jump)
					jumpedPits.Add(block);
			}
			if (block is Barrier)
				barriers.Add(block);
			return endedAt >= 0;
		}, 60f, "the boost to end");
		Assert.True(boosted > 2f * speed, "speed " + speed + " m/s, boosted " + boosted + " m/s");
		Assert.True(pits.Count > 0 && barriers.Count > 0, pits.Count + " pits and " + barriers.Count + " barriers under boost");
		Assert.Equal(pits.Count, jumpedPits.Count);
		// Its blocks are counted from the one it was picked on: it ends on leaving the next one after them.
		Assert.Equal(length + 1, endedAt);
		RunUntil(() => Runner.PowerUpType == PowerUpType.None || exits > endedAt + 2, 5f, "the boost to go");
		Assert.Equal(PowerUpType.None, Runner.PowerUpType);
		Assert.True(Runner.VelocityVector.z < boosted / 2f, "still boosted after the end");
		Runner.ExitBlock -= exited;
		Runner.PowerUpEnded -= ended;
		TestGame.NoExceptions();
	}

	[Fact]
	public void InvisibilityLetsTheRunnerThroughABarrierAndOverAPit()
	{
		Buy(BonusInfo.Invisibility, 1);
		StartRun();
		BlockBase road = null;
		Pilot(() => (road = RoadBeforeAPitAndABarrier()) != null, 40f, "a pit and a barrier on the track ahead");
		PlaceBonus(Common.Bonuses.InvisibilityPrefab, road, Runner.transform.localPosition.x);
		Pilot(() => Runner.PowerUpType == PowerUpType.Invisibility, 10f, "the invisibility to be picked");

		// No more swipes: the runner runs into whatever comes.
		BlockBase barrier = null, pit = null;
		RunUntil(() =>
		{
			Assert.False(Runner.IsDied, "died while invisible on " + Runner.CurrentBlock.name);
			Assert.Equal(PowerUpType.Invisibility, Runner.PowerUpType);
			Assert.True(Runner.ActionType == PlayerActionType.Run, "the runner " + Runner.ActionType);
			if (barrier == null && Runner.CurrentBlock is Barrier)
				barrier = Runner.CurrentBlock;
			if (pit == null && Runner.CurrentBlock is Pit)
				pit = Runner.CurrentBlock;
			return barrier != null && Runner.CurrentBlock > barrier && pit != null && Runner.CurrentBlock > pit;
		}, 45f, "a barrier and a pit to be passed");
		TestGame.NoExceptions();
	}

	#endregion

	#region Sword mode

	[Fact]
	public void InSliceModeAGargoylesRunDrawsTheSwordAndADragAcrossItSlicesIt()
	{
		StartRun();
		int stumbles = 0;
		Runner.Stumbled += hit => stumbles++;
		Assert.False(Runner.SwordInArm);
		// As Game does at its mode marker: the blocks built from now on are the sword mode's, with gargoyles.
		RoadBuilder.ChangeGameMode(GameMode.Slice);
		Gargoyle gargoyle = null;
		Pilot(() => (gargoyle = FlyingGargoyle()) != null, 40f, "a gargoyle to fly");

		RunUntil(() => Runner.SwordInArm, 2f, "the sword to be drawn");
		Assert.Equal(GameMode.Slice, PlayerController.GameMode);
		RunUntil(() => Weapon.Targets.Contains(gargoyle.gameObject), 5f, "the gargoyle to come within the sword's reach");
		Assert.True(gargoyle.Visible);
		Assert.True(SliceAcross(gargoyle), "the drag did not slice the gargoyle");
		Assert.DoesNotContain(gargoyle.gameObject, Weapon.Targets);
		Assert.Equal(PlayerActionType.Attack, Runner.ActionType);
		// The gargoyles after it are sliced too, so that none reaches the runner.
		RunUntil(() =>
		{
			SliceGargoylesInReach();
			return !gargoyle.gameObject.active;
		}, 3f, "the sliced gargoyle to go");
		Assert.Equal(0, stumbles);
		Assert.False(Runner.IsDied);
		TestGame.NoExceptions();
	}

	[Fact]
	public void AGargoyleThatReachesTheRunnerMakesHimStumble()
	{
		StartRun();
		RoadBuilder.ChangeGameMode(GameMode.Slice);
		var stumbles = new List<bool>();
		Runner.Stumbled += stumbles.Add;
		Gargoyle gargoyle = null;
		Pilot(() => (gargoyle = FlyingGargoyle()) != null, 40f, "a gargoyle to fly");
		Assert.Equal(HoundState.QuickNormal, HoundController.Instance.HoundState);
		// Into the gargoyle's band, with the tilt.
		SteerTo(gargoyle.Block.BandPosition(gargoyle.Band));

		RunUntil(() => stumbles.Count > 0, 6f, "a gargoyle to reach the runner");
		Assert.True(stumbles[0], "the stumble was not a gargoyle's");
		Assert.Equal(PlayerActionType.Stumble, Runner.ActionType);
		Assert.Equal(HoundState.Near, HoundController.Instance.HoundState);
		Assert.False(Runner.IsDied);

		// A gargoyle with fewer than seven blocks behind its own flies too.
		var common = ((RoadBuilder)UnityEngine.Object.FindObjectsOfType(typeof(RoadBuilder))[0]).Common;
		var early = ((GameObject)UnityEngine.Object.Instantiate(common.FlyingEnemyPrefab)).GetComponent<Gargoyle>();
		early.Block = RoadBuilder.Blocks.First.Next.Value;
		early.Run();
		Assert.True(early.IsFlyingNow);
		TestGame.NoExceptions();
	}

	#endregion

	#region Stumble and hounds

	[Fact]
	public void AnObstacleHitBringsTheHoundsNearAndASecondStumbleIsACapture()
	{
		StartRun();
		// A stumble while the hounds are still close after the cave would already be a capture: wait for them to fall back.
		Pilot(() => HoundController.Instance.HoundState == HoundState.QuickNormal, 10f, "the hounds to fall back");
		float speed = Runner.VelocityVector.z;
		var stumbles = new List<bool>();
		Runner.Stumbled += stumbles.Add;
		BlockBase first = null;
		Pilot(() => (first = TwoRoadsAfterACalmBlock()) != null, 20f, "two plain roads ahead");
		PlaceObstacle(first);
		PlaceObstacle(first.Next);

		// Piloted past pits and barriers, but not over obstacles.
		Pilot(() => stumbles.Count > 0, 30f, "the first obstacle hit", typeof(Road));
		Assert.Equal(HoundState.Near, HoundController.Instance.HoundState);
		Assert.Equal(PlayerActionType.Stumble, Runner.ActionType);
		Assert.True(Runner.VelocityVector.z < speed - 1f, "no slowdown after the first stumble: " + speed + " then " + Runner.VelocityVector.z + " m/s");
		Assert.False(Runner.IsDied);

		RunUntil(() => stumbles.Count > 1, 5f, "the second obstacle hit");
		Assert.Equal(new[] { false, false }, stumbles);
		Assert.True(Runner.IsDied, "the second stumble did not end the run");
		Assert.Equal(HoundState.Stop, HoundController.Instance.HoundState);
		RunUntil(() => TestGame.Look().Contains("text \"Game Over\"") && TestGame.Look().Contains("\"Replay\""), 3f, "the game-over dialog");

		// A second spawner or pack, destroyed as a duplicate, leaves the live ones in place.
		HoundSpawner spawner = HoundSpawner.Instance;
		HoundController pack = HoundController.Instance;
		new GameObject("Duplicate").AddComponent<HoundSpawner>();
		UnityEngine.Object.Instantiate(pack.gameObject);
		Host.Run(0.1f);
		Assert.Same(spawner, HoundSpawner.Instance);
		Assert.Same(pack, HoundController.Instance);
		TestGame.NoExceptions();
	}

	#endregion

	#region Resurrection

	[Fact]
	public void AnArmedResurrectionRevivesTheRunnerPastTheBridgeAfterTheCountdownAndTheHoundsFollowAgain()
	{
		Store.Gold = 500;
		Assert.Equal(Store.BuyResult.Success, Store.Buy(BonusInfo.Resurrection));
		StartRun();
		Assert.Equal(1, BonusInfo.Resurrection.Count);
		RunUntil(() => TestGame.Look().Contains("button ResurrectionButton"), 3f, "the resurrection button");
		Assert.True(Host.Tap("ResurrectionButton"));
		Assert.True(Runner.IsRessurectionOn);
		Assert.Equal(0, BonusInfo.Resurrection.Count);
		Assert.Contains("image ResurrectionButtonGray", TestGame.Look());

		// A fall off a slim bridge (allowed from the start): the flight skips its side pieces, so he lands several
		// blocks past the hounds.
		RoadBuilder.AllowSlim = true;
		Pilot(() => Runner.IsDied, 60f, "a fall off a slim bridge", typeof(Bridge));
		BlockBase bridge = Runner.CurrentBlock;
		Assert.IsType<BridgeMiddle>(bridge);
		var countdown = new List<string>();
		int frames = 0;
		RunUntil(() =>
		{
			if (frames++ % 10 != 0)
				return !Runner.IsDied;
			string respawn = TestGame.Look().Split('\n').FirstOrDefault(l => l.Contains("RESPAWN IN"));
			if (respawn != null && (countdown.Count == 0 || countdown.Last() != respawn))
				countdown.Add(respawn);
			return !Runner.IsDied;
		}, 8f, "the runner to be revived");
		Assert.Equal(new[] { "3", "2", "1", "0" }, countdown.Select(l => l.Split('"')[1].Substring("RESPAWN IN ".Length)));
		Assert.True(Runner.CurrentBlock > bridge && !(Runner.CurrentBlock is Pit), "revived on " + Runner.CurrentBlock.name);
		float distance = Runner.RunningDistance;
		Host.Run(0.5f);
		Assert.True(Runner.RunningDistance > distance, "the revived runner does not run");
		// On past the block the pack stood on when he died: the hounds are not disposed with it.
		Pilot(() => Runner.RunningDistance > distance + 80f, 20f, "a run on past the pack's block");
		Assert.NotNull(HoundController.Instance);
		Assert.False(Runner.IsRessurectionOn);
		Assert.Equal(0, BonusInfo.Resurrection.Count);
		Assert.Equal(0, PlayerPrefs.GetInt("Resurrection"));
		TestGame.NoExceptions();
	}

	#endregion

	#region Tutorial

	[Fact]
	public void AFirstRunShowsTheTutorialHintsInOrderThenTurnsTheTutorialOff()
	{
		Assert.True(Storage.Tutorial, "the tutorial is not on at first");
		UnityEngine.Random.seed = 1;
		AudioListener.pause = false;
		TestGame.Start("Level", 0.05f);
		RunUntil(() => Tutorial.Instance != null && !Runner.IsDied, 2f, "the tutorial run");
		// The cave intro of a first run takes no swipe either.
		Host.Swipe("up");
		Assert.NotEqual(PlayerActionType.Jump, Runner.ActionType);
		var hints = new List<string>();
		var hazardAtHint = new List<string>();
		int calls = 0;
		Pilot(() =>
		{
			SliceGargoylesInReach();
			// A hint stays for seconds: a look every few frames sees it.
			if (calls++ % 30 != 0)
				return false;
			string hint = Hint();
			if (hint != null && (hints.Count == 0 || hints.Last() != hint))
			{
				hints.Add(hint);
				hazardAtHint.Add(NextHazardName());
			}
			return !Storage.Tutorial;
		}, 90f, "the tutorial's end");
		Assert.Equal(new[] { "jump", "crouch", "slice", "tilt", "good luck" }, hints);
		Assert.Equal("Pit", hazardAtHint[0]);
		Assert.Equal("Barrier", hazardAtHint[1]);
		Assert.Equal(0, PlayerPrefs.GetInt("Tutorial", 1));
		RunUntil(() => Tutorial.Instance == null, 5f, "the tutorial to go");
		Assert.Null(Hint());
		Assert.False(Runner.IsDied);
		TestGame.NoExceptions();
	}

	#endregion

	#region Helpers

	static CommonResources Common
	{
		get { return GameObject.Find("RoadBuilder").GetComponent<RoadBuilder>().Common; }
	}

	static void Buy(BonusInfo.LevelBonus upgrade, int level)
	{
		Store.Gold = 100000;
		for (int i = 0; i < level; i++)
			Assert.Equal(Store.BuyResult.Success, Store.Buy(upgrade));
		Assert.Equal(level, upgrade.Level);
	}

	/// <summary>The outer band farther from the lane.</summary>
	static float OffLane(BlockBase block, float lane)
	{
		return lane > 0f ? block.BandPosition(block.BandRange.Min) : block.BandPosition(block.BandRange.Max);
	}

	/// <summary>A power-up on the block, as RoadBuilder.BuildBonus sets one: 2.5 above the road, then Init.</summary>
	static Bonus PlaceBonus(GameObject prefab, BlockBase block, float x)
	{
		var bonus = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<Bonus>();
		bonus.transform.parent = block.transform;
		bonus.transform.localPosition = new Vector3(x, 2.5f, block.Size.z * 0.5f);
		bonus.Init();
		return bonus;
	}

	/// <summary>A gold bar of level 1 on the block, as RoadBuilder.BuildGoldSequence sets one.</summary>
	static Gold PlaceGold(BlockBase block, float x)
	{
		var gold = ((GameObject)UnityEngine.Object.Instantiate(Common.Bonuses.GoldPrefab)).GetComponent<Gold>();
		gold.Init(1);
		gold.transform.parent = block.transform;
		gold.transform.localRotation = Quaternion.identity;
		gold.transform.localPosition = new Vector3(x, 0.25f, block.Size.z * 0.5f);
		return gold;
	}

	/// <summary>The widest obstacle across the middle of the block, as RoadBuilder.BuildObstacle sets one.</summary>
	static Obstacle PlaceObstacle(BlockBase block)
	{
		GameObject prefab = Common.Obstacles.OrderByDescending(o => o.GetComponent<Obstacle>().Width).First();
		var obstacle = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<Obstacle>();
		obstacle.transform.parent = block.transform;
		int start = Math.Max(block.BandRange.Min, -(obstacle.Width / 2)), end = start + obstacle.Width - 1;
		obstacle.transform.localPosition = new Vector3((block.BandPosition(start) + block.BandPosition(end)) * 0.5f, 0f, block.Size.z * 0.5f);
		obstacle.Enabled = true;
		obstacle.Init(new Range(start, end));
		return obstacle;
	}

	/// <summary>The first plain road (no obstacle on it) from the block on, or null within the built track.</summary>
	static BlockBase RoadFrom(BlockBase block)
	{
		while (block != null && (!(block is Road) || block.Obstacle != null))
			block = block.Next;
		return block;
	}

	/// <summary>The first plain road at least two blocks ahead that the built track follows with a pit and a barrier, or null.</summary>
	static BlockBase RoadBeforeAPitAndABarrier()
	{
		BlockBase road = RoadFrom(Runner.CurrentBlock.NextSkip(1));
		bool pit = false, barrier = false;
		for (BlockBase b = road == null ? null : road.Next; b != null; b = b.Next)
		{
			pit |= b is Pit;
			barrier |= b is Barrier;
		}
		return pit && barrier ? road : null;
	}

	/// <summary>
	/// The first of two plain roads at least three blocks ahead after a block that is no hazard (so that the runner comes
	/// to them running, not jumping or crouching), or null within the built track.
	/// </summary>
	static BlockBase TwoRoadsAfterACalmBlock()
	{
		for (BlockBase b = Runner.CurrentBlock.NextSkip(2); b != null && b.Next != null; b = b.Next)
			if (RoadFrom(b) == b && RoadFrom(b.Next) == b.Next && !(b.Prev is Pit) && !(b.Prev is Barrier) && b.Prev.Obstacle == null)
				return b;
		return null;
	}

	static Gargoyle FlyingGargoyle()
	{
		return GameObject.FindGameObjectsWithTag(Gargoyle.Tag).Select(g => g.GetComponent<Gargoyle>()).FirstOrDefault(g => g.IsFlyingNow);
	}

	/// <summary>A drag across the gargoyle's place on the screen; true when it was sliced.</summary>
	static bool SliceAcross(Gargoyle gargoyle)
	{
		Vector3 at = Camera.main.WorldToScreenPoint(gargoyle.transform.position);
		Host.Drag(new Vector2(at.x - 150f, at.y), new Vector2(at.x + 150f, at.y));
		return !gargoyle.Visible;
	}

	static void SliceGargoylesInReach()
	{
		if (PlayerController.GameMode != GameMode.Slice || !Runner.SwordInArm)
			return;
		foreach (GameObject target in Weapon.Targets.ToArray())
		{
			var gargoyle = target.GetComponent<Gargoyle>();
			if (gargoyle != null && gargoyle.Visible)
				SliceAcross(gargoyle);
		}
	}

	/// <summary>Tilts until the runner's lane is at x on his block.</summary>
	static void SteerTo(float x)
	{
		// The lane follows the tilt in proportion: measure it with a small tilt, then tilt for x.
		const float probe = 0.1f;
		Tilt(probe);
		Host.Run(0.3f);
		float perTilt = Runner.transform.localPosition.x / probe;
		Tilt(Mathf.Abs(perTilt) < 1e-3f ? 0f : x / perTilt);
		RunUntil(() => Mathf.Abs(Runner.transform.localPosition.x - x) < 0.3f, 1f, "the runner to reach x " + x);
	}

	static void Tilt(float x)
	{
		Host.Execute("tilt " + x.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>The tutorial hint on the screen, by its lesson, or null.</summary>
	static string Hint()
	{
		string look = TestGame.Look().ToLowerInvariant();
		foreach (string lesson in new[] { "good luck", "jump", "crouch", "slice", "tilt" })
			if (look.Split('\n').Any(l => l.StartsWith("text ") && l.Contains(lesson)))
				return lesson;
		return null;
	}

	static string NextHazardName()
	{
		for (BlockBase b = Runner.CurrentBlock; b != null; b = b.Next)
			if (b is Pit || b is Barrier)
				return b.GetType().Name;
		return null;
	}

	#endregion
}
