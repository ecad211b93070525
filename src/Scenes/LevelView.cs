using UnityEngine;

/// <summary>
/// The "Level" scene: the runner with his model, colliders and effects, the main and UI cameras, the hound pack, the
/// level's UI, the meteors and the sun, and the Game object that runs it all. The track (RoadBuilder, LavaAnimator and
/// the block prefabs) comes from LevelTrackView. Art is placeholder: empty materials and textures, clips with a name,
/// length and wrap mode and only the events and curves the scripts rely on.
/// </summary>
public static class LevelView
{
	/// <summary>The runner's box: 0.8 wide and deep, 1.8 tall standing, 0.9 crouching, feet at 0.</summary>
	public const float RunHeight = 1.8f;
	public const float CrouchHeight = 0.9f;
	/// <summary>The jump: 0.9 s at any speed (its clips keep speed 1), peak 1.6, feet above 0.1 for about 0.88 s.</summary>
	public const float JumpTime = 0.9f;
	public const float JumpPeak = 1.6f;
	/// <summary>Crouch begin and end lower and raise the box; the loop holds it and checks for a barrier at its end.</summary>
	public const float CrouchBeginTime = 0.2f;
	public const float CrouchLoopTime = 0.6f;
	public const float CrouchEndTime = 0.2f;

	public static void Build()
	{
		SceneKit.AddAudio();
		SceneKit.AddToolkits();
		AddMainCamera();
		AddUICamera();
		Player player = AddRunner();
		LevelTrackView.Build();
		AddHoundSpawner();
		SceneKit.Add<HUD>("HUD");
		SceneKit.Add<LevelUI>("LevelUI");
		SceneKit.Add<PauseUI>("PauseUI");
		SceneKit.Add<GameOverUI>("GameOverUI");
		AddMeteorSpawner(player.transform);
		AddSun(player);
		// Last, so every Start it relies on (HUD, PauseUI, GameOverUI) has run before Game.Start.
		AddGame();
	}

	static void AddGame()
	{
		var game = SceneKit.Add<Game>("Game");
		game.StoneTableGameObject = Host.Prefab(new GameObject("StoneTable"));
		game.StoneTableGameObject.AddComponent<StoneTable>();
		game.TutorialGameObject = Host.Prefab(new GameObject("Tutorial"));
		game.TutorialGameObject.AddComponent<Tutorial>();
	}

	#region Cameras

	static void AddMainCamera()
	{
		Camera camera = SceneKit.AddCamera();
		camera.fieldOfView = 60f;
		camera.transform.position = new Vector3(0f, 1.5f, 15f);
		camera.gameObject.AddComponent<PlayerCameraTracker>();
		var effects = camera.gameObject.AddComponent<CameraEffects>();
		effects.Black = Texture("Black");
	}

	/// <summary>The UI camera PlayerController finds by name, away from the track, with the slice trail in front of it.</summary>
	static void AddUICamera()
	{
		var camera = SceneKit.Add<Camera>("CameraUI");
		camera.transform.position = new Vector3(0f, -500f, 0f);
		var trail = SceneKit.Object("SliceTrail", camera.transform);
		trail.transform.localPosition = new Vector3(0f, 0f, 20f);
		trail.AddComponent<TrailRenderer>().material = new Material("SliceTrail");
	}

	#endregion

	#region Runner

	/// <summary>
	/// The runner, tagged Player: his box, a kinematic Rigidbody (so the track's triggers see him) and the collider clips
	/// PlayerCollider plays; the model with its bones, and the children Player and Weapon look for.
	/// </summary>
	static Player AddRunner()
	{
		var runner = SceneKit.Object("Player");
		runner.tag = "Player";
		var box = runner.AddComponent<BoxCollider>();
		SetBox(box, RunHeight);
		var body = runner.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		AddColliderClips(runner.AddComponent<Animation>());

		var player = runner.AddComponent<Player>();
		player.SpeedDecrement = 4;
		player.ResurrectionEstimate = 3;
		// Off as the scene starts: Game turns input on when the camera turns third person after the intro.
		runner.AddComponent<PlayerController>().enabled = false;
		runner.AddComponent<PlayerCollider>();
		// On the runner itself: the fall moves him down into the pit, as the resurrection flight moves him up.
		runner.AddComponent<FallScript>();

		AddModel(runner.transform);

		var magnet = SceneKit.Add<MagnetCollider>("MagnetCollider", runner.transform);
		SceneKit.Trigger(magnet.gameObject, new Vector3(0f, 1f, 5f), new Vector3(12f, 4f, 14f));

		var aura = SceneKit.Add<MagnetAura>("MagnetAura", runner.transform);
		aura.gameObject.AddComponent<MeshRenderer>().material = new Material("MagnetAura");
		aura.transform.localPosition = new Vector3(0f, 0.9f, 0f);

		var trail = SceneKit.Add<BoostTrail>("BoostTrail", runner.transform);
		trail.gameObject.AddComponent<TrailRenderer>().material = new Material("BoostTrail");
		trail.transform.localPosition = new Vector3(0f, 1f, 0f);

		var dust = SceneKit.Object("Dust", runner.transform);
		dust.AddComponent<ParticleSystem>().startLifetime = 0.5f;
		dust.AddComponent<Dust>();

		var shadow = SceneKit.Add<Shadow>("Shadow", runner.transform);
		shadow.gameObject.AddComponent<MeshRenderer>().material = new Material("Shadow");
		shadow.transform.localPosition = new Vector3(0f, 0.02f, 0f);
		shadow.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		shadow.Size = new Vector2(0.8f, 0.5f);

		var wings = SceneKit.Object("Wings", runner.transform);
		wings.transform.localPosition = new Vector3(0f, 1.4f, -0.3f);
		wings.AddComponent<MeshRenderer>().material = new Material("Wings");
		player.Wings = wings;

		// The sword's reach: starts ahead of the attack camera (rays from inside a box miss it), 24 deep, over all bands.
		var weapon = SceneKit.Add<Weapon>("WeaponCollider", runner.transform);
		SceneKit.Trigger(weapon.gameObject, new Vector3(0f, 2f, 13.5f), new Vector3(10f, 6f, 24f));
		return player;
	}

	/// <summary>
	/// The collider clips, in step with the model's (PlayerCollider): run and jump keep the box standing, the jump lifts
	/// the runner through Player.JumpHeight, the crouch clips lower and raise the box, and the crouch loop asks
	/// Player.OnCrouchLoopCheck at the end of each loop whether to stand up.
	/// </summary>
	static void AddColliderClips(Animation animation)
	{
		animation.playAutomatically = false;

		var run = SceneKit.AddClip(animation, PlayerCollider.RunColliderAnimation, 1f, WrapMode.Loop);
		BoxCurves(run, AnimationCurve.Linear(0f, RunHeight, 1f, RunHeight));

		var jump = SceneKit.AddClip(animation, PlayerCollider.JumpColliderAnimation, JumpTime, WrapMode.Once);
		BoxCurves(jump, AnimationCurve.Linear(0f, RunHeight, JumpTime, RunHeight));
		jump.SetCurve("", typeof(Player), "JumpHeight", new AnimationCurve(
			new Keyframe(0f, 0f),
			new Keyframe(0.1f, 0.9f),
			new Keyframe(0.45f, JumpPeak),
			new Keyframe(0.8f, 0.9f),
			new Keyframe(JumpTime, 0f)));

		var begin = SceneKit.AddClip(animation, PlayerCollider.CrouchColliderBegin, CrouchBeginTime, WrapMode.Once);
		BoxCurves(begin, AnimationCurve.Linear(0f, RunHeight, CrouchBeginTime, CrouchHeight));

		var loop = SceneKit.AddClip(animation, PlayerCollider.CrouchColliderLoop, CrouchLoopTime, WrapMode.Loop);
		BoxCurves(loop, AnimationCurve.Linear(0f, CrouchHeight, CrouchLoopTime, CrouchHeight));
		loop.AddEvent(new AnimationEvent { time = CrouchLoopTime, functionName = "OnCrouchLoopCheck" });

		var end = SceneKit.AddClip(animation, PlayerCollider.CrouchColliderEnd, CrouchEndTime, WrapMode.Once);
		BoxCurves(end, AnimationCurve.Linear(0f, CrouchHeight, CrouchEndTime, RunHeight));
	}

	/// <summary>The box's height follows the curve, its bottom stays at the feet.</summary>
	static void BoxCurves(AnimationClip clip, AnimationCurve height)
	{
		var center = new Keyframe[height.keys.Length];
		for (int i = 0; i < center.Length; i++)
			center[i] = new Keyframe(height.keys[i].time, height.keys[i].value * 0.5f);
		clip.SetCurve("", typeof(BoxCollider), "size.y", height);
		clip.SetCurve("", typeof(BoxCollider), "center.y", new AnimationCurve(center));
	}

	static void SetBox(BoxCollider box, float height)
	{
		box.size = new Vector3(0.8f, height, 0.8f);
		box.center = new Vector3(0f, height * 0.5f, 0f);
	}

	/// <summary>
	/// "Model": PlayerModelController and the clips it and Player play (the crouch and jump clips as long as the collider's,
	/// the sword clips past their event at 17/30 s), the "man_01" mesh and the Bip001 bones the sword moves between.
	/// </summary>
	static void AddModel(Transform runner)
	{
		var model = SceneKit.Object("Model", runner);
		var animation = model.AddComponent<Animation>();
		animation.playAutomatically = false;
		SceneKit.AddClip(animation, PlayerModelController.Idle, 1f, WrapMode.Loop);
		SceneKit.AddClip(animation, PlayerModelController.Run, 0.7f, WrapMode.Loop);
		SceneKit.AddClip(animation, PlayerModelController.CrouchBegin, CrouchBeginTime, WrapMode.Once);
		SceneKit.AddClip(animation, PlayerModelController.CrouchLoop, CrouchLoopTime, WrapMode.Loop);
		SceneKit.AddClip(animation, PlayerModelController.CrouchEnd, CrouchEndTime, WrapMode.Once);
		SceneKit.AddClip(animation, PlayerModelController.Jump, JumpTime, WrapMode.Once);
		SceneKit.AddClip(animation, PlayerModelController.Stumble, 0.6f, WrapMode.Once);
		SceneKit.AddClip(animation, PlayerModelController.StumbleFall, 1f, WrapMode.ClampForever);
		SceneKit.AddClip(animation, PlayerModelController.TakeSword, 0.8f, WrapMode.Once);
		SceneKit.AddClip(animation, PlayerModelController.Fist, 0.3f, WrapMode.Once);
		SceneKit.AddClip(animation, PlayerModelController.PushInSword, 0.8f, WrapMode.Once);
		SceneKit.AddClip(animation, PlayerModelController.Attack, 0.4f, WrapMode.Once);
		SceneKit.AddClip(animation, PlayerModelController.Fall, 1f, WrapMode.ClampForever);
		SceneKit.AddClip(animation, PlayerModelController.FallTurnBack, 1f, WrapMode.ClampForever);
		SceneKit.AddClip(animation, PlayerModelController.FallBack, 1f, WrapMode.ClampForever);

		var controller = model.AddComponent<PlayerModelController>();
		controller.Normal = new Material("ManNormal");
		controller.Invisible = new Material("ManInvisible");
		controller.Boost = new Material("ManBoost");

		var mesh = SceneKit.Object("man_01", model.transform);
		mesh.AddComponent<MeshRenderer>().material = controller.Normal;

		Transform bone = model.transform;
		foreach (string name in new[] { "Bip001", "Bip001 Pelvis", "Bip001 Spine" })
			bone = Bone(name, bone, name == "Bip001" ? 1f : 0.1f);
		Transform spine1 = Bone("Bip001 Spine1", bone, 0.2f);
		var sword = SceneKit.Object("Sword", spine1);
		sword.AddComponent<MeshRenderer>().material = new Material("Sword");
		bone = spine1;
		foreach (string name in new[] { "Bip001 Spine2", "Bip001 Neck", "Bip001 R Clavicle", "Bip001 R UpperArm", "Bip001 R Forearm", "Bip001 R Hand" })
			bone = Bone(name, bone, 0.15f);
	}

	static Transform Bone(string name, Transform parent, float up)
	{
		var bone = SceneKit.Object(name, parent).transform;
		bone.localPosition = new Vector3(0f, up, 0f);
		return bone;
	}

	#endregion

	#region Hounds

	static void AddHoundSpawner()
	{
		SceneKit.Add<HoundSpawner>("HoundSpawner").HoundPackPrefab = HoundPackPrefab();
	}

	/// <summary>
	/// The pack: CerberusController with its box (so blocks tell it where it is) and the "HoundJump" clip that lifts it
	/// through HoundController.JumpHeight and ends with OnJumpAnimationEnd; one Cerberus with "Model" (its clips) holding
	/// the "cerberus" mesh, and a Shadow; the pack's dust.
	/// </summary>
	static GameObject HoundPackPrefab()
	{
		var pack = Host.Prefab(new GameObject("HoundPack"));
		var box = pack.AddComponent<BoxCollider>();
		box.size = new Vector3(1.2f, 1.4f, 2.4f);
		box.center = new Vector3(0f, 0.7f, 0f);
		var body = pack.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;

		var animation = pack.AddComponent<Animation>();
		animation.playAutomatically = false;
		var jump = SceneKit.AddClip(animation, "HoundJump", 1f, WrapMode.Once);
		jump.SetCurve("", typeof(HoundController), "JumpHeight", new AnimationCurve(
			new Keyframe(0f, 0f), new Keyframe(0.5f, 2f), new Keyframe(1f, 0f)));
		jump.AddEvent(new AnimationEvent { time = 1f, functionName = "OnJumpAnimationEnd" });

		pack.AddComponent<CerberusController>().PursueTime = 4f;

		var cerberus = SceneKit.Object("Cerberus", pack.transform);
		var model = SceneKit.Object("Model", cerberus.transform);
		var clips = model.AddComponent<Animation>();
		clips.playAutomatically = false;
		SceneKit.AddClip(clips, HoundModelController.Attack, 1f, WrapMode.Once);
		SceneKit.AddClip(clips, HoundModelController.Idle, 1f, WrapMode.Loop);
		SceneKit.AddClip(clips, HoundModelController.Jump, 1f, WrapMode.Once);
		SceneKit.AddClip(clips, HoundModelController.JumpAttack, 0.8f, WrapMode.Once);
		SceneKit.AddClip(clips, HoundModelController.Run, 0.6f, WrapMode.Loop);
		SceneKit.AddClip(clips, HoundModelController.Scratch, 1f, WrapMode.Once);
		SceneKit.AddClip(clips, HoundModelController.Tear, 1f, WrapMode.Loop);
		model.AddComponent<CerberusModelController>();
		var mesh = SceneKit.Object("cerberus", model.transform);
		mesh.AddComponent<MeshRenderer>().material = new Material("Cerberus");

		var shadow = SceneKit.Add<Shadow>("Shadow", cerberus.transform);
		shadow.gameObject.AddComponent<MeshRenderer>().material = new Material("Shadow");
		shadow.transform.localPosition = new Vector3(0f, 0.02f, 0f);
		shadow.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);

		SceneKit.Object("Dust", pack.transform).AddComponent<ParticleSystem>().startLifetime = 1f;
		return pack;
	}

	#endregion

	#region Scenery

	/// <summary>Meteors fall far around the runner, in the sector ahead of him.</summary>
	static void AddMeteorSpawner(Transform center)
	{
		var meteor = Host.Prefab(new GameObject("Meteor"));
		meteor.AddComponent<MeshRenderer>().material = new Material("Meteor");
		meteor.AddComponent<Meteor>();
		var spawner = SceneKit.Add<MeteorSpawner>("MeteorSpawner");
		spawner.MeteorPrefab = meteor;
		spawner.Center = center;
	}

	static void AddSun(Player player)
	{
		var sun = SceneKit.Add<SunOrientation>("Sun");
		sun.transform.rotation = Quaternion.Euler(50f, 0f, 0f);
		sun.Player = player;
	}

	#endregion

	#region Helpers

	static Texture2D Texture(string name)
	{
		return new Texture2D(4, 4) { name = name };
	}

	#endregion
}
