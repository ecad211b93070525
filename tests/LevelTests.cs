/*
 * Drives the Level scene through helpers imported from LevelTestKit and the Host's simulated
 * input, then checks game state read from objects such as Runner, RoadBuilder, Storage and the
 * HUD, along with the text TestGame.Look gives for the screen. Time only advances through
 * Host.Run, Pilot or RunUntil, so every check that something changed follows one of those calls.
 * Each test ends with TestGame.NoExceptions as its final check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelTestKit;

/// <summary>The run (controls, track, gold, death, pause, audio): played through the "Level" scene with the host's input.</summary>
public class LevelTests
{
	public LevelTests()
	{
		// xUnit builds a new instance for every test, so saved progress is cleared before each
		// one; tests that need gold or options set them after this.
		Storage.Reset();
	}

	static Material Lava
	{
		// Looked up by object name on every read, so each check sees the texture currently on the
		// shared material.
		get { return GameObject.Find("LavaAnimator").renderer.sharedMaterial; }
	}

	[Fact]
	public void TheRunLeavesTheCaveAndTheTrackMovesOnThroughCheckpointsAndWorlds()
	{
		// The asserts that follow show the run still at its start: a first-person camera, no HUD,
		// no pause button, and a track that opens with a Cave and is StoneFire throughout.
		StartRun(1, false);
		Assert.Equal(PlayerCameraTracker.CameraViewType.FirstPerson, PlayerCameraTracker.Instance.CurrentCameraViewType);
		Assert.False(HUD.Enabled);
		Assert.DoesNotContain("PauseButton", TestGame.Look());
		// Copied to a list so the original blocks can be recognised later, after the builder has
		// dropped them and possibly reused them.
		List<BlockBase> first = RoadBuilder.Blocks.ToList();
		Assert.IsType<Cave>(first[0]);
		Assert.All(first, b => Assert.Equal(RoadBuilder.WorldTypes.StoneFire, b.World.Type));
		var lava = GameObject.Find("LavaAnimator").GetComponent<LavaAnimator>();
		Assert.Same(lava.LavaTexture, Lava.mainTexture);

		PassIntro();
		Assert.True(HUD.Enabled);
		float distance = Runner.RunningDistance, speed = Runner.VelocityVector.z;
		Assert.True(distance > 0f);
		// Once the intro is passed, the newest block already belongs to IronIce, so the world
		// switches ahead of the runner.
		Assert.Equal(RoadBuilder.WorldTypes.IronIce, RoadBuilder.Blocks.Last.Value.World.Type);

		// A block that leaves the track is deactivated rather than destroyed, which lets it come
		// back later in this test.
		Pilot(() => !RoadBuilder.Blocks.Contains(first[0]), 20f, "the cave to go");
		Assert.False(first[0].gameObject.active);
		Assert.Contains("button PauseButton", TestGame.Look());
		Assert.True(Runner.RunningDistance > distance);
		// Blocks are added ahead as others are dropped behind, so the count stays the same; this
		// is checked at 250 m and again after the worlds switch.
		int length = RoadBuilder.Blocks.Count;
		Pilot(() => Runner.RunningDistance >= 250f, 30f, "250 m");
		Assert.Equal(length, RoadBuilder.Blocks.Count);
		// PrevSkip(k) goes k + 1 blocks back (c.PrevSkip(1) is two before c in TheTrackRulesHold),
		// so Prev.PrevSkip(4) is six blocks behind; null there means at most five trail the
		// current block.
		Assert.True(Runner.CurrentBlock.Prev.PrevSkip(4) == null, "no more than 5 blocks behind");
		Assert.True(Runner.VelocityVector.z > speed, "the speed grows");
		Pilot(() => TestGame.Look().Contains("\"250 m\""), 1f, "the checkpoint banner");

		// The world goes back to StoneFire after 20 blocks at a random block; the track then reuses StoneFire blocks
		// parked at the start, and the lava turns to ice and back where the worlds change.
		bool ice = false, back = false, reused = false;
		// The flags are latched with |= because each condition may hold only briefly; reuse counts
		// only once the world is back to StoneFire, and the wait ends when the lava has been ice
		// and is lava again.
		Pilot(() =>
		{
			ice |= Lava.mainTexture == lava.IceTexture;
			back |= RoadBuilder.CurrentWorld == RoadBuilder.WorldTypes.StoneFire;
			reused |= back && first.Contains(RoadBuilder.Blocks.Last.Value);
			return ice && reused && Lava.mainTexture == lava.LavaTexture;
		}, 40f, "the worlds and the lava to switch");
		Assert.Equal(length, RoadBuilder.Blocks.Count);
		TestGame.NoExceptions();
	}

	[Fact]
	public void AJumpClearsAPitACrouchPassesUnderABarrierAndTiltMovesSideways()
	{
		// The returned writer collects the game's output, where each played sound shows up as a
		// "[sound] Name" line.
		StringWriter output = StartRun(2);
		// Tilt is held until changed: 0.8 moves the runner past x = 1, -0.8 past x = -1, and 0
		// brings it back within 0.1 of the centre.
		Host.Execute("tilt 0.8");
		Host.Run(0.5f);
		Assert.True(Runner.transform.localPosition.x > 1f);
		Host.Execute("tilt -0.8");
		Host.Run(0.5f);
		Assert.True(Runner.transform.localPosition.x < -1f);
		Host.Execute("tilt 0");
		Host.Run(0.5f);
		Assert.InRange(Runner.transform.localPosition.x, -0.1f, 0.1f);

		// Whichever comes first, then the other: a pit is jumped (the runner goes up), a barrier crouched under.
		var passed = new List<Type>();
		// The passed list keeps one pit and one barrier from being tested twice, whatever order
		// the track offers them in.
		while (passed.Count < 2)
		{
			// NextHazard is called again on every poll, since the next hazard changes as the
			// runner moves on.
			Func<BlockBase> next = NextHazard;
			Pilot(() => (next() is Pit || next() is Barrier) && !passed.Contains(next().GetType()), 40f, "a pit or a barrier ahead");
			BlockBase hazard = next();
			SwipePast(hazard);
			Assert.Equal(hazard is Pit ? PlayerActionType.Jump : PlayerActionType.Crouch, Runner.ActionType);
			float top = 0f;
			// Records the highest y reached until the runner's current block compares greater than
			// the hazard, meaning it has moved past it.
			RunUntil(() =>
			{
				top = Math.Max(top, Runner.transform.localPosition.y);
				return Runner.CurrentBlock > hazard;
			}, 3f, "the runner past the " + hazard.name);
			Assert.False(Runner.IsDied);
			// Only a pit needs the runner to rise above 1; a barrier is passed by crouching, so
			// its height is not checked.
			Assert.True(hazard is Barrier || top > 1f);
			passed.Add(hazard.GetType());
		}
		Assert.Contains("[sound] Jump", output.ToString());
		Assert.Contains("[sound] Crouch", output.ToString());
		TestGame.NoExceptions();
	}

	[Fact]
	public void TheTrackRulesHold()
	{
		StartRun(1, false);
		List<BlockBase> blocks = RoadBuilder.Blocks.ToList();
		BlockBase a = blocks[1], b = blocks[2], c = blocks[3];
		// The distance from a to c sums the depths of a and b, then subtracts the third argument
		// and adds the fourth; from a block to itself nothing is summed, so 3 and 7 give -3 + 7 =
		// 4.
		Assert.Equal(a.Size.z + b.Size.z - 5f + 2f, BlockBase.Distance(a, c, 5f, 2f), 3);
		Assert.Equal(a.Size.z + b.Size.z - 5f + 2f, c.Distance(a, 5f, 2f), 3);
		Assert.Equal(4f, a.Distance(a, 3f, 7f), 3);
		// Bands run from -2 to 2, each a fifth of the block's width from the centre: with a width
		// of 10, band -2 sits at -4. Band 3 is out of range and throws.
		for (int band = -2; band <= 2; band++)
			Assert.Equal(band * a.Size.x / 5f, a.BandPosition(band), 3);
		Assert.Throws<ArgumentException>(() => a.BandPosition(3));
		// NextSkip(n) skips n blocks: 0 gives the next, 2 the third ahead, and going past the end
		// gives null instead of throwing; negative counts throw.
		Assert.Same(b, a.NextSkip(0));
		Assert.Same(blocks[4], a.NextSkip(2));
		Assert.Null(blocks[blocks.Count - 2].NextSkip(3));
		Assert.Same(a, c.PrevSkip(1));
		Assert.Null(a.PrevSkip(1));
		Assert.Throws<ArgumentException>(() => a.NextSkip(-1));
		Assert.Throws<ArgumentException>(() => a.PrevSkip(-1));

		var common = GameObject.Find("RoadBuilder").GetComponent<CommonResources>();
		var orders = new Dictionary<int, Type[]>
		{
			{ 1, new[] { typeof(BridgeBegin) } },
			{ 2, new[] { typeof(BridgeBegin), typeof(BridgeEnd) } },
			{ 4, new[] { typeof(BridgeBegin), typeof(BridgeMiddle), typeof(BridgeMiddle), typeof(BridgeEnd) } }
		};
		// A bridge of length n comes one piece per Build call: a lone begin for 1, begin and end
		// for 2, middles filling the rest; every piece keeps the builder's side, and Build after
		// the end throws.
		foreach (var order in orders)
		{
			var builder = new Bridge.BridgeBuilder(Bridge.BridgeSide.CenterRight, order.Key);
			var built = new List<Bridge>();
			while (!builder.IsBuildingEnded)
				built.Add(builder.Build(common, RoadBuilder.Resources));
			Assert.Equal(order.Value, built.Select(p => p.GetType()));
			Assert.All(built, p => Assert.Equal(Bridge.BridgeSide.CenterRight, p.Side));
			Assert.Throws<InvalidOperationException>(() => builder.Build(common, RoadBuilder.Resources));
		}

		// New tracks as a run builds them: the first blocks after the cave are plain roads; bridges come later, whole.
		Runner.transform.parent = null;
		int bridges = 0;
		// For each of twenty random seeds the track is rebuilt as a cave plus 25 blocks; the nine
		// after the cave must be Road, and every BridgeBegin must lead through middles to a
		// BridgeEnd on its side, or to the track's end.
		for (int seed = 1; seed <= 20; seed++)
		{
			UnityEngine.Random.seed = seed;
			RoadBuilder.RemoveAllBlocks();
			RoadBuilder.Init();
			RoadBuilder.BuildCave();
			for (int i = 0; i < 25; i++)
				RoadBuilder.Build();
			blocks = RoadBuilder.Blocks.ToList();
			Assert.All(blocks.Skip(1).Take(9), block => Assert.IsType<Road>(block));
			foreach (var begin in blocks.OfType<BridgeBegin>())
			{
				bridges++;
				BlockBase piece = begin.Next;
				while (piece is BridgeMiddle)
					piece = piece.Next;
				Assert.True(piece == null || piece is BridgeEnd && ((Bridge)piece).Side == begin.Side);
			}
		}
		// At least one bridge across all seeds, so the bridge checks above actually ran.
		Assert.True(bridges > 0);
		TestGame.NoExceptions();
	}

	[Fact]
	public void GoldCountsAndIsSavedAndAPitFallOrABarrierHitEndsTheRun()
	{
		// Gold saved beforehand shows that a run's gold is added to what was saved rather than
		// replacing it.
		Storage.SaveGold(1000);
		StartRun(3);
		Pilot(() => Runner.Gold > 0, 40f, "gold", null, true);
		Assert.Contains("text \"" + Runner.Gold + "\"", TestGame.Look());

		// The first run ends at whichever of a pit or a barrier comes first, the second at the other kind.
		Type end = DieAtTheNext(typeof(Pit), typeof(Barrier));
		float first = Runner.RunningDistance;
		int gold = Runner.Gold;
		string look = TestGame.Look();
		Assert.Contains("text \"Game Over\"", look);
		// The summary shows the distance cut to whole metres, but the saved best is rounded up:
		// 123.4 m reads as 123 m and is stored as 124.
		Assert.Contains(string.Format("\"{0} m   {1} gold\"", (int)first, gold), look);
		Assert.Contains("\"Replay\"", look);
		Assert.Contains("\"Menu\"", look);
		Assert.Equal(1000 + gold, Storage.GetGold());
		Assert.Equal(Mathf.CeilToInt(first), Storage.MaxDistance);

		Assert.True(Host.Tap("Replay"));
		Host.Run(0.5f);
		Assert.DoesNotContain("Game Over", TestGame.Look());
		Assert.True(Runner.RunningDistance < 1f);
		PassIntro();
		DieAtTheNext(end == typeof(Pit) ? typeof(Barrier) : typeof(Pit));
		Assert.Contains("text \"Game Over\"", TestGame.Look());
		// The best distance keeps the larger of the two runs, and gold from both runs adds onto
		// the 1000 saved before.
		Assert.Equal(Mathf.CeilToInt(Math.Max(first, Runner.RunningDistance)), Storage.MaxDistance);
		Assert.Equal(1000 + gold + Runner.Gold, Storage.GetGold());

		Assert.True(Host.Tap("Menu"));
		Host.Run(0.5f);
		Assert.Equal("Menu", Host.SceneName);
		Assert.Equal(Director.Scene.Menu, Director.CurrentScene);
		TestGame.NoExceptions();
	}

	/// <summary>Pilots to the next pit or barrier of the given kinds, runs into it and waits for the game-over dialog.</summary>
	static Type DieAtTheNext(params Type[] kinds)
	{
		// Waits for a hazard of one of the given kinds; the message names only the last of them.
		Pilot(() => NextHazard() != null && kinds.Contains(NextHazard().GetType()), 40f, "a " + kinds[kinds.Length - 1].Name + " ahead");
		Type kind = NextHazard().GetType();
		// The kind found is passed on to Pilot, and the death must then happen on a block of
		// exactly that type.
		Pilot(() => Runner.IsDied, 20f, "a death at the " + kind.Name, kind);
		Assert.IsType(kind, Runner.CurrentBlock);
		// Leaves time for the game-over dialog before the callers read the screen.
		Host.Run(1.5f);
		return kind;
	}

	[Fact]
	public void PauseStopsTimeAndResumeBackAndNewGameGoOn()
	{
		StringWriter output = StartRun(4);
		Host.Run(0.5f);
		Assert.True(Host.Tap("PauseButton"));
		Host.Run(0.5f);
		AssertPaused();
		Assert.True(Host.Tap("Resume"));
		AssertRunning();

		// The back key pauses like the pause button, and pressed again it resumes.
		Host.Back();
		Host.Run(0.5f);
		AssertPaused();
		Host.Run(0.5f);
		Host.Back();
		AssertRunning();
		// The output length is marked so only sounds after resuming are searched; a jump right
		// after resuming must be heard.
		int heard = output.ToString().Length;
		Host.Swipe("up");
		Assert.Contains("[sound] Jump", output.ToString().Substring(heard));

		// New Game tapped before the pause panel's 0.4 s are up.
		Assert.True(Host.Tap("PauseButton"));
		Host.Run(0.1f);
		Assert.True(Host.Tap("New Game"));
		// New Game restores time and audio at once, before the panel's delay has ended, and puts
		// the runner back in the cave.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.True(Runner.RunningDistance < 1f);
		Assert.IsType<Cave>(Runner.CurrentBlock);
		PassIntro();
		Assert.DoesNotContain("\"Resume\"", TestGame.Look());

		// The steps loop that New Game muted is heard again, and stays one source after a visit to the menu.
		AssertOneStepsLoopHeard();
		Host.Run(0.5f);
		Assert.True(Host.Tap("PauseButton"));
		Host.Run(0.5f);
		Assert.True(Host.Tap("Main Menu"));
		Host.Run(1f);
		// A second StartRun after the menu must still leave exactly one Steps source playing.
		StartRun(4);
		AssertOneStepsLoopHeard();
		TestGame.NoExceptions();
	}

	static void AssertOneStepsLoopHeard()
	{
		// Assert.Single fails when the Steps clip is on no AudioSource or on more than one.
		var steps = Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>(), s => s.clip.name == "Steps");
		Assert.True(steps.isPlaying);
		Assert.Equal(1f, steps.volume);
	}

	static void AssertPaused()
	{
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		string look = TestGame.Look();
		Assert.Contains("\"Resume\"", look);
		Assert.Contains("\"New Game\"", look);
		Assert.Contains("\"Main Menu\"", look);
		float distance = Runner.RunningDistance;
		// With the time scale at 0, half a second of host time must leave the running distance
		// unchanged.
		Host.Run(0.5f);
		Assert.Equal(distance, Runner.RunningDistance);
	}

	static void AssertRunning()
	{
		// Waits 0.6 s, longer than the pause panel's 0.4 s, before checking time and audio are
		// back.
		Host.Run(0.6f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.DoesNotContain("\"Resume\"", TestGame.Look());
		float distance = Runner.RunningDistance;
		Host.Run(0.2f);
		Assert.True(Runner.RunningDistance > distance);
	}

	[Fact]
	public void WithTheSoundOffNoSoundIsPlayed()
	{
		Storage.Sound = false;
		StringWriter output = StartRun(5);
		Host.Swipe("up");
		Host.Run(1f);
		Assert.True(Host.Tap("PauseButton"));
		Host.Run(0.5f);
		Assert.True(Host.Tap("Resume"));
		Host.Run(0.6f);
		// Only lines starting with [sound] count; the only one allowed is Background, so the jump,
		// pause and resume produce none.
		string[] heard = output.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[sound]")).ToArray();
		Assert.All(heard, l => Assert.Equal("[sound] Background", l));
		TestGame.NoExceptions();
	}

	[Fact]
	public void ANewTrackStartsItsGoldAfreshAndTheTutorialTrackCarriesGold()
	{
		StartRun(1, false);
		Runner.transform.parent = null;
		// Builds on until the newest block ends with an unfinished gold sequence (its bars do not spin yet), as when the
		// runner dies; then the new run's track is built as Replay builds it.
		for (int i = 0; i < 200 && !RoadBuilder.Blocks.Last.Value.Bonuses.OfType<Gold>().Any(g => !g.animation.isPlaying); i++)
			RoadBuilder.Build();
		Assert.Contains(RoadBuilder.Blocks.Last.Value.Bonuses.OfType<Gold>(), g => !g.animation.isPlaying);
		RoadBuilder.RemoveAllBlocks();
		RoadBuilder.Init();
		RoadBuilder.BuildCave();
		for (int i = 0; i < 25; i++)
			RoadBuilder.Build();
		// Some block of the rebuilt track must again hold gold.
		Assert.Contains(RoadBuilder.Blocks, b => b.Bonuses.OfType<Gold>().Any());

		// With the tutorial on, a freshly started Level scene must also place gold on its track.
		Storage.Tutorial = true;
		TestGame.Start("Level", 0.05f);
		Assert.Contains(RoadBuilder.Blocks, b => b.Bonuses.OfType<Gold>().Any());
		TestGame.NoExceptions();
	}
}
