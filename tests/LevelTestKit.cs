using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Level runs for tests: start a run with the tutorial off, find the next hazard on the game's own track, wait until
/// the runner is due to swipe past it, or let a pilot swipe past every hazard. Distances are along the track from the
/// runner's middle, measured on the blocks' own trigger boxes, so no test depends on the scene's sizes.
/// </summary>
public static class LevelTestKit
{
	public static Player Runner
	{
		get { return Player.Instance; }
	}

	/// <summary>Loads "Level" as the menu's PLAY does, with the tutorial off and a fixed seed; unless told not to, runs until the intro is over
	/// (third person, controls on, running). The output holds what the run printed.</summary>
	public static StringWriter StartRun(int seed = 1, bool passIntro = true)
	{
		Storage.Tutorial = false;
		AudioListener.pause = false;
		Director.CurrentScene = Director.Scene.Level;
		UnityEngine.Random.seed = seed;
		StringWriter output = TestGame.Start("Level", 0.05f);
		if (passIntro)
			PassIntro();
		return output;
	}

	public static void PassIntro()
	{
		RunUntil(() => PlayerCameraTracker.Instance.CurrentCameraViewType == PlayerCameraTracker.CameraViewType.ThirdPerson
			&& Runner.ControllerEnabled && HUD.Enabled && !Runner.IsDied, 10f, "the intro to end");
	}

	/// <summary>Steps frames until done, failing after limit seconds.</summary>
	public static void RunUntil(Func<bool> done, float limit, string what)
	{
		for (float t = 0f; !done(); t += 1f / 60f)
		{
			Assert.True(t < limit, "waited " + limit + " s for " + what + " (at " + Runner.RunningDistance + " m)");
			Host.Frame();
		}
	}

	/// <summary>Track distance from the runner's middle to the near (or far) edge of a box on a block ahead.</summary>
	public static float Ahead(BlockBase block, BoxCollider box, bool farEdge = false)
	{
		float z = farEdge ? float.MinValue : float.MaxValue;
		for (int i = 0; i < 8; i++)
		{
			var corner = box.center + Vector3.Scale(box.size * 0.5f, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1));
			float local = block.transform.InverseTransformPoint(box.transform.TransformPoint(corner)).z;
			z = farEdge ? Math.Max(z, local) : Math.Min(z, local);
		}
		return BlockBase.Distance(Runner.CurrentBlock, block, Runner.transform.localPosition.z, z);
	}

	/// <summary>The hazard box of a pit, a barrier or a road with an obstacle: HoleTrigger, BarrierTrigger, the obstacle's.</summary>
	public static BoxCollider Hazard(BlockBase block)
	{
		if (block.Obstacle != null)
			return block.Obstacle.GetComponent<BoxCollider>();
		string name = block is Pit ? "HoleTrigger" : block is Barrier ? "BarrierTrigger" : null;
		return name == null ? null : block.transform.FindChildRecursively(name).GetComponent<BoxCollider>();
	}

	/// <summary>The first block from the runner's on whose hazard he has not yet passed.</summary>
	public static BlockBase NextHazard()
	{
		BlockBase b = Runner.CurrentBlock;
		while (b != null && (Hazard(b) == null || Ahead(b, Hazard(b), true) < 0f))
			b = b.Next;
		return b;
	}

	/// <summary>How far before a hazard's near edge its swipe is due at the runner's speed: a jump's middle over the
	/// hazard's middle, a crouch down before the beam.</summary>
	public static float Lead(BlockBase block)
	{
		float speed = Runner.VelocityVector.z, half = ((BoxCollider)Runner.collider).size.z * 0.5f;
		if (block is Barrier)
			return half + speed * (Runner.animation[PlayerCollider.CrouchColliderBegin].length + 0.1f);
		float depth = Ahead(block, Hazard(block), true) - Ahead(block, Hazard(block));
		return speed * Runner.animation[PlayerCollider.JumpColliderAnimation].length * 0.5f - depth * 0.5f;
	}

	/// <summary>Runs until the block's swipe is due, then swipes: down before a barrier, up before anything else.</summary>
	public static void SwipePast(BlockBase block)
	{
		RunUntil(() => Ahead(block, Hazard(block)) <= Lead(block), 20f, "the " + block.GetType().Name + " to come near");
		Host.Swipe(block is Barrier ? "down" : "up");
	}

	/// <summary>Runs until done, swiping past every hazard except on blocks of the type dieOn, and tilting onto the
	/// lane to keep (see Lane).</summary>
	public static void Pilot(Func<bool> done, float limit, string what, Type dieOn = null, bool toGold = false)
	{
		float end = Time.time + limit;
		while (!done())
		{
			Assert.True(Time.time < end && !Runner.IsDied, "piloted " + limit + " s for " + what + " (at " + Runner.RunningDistance + " m, died " + Runner.IsDied + ")");
			BlockBase next = NextHazard();
			if (next != null && (dieOn == null || !dieOn.IsInstanceOfType(next)) && Runner.ActionType == PlayerActionType.Run && Ahead(next, Hazard(next)) <= Lead(next))
				Host.Swipe(next is Barrier ? "down" : "up");
			else
				Host.Execute("tilt " + Mathf.Clamp(Input.acceleration.x + 0.005f * (Lane(toGold, dieOn) - Runner.transform.localPosition.x), -1f, 1f).ToString(CultureInfo.InvariantCulture));
		}
	}

	/// <summary>The sideways place to keep: the deck of a slim (Left or Right) bridge within the next blocks, unless dying on bridges; else, with
	/// toGold, the nearest gold within 15 m ahead on a road; else the middle.</summary>
	static float Lane(bool toGold, Type dieOn)
	{
		var near = new[] { Runner.CurrentBlock, Runner.CurrentBlock.NextSkip(0), Runner.CurrentBlock.NextSkip(1) };
		Bridge slim = near.OfType<Bridge>().FirstOrDefault(b => b.Side == Bridge.BridgeSide.Left || b.Side == Bridge.BridgeSide.Right);
		if (slim != null && dieOn != typeof(Bridge))
			return slim.BandPosition(slim.Side == Bridge.BridgeSide.Left ? slim.BandRange.Min : slim.BandRange.Max);
		var gold = near.OfType<Road>().SelectMany(b => b.Bonuses.OfType<Gold>().Select(g => new { g, d = Ahead(b, g.GetComponent<BoxCollider>()) }))
			.Where(o => toGold && o.d > 0f && o.d < 15f).OrderBy(o => o.d).FirstOrDefault();
		return gold == null ? 0f : gold.g.transform.localPosition.x;
	}
}
