/*
 * Runs one level session: Start wires handlers to the player, enemies, bonuses, road and UI,
 * OnDisable removes them, and Init resets the run and builds the opening road. While playing,
 * handlers extend the road as blocks are passed, switch worlds and game modes, apply pickups and
 * turn stumbles into hound pursuit. Each death path (caught, fall, barrier hit) ends in the
 * GameOver coroutine, which either starts a resurrection countdown or shows the game-over dialog.
 * Pausing is driven by UI events or by Escape in Update, and both use Time.timeScale as the shared
 * pause state. On low-RAM devices Init waits until the Director reports the Level scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
// ReSharper disable FunctionRecursiveOnAllPaths
// ReSharper disable CheckNamespace

public class Game : MonoBehaviour
{
    public const string SceneName = "Level";

    /// <summary>
    /// Set from Player.Instance in Start, before any handler is subscribed, so every handler can
    /// use it.
    /// </summary>
    private Player _player;

    /// <summary>
    /// Loaded from Storage on each Init, raised by the amount AddGold returns for each gold pickup,
    /// and written back by SavePrefs.
    /// </summary>
    private int _gold;

    #region Duplicate fields in Game and Player class
    /// <summary>
    /// Number of gold pickups after the first that share the same SequenceId; it raises the pickup
    /// sound's pitch.
    /// </summary>
    private int _sequenceLength;
    #endregion
    /// <summary>
    /// -1 means no gold has been picked up in this run yet; Init resets it to -1.
    /// </summary>
    private int _lastGoldSequenceId = -1;

    /// <summary>
    /// Next distance at which the stone table is shown. It starts at 250, steps by 250 below 1000
    /// and by 500 after that, giving 250, 500, 750, 1000, 1500, 2000 and so on.
    /// </summary>
    private int _checkPoint;
    /// <summary>
    /// Instantiated once in Start rather than in Init, so replays reuse the same table.
    /// </summary>
    public GameObject StoneTableGameObject;
    public GameObject TutorialGameObject;

    /// <summary>
    /// Looked up in Awake. Init and world switches queue SetLava calls on block-entry actions.
    /// </summary>
    private LavaAnimator _lava;
    /// <summary>
    /// Blocks exited since the last world switch; a switch can only happen once this reaches 20.
    /// </summary>
    private int _worldBlocksCounter;
    /// <summary>
    /// Passed to Init as fromStart on the low-RAM path, so only the first entry to Level runs
    /// LevelUI.Init instead of the replay teardown.
    /// </summary>
    private bool _firstRun = true;

    private float _lastTimeEscapePressed;

    private void Awake()
    {
        // The scene must contain an object named LavaAnimator that has that component; otherwise
        // GetComponent is called on null and throws.
        Resources.UnloadUnusedAssets();
        _lava = GameObject.Find("LavaAnimator").GetComponent<LavaAnimator>();
        AdsManager.HideAllBannerAds();
    }

    private void OnDisable()
    {
        // Removes each handler added in Start. Many of these events are static and outlive this
        // component, so leaving them subscribed would keep calling into a disabled Game. Removing
        // the SceneChanged handler is harmless even when it was never added.
        AdsManager.ShowBannerAd(LocationType.None);
        //Unsubscribing player events
        _player.ExitBlock -= OnPlayerExitBlock;
        _player.Fall -= OnPlayerFall;
        _player.Hit -= OnPlayerHit;
        _player.EnterBlock -= OnPlayerEnterBlock;
        _player.Run50M -= OnEach50MPlayerRun;
        _player.Sliced -= OnPlayerSliced;
        _player.PowerUpEnded -= OnPowerUpEnded;
        _player.Stumbled -= OnPlayerStumbled;
        
        //Unsubscribing all static events
        Gargoyle.Hit -= OnFlyingEnemyHit;
        Gargoyle.Destroyed -= OnFlyingEnemyDestroyed;
        Gargoyle.Ran -= OnFlyingEnemyRan;

        HoundController.PursueTimeElapsed -= OnHoundControllerPursueTimeElapsed;
        
        Obstacle.Hit -= OnObstacleHit;

        Bonus.Picked -= OnPickedBonus;
        Bonus.Affected -= OnAffectedBonus;

        LevelUI.PauseOn -= PauseOn;
        LevelUI.ResurrectionOn -= ResurrectionOn;
        PauseUI.PauseOff -= PauseOff;
        PauseUI.NewGameClicked -= NewGame;
        PauseUI.MainMenuClicked -= LoadMainMenu;

        RoadBuilder.LastGargoyleBuilt -= OnLastGargoyleBuilt;
        GameOverUI.Closed -= OnGameOverDialogClosed;
        Director.SceneChanged -= LowRAMDeviceSceneChanged;
    }

    private void Start()
    {
        //Initialize instance
        _player = Player.Instance;

        //Subscribing player events
        _player.ExitBlock += OnPlayerExitBlock;
        _player.Fall += OnPlayerFall;
        _player.Hit += OnPlayerHit;
        _player.EnterBlock += OnPlayerEnterBlock;
        _player.Run50M += OnEach50MPlayerRun;
        _player.Sliced += OnPlayerSliced;
        _player.PowerUpEnded += OnPowerUpEnded;
        _player.Stumbled += OnPlayerStumbled;
        
        Gargoyle.Hit += OnFlyingEnemyHit;
        Gargoyle.Destroyed += OnFlyingEnemyDestroyed;
        Gargoyle.Ran += OnFlyingEnemyRan;

        HoundController.PursueTimeElapsed += OnHoundControllerPursueTimeElapsed;

        Obstacle.Hit += OnObstacleHit;

        Bonus.Picked += OnPickedBonus;
        Bonus.Affected += OnAffectedBonus;

        LevelUI.PauseOn += PauseOn;
        LevelUI.ResurrectionOn += ResurrectionOn;
        PauseUI.PauseOff += PauseOff;
        PauseUI.NewGameClicked += NewGame;
        PauseUI.MainMenuClicked += LoadMainMenu;

        RoadBuilder.LastGargoyleBuilt += OnLastGargoyleBuilt;
        GameOverUI.Closed += OnGameOverDialogClosed;
        
        // Created before Init so that later calls to StoneTable.Instance in NewGame and at
        // checkpoints have a table to act on.
        Instantiate(StoneTableGameObject);

        // For devices with low memory
        if (Director.IsLowRAM)
        {
            // Low-RAM path: camera tracking is turned off and the menu is shown in this scene.
            // Init is deferred until LowRAMDeviceSceneChanged reports the Level scene.
            PlayerCameraTracker.Enabled = false;
            Director.SceneChanged += LowRAMDeviceSceneChanged;
            MenuUI.InitShow();
        }
        else
        {
            //Running a game
            Init(true);
        }

        //Starting play backgound music
        Audio.Instance.PlayMusicAudioClip(AudioContainer.Instance.Background, true, 1.0f, 1.0f);
    }

    /// <summary>
    /// Called from the pause menu, where PauseOn has frozen time and audio, so both are restored
    /// before Init(false) rebuilds the run.
    /// </summary>
    private void NewGame()
    {
        Audio.Instance.IsPaused = false;
        Time.timeScale = 1.0f;
        // The fixed physics step stays proportional to timeScale; at 1.0 it is 0.02 s, which is 50
        // steps per second.
        Time.fixedDeltaTime = Time.timeScale * 0.02f;

        StoneTable.Instance.Hide(true);
        PauseUI.Hide(false, 0.2f);

        Init(false);
    }

    #region New Code
    
    /// <summary>
    /// Sets the controller mode and adjusts the player. Barriers sheathes the sword, switches to
    /// third person and plays the sheathing sound. Slice draws the sword at once only while the
    /// player is running; otherwise it waits for FintFinished. Any other mode value only sets
    /// PlayerController.GameMode.
    /// </summary>
    private void ChangePlayerControllerGameMode(GameMode value)
    {
        PlayerController.GameMode = value;

        switch (value)
        {
            case GameMode.Barriers:
                _player.PushInSword();
                PlayerCameraTracker.Instance.CurrentCameraViewType = PlayerCameraTracker.CameraViewType.ThirdPerson;
                //Playing sound of hiding sword
                Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.HideSword, false, 1.0f, 1.0f);
                break;
            case GameMode.Slice:
                if (_player.ActionType == PlayerActionType.Run)
                {
                    _player.TakeSword();
                    PlayerCameraTracker.Instance.CurrentCameraViewType = PlayerCameraTracker.CameraViewType.Attack;
                }
                else
                    _player.FintFinished += TakeSwordOnFintFinished;
                // TakeSwordOnFintFinished removes itself after it runs, so each deferred Slice
                // request draws the sword once.
                break;
        }
    }

    /// <summary>
    /// fromStart is true for the first run in this scene, when only LevelUI.Init is needed. With
    /// false it first tears down the previous run: it stops sounds, disposes gargoyles, resets the
    /// game mode and hounds, detaches the player and rebuilds the road.
    /// </summary>
    private void Init(bool fromStart)
    {
        //Sending statistics
        Flurry.LogEvent("Start");

        //Prepare map reset
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;

        // Gold is reloaded from Storage, so anything gained since the last SavePrefs is replaced
        // by the stored value.
        _gold = Storage.GetGold();

        if (!fromStart)
        {
            //Stopping all sounds
            Audio.Instance.StopSounds();

            // Every gargoyle left from the previous run is found by tag and returned to the
            // RoadBuilder before the blocks are removed.
            var gargoyles = GameObject.FindGameObjectsWithTag(Gargoyle.Tag).Select(o => o.GetComponent<Gargoyle>());
            foreach (var g in gargoyles)
                RoadBuilder.DisposeGargoyle(g);

            PlayerController.GameMode = GameMode.Barriers;
            
            HoundController.Instance.PreInit();

            // A resurrection parents the player to a road block, so the player is detached before
            // RemoveAllBlocks clears the road.
            _player.transform.parent = null;

            RoadBuilder.RemoveAllBlocks();
            RoadBuilder.Init();
            _player.SliceCursorToggle(true);
            _player.Shift(0.0f);

            CameraEffects.FadeOut(0.5f);
        }
        else
        {
            LevelUI.Instance.Init();
        }
        //Reset FallScript static
        FallScript.IsFalling = false;

        if (Storage.Tutorial)
        {
            Instantiate(TutorialGameObject);
        }
        
        PlayerCameraTracker.Enabled = true;
        // Stops GameOver and resurrection coroutines that are still running from the previous run,
        // so they cannot act on the new road.
        StopAllCoroutines();
        _lastGoldSequenceId = -1;
        _checkPoint = 250;
        // The run starts in first person. The one-shot CameraViewChanged handler subscribed below
        // reacts when the view leaves this mode.
        PlayerCameraTracker.Instance.CurrentCameraViewType = PlayerCameraTracker.CameraViewType.FirstPerson;
        HUD.Enabled = false;
        CameraEffects.StartFilmEffect(null, false);
        
        // The cave and the opening blocks are built as StoneFire, and the lava is set to match at
        // once.
        RoadBuilder.CurrentWorld = RoadBuilder.WorldTypes.StoneFire;
        //Init lava
        _lava.SetLava(RoadBuilder.WorldTypes.StoneFire, true);

        RoadBuilder.BuildCave();

        _player.PowerUpOff(true);
        // Places the player on the first block with a 15-unit forward offset, so BuildCave must
        // have added at least one block.
        _player.Init(RoadBuilder.Blocks.First.Value, new Vector3(0.0f, 0.0f, 15));
        Complicater.Reset();
        
        if (Storage.Tutorial)
        {
            RoadBuilder.BuildTutorial();
        }
        else
        {    
            // 25 blocks are built ahead of the player. The tutorial path builds its own fixed road
            // instead.
            for (var i = 0; i < 25; i++)
                RoadBuilder.Build();            
        }

        // Blocks built from here on belong to IronIce.
        RoadBuilder.CurrentWorld = RoadBuilder.WorldTypes.IronIce;
        
        // The world is copied into a local so the queued lambda keeps IronIce even if CurrentWorld
        // changes before the block is entered.
        var lastLavaWorld = RoadBuilder.CurrentWorld;
        // When the player enters the block PrevSkip(1) returns from the last built block, the lava
        // switches to the new world.
        RoadBuilder.Blocks.Last.Value.PrevSkip(1).EnterBlockActions.Add(() => _lava.SetLava(lastLavaWorld, false));

        HoundSpawner.Instance.SpawnHounds(50f / 100.0f);

        // Subscribed on every Init; the handler removes itself after its first call, so it fires
        // once per run.
        PlayerCameraTracker.Instance.CameraViewChanged += OnPlayerCameraViewChanged;
        
        //Update GUI
        LevelUI.Instance.ChangeGoldCount(_player.Gold);
        LevelUI.Instance.ChangeResurrectionButtonImage();
   }

    /// <summary>
    /// Restores music and sounds from the stored settings and gives control back. Time runs at
    /// 0.001 for 0.5 s while the fade and UI animations play, and only then returns to full speed.
    /// During that window Update still treats the game as paused.
    /// </summary>
    private void PauseOff()
    {
        //Action to continue music and sounds playing
        if(Storage.Music)
            Audio.Instance.PlayMusic();
        else
            Audio.Instance.StopMusic();
        if (Storage.Sound)
            Audio.Instance.PlaySounds();
        else
            Audio.Instance.StopSounds();

        Audio.Instance.IsPaused = false;
        _player.ControllerEnabled = true;
        // 0.001 rather than 0, so the delayed resume that follows can still complete.
        Time.timeScale = 0.001f;

        CameraEffects.FadeOut(0.5f);
        PauseUI.Hide(true, 0.2f);
        LevelUI.Instance.Show(true, 0.5f);

        // fixedDeltaTime is reset here because PauseOn and LowRAMDeviceSceneChanged leave it tied
        // to a frozen or tiny timeScale.
        this.DelayedStart(() =>
        {
            Time.timeScale = 1.0f;
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
            _player.SliceCursorToggle(true);
        }, 0.5f);

    }

    /// <summary>
    /// Pausing happens in two stages. First time drops to 0.001, so the fades and PauseUI's 0.4 s
    /// show can still finish. Then the callback stops time completely, pauses sounds and saves
    /// gold. A fullscreen ad is requested for the Pause location.
    /// </summary>
    private void PauseOn()
    {
        Debug.Log("Pause!!!");
        
        //Stopping all sounds
        Audio.Instance.IsPaused = true;

        HUD.Instance.HideResurrection();

        _player.ControllerEnabled = false;
        _player.SliceCursorToggle(false);
        Time.timeScale = 0.001f;

        CameraEffects.FadeIn(0.5f);
        LevelUI.Hide(true, 0.5f);
        // A running camera shake tween is stopped so it does not resume later at an odd point.
        iTween.Stop(Camera.mainCamera.gameObject, "ShakePosition");

        PauseUI.Show(() =>
        {
            Audio.Instance.PauseSounds();
            Time.timeScale = 0.0f;
            SavePrefs();
        }, 0.4f);
        
        //Showing ad
        AdsManager.ShowFullscreenAd(LocationType.Pause);
    }

    private void ResurrectionOn()
    {
        // Resurrection is armed at most once at a time, and only while the player is alive and at
        // least one charge remains.
        if (_player.IsRessurectionOn || BonusInfo.Resurrection.Count == 0 || _player.IsDied) return;

        _player.IsRessurectionOn = true;
        // Uses up one charge; GameOver later checks IsRessurectionOn to decide whether the player
        // comes back.
        BonusInfo.Resurrection.Count--;

        LevelUI.Instance.ChangeResurrectionButtonImage();
        _player.Wings.SetActiveRecursively(true);
    }

    private void SavePrefs()
    {
        //Saving gold
        Storage.SaveGold(_gold);
    }
    
    private void PlayerCatched()
    {
        // Repeat catches after death are ignored, so GameOver cannot start twice.
        if (_player.IsDied) return;
        CatchedGameOverCoroutine();
    }

    /// <summary>
    /// Runs once per death. With resurrection armed it sets a 3-tick countdown, disables the hounds
    /// and starts one of the two resurrection coroutines without waiting for it. Otherwise it waits
    /// 1 s and shows the game-over dialog. Both paths then save gold and send flying gargoyles to a
    /// point 1 unit up and 10 units behind the player.
    /// </summary>
    private IEnumerator GameOver()
    {
        Storage.SaveMaxDistance();
        
        _player.StopAllActions();
       
        //Checking if Resurrection Power's On (boost)
        if (_player.IsRessurectionOn)
        {
            Flurry.LogEvent("Ressurection");
            Audio.Instance.StopAudioClip(AudioContainer.Instance.Steps);
            Audio.Instance.StopAudioClip(AudioContainer.Instance.QuickRun);
            Audio.Instance.StopAudioClip(AudioContainer.Instance.Swish);
            // The countdown has 3 ticks plus a final 0, so it lasts four seconds.
            _player.ResurrectionEstimate = 3;
            
            HoundController.Instance.Manage(HoundState.Disabled);
            HoundController.Instance.PreInit();

            //Flying is needs if player fell to the pit;
            if (_player.CurrentBlock is Pit || (_player.CurrentBlock is BridgeMiddle && (((BridgeMiddle)_player.CurrentBlock).Side == Bridge.BridgeSide.Left || ((BridgeMiddle)_player.CurrentBlock).Side == Bridge.BridgeSide.Right)))
            {
                // The flight path has three points: 5 units below the player, then above the
                // middle of the current block at the player's height, then the landing block's
                // position.
                var path = new Vector3[3];
                path[0] = new Vector3(_player.transform.position.x, _player.transform.position.y - 5, _player.transform.position.z);
                path[1] = new Vector3(_player.CurrentBlock.Position.x, _player.transform.position.y, _player.CurrentBlock.Position.z + _player.CurrentBlock.Size.z / 2);

                // Walks forward from the current block and runs each passed block's enter actions,
                // so queued lava and mode changes still fire while the player flies over. It stops
                // at the first block that is neither a Pit nor a left or right BridgeMiddle.
                var resBlock = _player.CurrentBlock.Next;
                OnPlayerEnterBlock(resBlock);
                while (resBlock is Pit || (resBlock is BridgeMiddle && (((BridgeMiddle)resBlock).Side == Bridge.BridgeSide.Left || ((BridgeMiddle)resBlock).Side == Bridge.BridgeSide.Right)))
                {
                    resBlock = resBlock.Next;
                    OnPlayerEnterBlock(resBlock);    
                }
                
                path[2] = resBlock.Position;
                _player.transform.parent = resBlock.transform;
                
                // At a linear speed of 20, the flight time depends on how far away the landing
                // block is.
                iTween.MoveTo(_player.gameObject, iTween.Hash("path", path, "speed", 20, "easetype", iTween.EaseType.linear));

                // Started without being awaited, so GameOver continues at once and saves gold
                // while the flight runs.
                StartCoroutine(WaitToResurrectionPit());
            }
            else
                StartCoroutine(WaitToResurrection());
        }
        //Game Over
        else
        {
            yield return new WaitForSeconds(1.0f);
            LevelUI.Hide(true, 0.5f);
            GameOverUI.Instance.Show();
        }

        //In both cases of game over mandatory going to save
        SavePrefs();

        // Only gargoyles that are flying now are redirected; grounded ones keep their current
        // state.
        var flyingGargoyles = GameObject.FindGameObjectsWithTag(Gargoyle.Tag)
            .Select(o => o.GetComponent<Gargoyle>())
            .Where(g => g.IsFlyingNow);

        foreach (var g in flyingGargoyles)
            g.FlyTo(_player.transform.TransformPoint(new Vector3(0.0f, 1.0f, -10.0f)));
    }

    /// <summary>
    /// Counts down after a flight over a pit. Each tick lasts 1 s and shows ResurrectionEstimate
    /// minus i; with 3 it shows 3, 2, 1, 0. At tick 1 camera tracking returns and the player idles,
    /// and at tick 2 the wings are hidden. Then the player is resurrected and set running, and the
    /// hounds respawn 0.5 s later.
    /// </summary>
    private IEnumerator WaitToResurrectionPit()
    {
        //Setting camera constrains
        PlayerCameraTracker.Instance.CurrentCameraViewType = PlayerCameraTracker.CameraViewType.ThirdPersonStaticAfterPit;
        
        _player.PowerUpOff(false);
        _player.StopFall();

        // Kinematic with gravity off, so physics does not pull the player while iTween moves them
        // along the path.
        _player.transform.localRotation = Quaternion.Euler(Vector3.zero);
        _player.transform.rigidbody.isKinematic = true;
        _player.transform.rigidbody.useGravity = false;

        //Wait while flying is endless
        for (var i = 0; i <= _player.ResurrectionEstimate; i++)
        {
            HUD.Instance.ShowResurrection(_player.ResurrectionEstimate - i);

            if (i == 1)
            {
                PlayerCameraTracker.Enabled = true;
                _player.Idle();
            }
            else if (i == 2)
                _player.Wings.SetActiveRecursively(false);

            yield return new WaitForSeconds(1.0f);
        }

        HUD.Instance.HideResurrection();

        _player.Resurrect();
        _player.Shift(0.0f);
        _player.Run();
        PlayerCameraTracker.Instance.CurrentCameraViewType = PlayerCameraTracker.CameraViewType.ThirdPerson;
        // Cleared so a later death ends the run unless ResurrectionOn arms resurrection again.
        _player.IsRessurectionOn = false;
        _player.Reset();
        this.DelayedStart(HoundSpawner.Instance.Init, 0.5f);
        CameraEffects.FadeOut(0.5f);
    }

    /// <summary>
    /// Resurrection on solid ground. Death on a Barrier waits an extra 1.2 s and also skips the
    /// block after the next one. The player is then snapped to the origin of the first block ahead
    /// that is neither a Pit nor a left or right Bridge, and the same countdown runs, without the
    /// tick-specific steps.
    /// </summary>
    private IEnumerator WaitToResurrection()
    {
        if (_player.CurrentBlock is Barrier) yield return new WaitForSeconds(1.2f);

        // Pit deaths keep the static view after a pit; any other death uses the plain static view.
        PlayerCameraTracker.Instance.CurrentCameraViewType = _player.CurrentBlock is Pit ? PlayerCameraTracker.CameraViewType.ThirdPersonStaticAfterPit : PlayerCameraTracker.CameraViewType.ThirdPersonStatic;
        _player.PowerUpOff(false);
        _player.Wings.SetActiveRecursively(false);
        PlayerCameraTracker.Enabled = true;

        // The next block's enter actions run even though the player is placed and never walks onto
        // it.
        var resBlock = _player.CurrentBlock.Next;
        OnPlayerEnterBlock(resBlock);
        if (_player.CurrentBlock is Barrier)
        {
            resBlock = resBlock.Next;
            OnPlayerEnterBlock(resBlock);
        }

        while (resBlock is Pit || (resBlock is Bridge && (((Bridge)resBlock).Side == Bridge.BridgeSide.Left || ((Bridge)resBlock).Side == Bridge.BridgeSide.Right)))
        {
            resBlock = resBlock.Next;
            OnPlayerEnterBlock(resBlock);
        }
        _player.transform.parent = resBlock.transform;
        // Parenting first means the zero local position and rotation put the player exactly on the
        // block's origin.
        _player.transform.localPosition = Vector3.zero;
        _player.transform.localRotation = Quaternion.Euler(Vector3.zero);
        _player.transform.rigidbody.isKinematic = true;
        _player.transform.rigidbody.useGravity = false;
        _player.Idle();

        //Wait while flying is endless
        for (var i = 0; i <= _player.ResurrectionEstimate; i++)
        {
            HUD.Instance.ShowResurrection(_player.ResurrectionEstimate - i);
            yield return new WaitForSeconds(1.0f);
        }
        HUD.Instance.HideResurrection();

        _player.Resurrect();
        _player.Shift(0.0f);
        _player.Run();
        PlayerCameraTracker.Instance.CurrentCameraViewType = PlayerCameraTracker.CameraViewType.ThirdPerson;
        _player.IsRessurectionOn = false;
        _player.Reset();
        this.DelayedStart(HoundSpawner.Instance.Init, 0.5f);
        CameraEffects.FadeOut(0.5f);
    }

    /// <summary>
    /// Runs when the hounds catch the player: it vibrates if enabled, shows the blood fade and the
    /// catch animation, makes the hounds attack, logs the death and starts GameOver.
    /// </summary>
    private void CatchedGameOverCoroutine()
    {
        if (Storage.Vibrate)
            Handheld.Vibrate();

        // The blood fade replaces the usual FadeIn used by the other two death paths.
        CameraEffects.FadeInBlood(0.5f);
        _player.Catched();
        HoundController.Instance.DoAttack();

        Flurry.LogEventWithParameters("Death", new System.Collections.Generic.Dictionary<string, string>() { { "Reason", "Catched" } });

        StartCoroutine(GameOver());
    }

    /// <summary>
    /// Runs when the player falls. The hounds stop and attack, camera tracking turns off so the
    /// camera does not follow the fall, and the reason is logged before GameOver.
    /// </summary>
    private void FallGameOverCoroutine()
    {
        HoundController.Instance.Manage(HoundState.Stop);
        HoundController.Instance.DoAttack();
        
        PlayerCameraTracker.Enabled = false;
        CameraEffects.FadeIn(0.5f);
        _player.FallDown();

        Flurry.LogEventWithParameters("Death", new System.Collections.Generic.Dictionary<string, string>() { { "Reason", "FellDown" } });

        StartCoroutine(GameOver());
    }

    /// <summary>
    /// Runs on a barrier hit. It vibrates if enabled, shakes and fades the camera, moves the hounds
    /// to Near and makes them attack, then logs the death and starts GameOver.
    /// </summary>
    private void HitGameOverCoroutine()
    {
        if (Storage.Vibrate)
            Handheld.Vibrate();

        PlayerCameraTracker.Enabled = false;
        CameraEffects.Shake();
        CameraEffects.FadeIn(0.5f);
        _player.HitBarrier();
        HoundController.Instance.Manage(HoundState.Near);
        HoundController.Instance.DoAttack();

        Flurry.LogEventWithParameters("Death", new System.Collections.Generic.Dictionary<string, string>() { { "Reason", "Hit" } });

        StartCoroutine(GameOver());
    }

    #endregion

    #region EventHandlers

    private void OnAffectedBonus(Bonus bonus)
    {
        // Only gold bonuses react by flying to the player; other bonus types are ignored here.
        if (bonus is Gold)
            bonus.Fly(_player.transform);
    }

    //With this event are also checking point and GameMode switching
    private void OnEach50MPlayerRun(int distance)
    {
        // Called at each 50 m step. Both the checkpoint test and the mode-marker test use exact
        // equality with the reported distance.
        Complicater.Complicate(distance);

        if (distance == _checkPoint)
        {
            StoneTable.Instance.Show(distance);
            if (_checkPoint < 1000)
                _checkPoint += 250;
            else
                _checkPoint += 500;
        }

        // Alternates the modes. When GameModeSwitcher is true the next mode is Barriers and the
        // marker moves on by BarrierModeLength; when false the next mode is Slice and the marker
        // moves on by SliceModeLength. The flag flips after each switch.
        if (distance == Complicater.GameModeMarker)
        {
            //Updating GameMode marker movement
            if (Complicater.GameModeSwitcher)
            {
                RoadBuilder.ChangeGameMode(GameMode.Barriers);
                Complicater.GameModeMarker += Complicater.BarrierModeLength;
            }
            else
            {
                RoadBuilder.ChangeGameMode(GameMode.Slice);
                Complicater.GameModeMarker += Complicater.SliceModeLength;
            }
            Complicater.GameModeSwitcher = !Complicater.GameModeSwitcher;
        }
    }

    //Gargoyle
    private void OnFlyingEnemyDestroyed(Gargoyle enemy)
    {
        // Destroyed gargoyles are handed back to the RoadBuilder for disposal.
        RoadBuilder.DisposeGargoyle(enemy);
    }

    private void OnFlyingEnemyHit(Gargoyle o)
    {
        // Boost and Invisibility make the player immune to gargoyle hits. Otherwise a living
        // player stumbles with the gargoyle flag set.
        if (_player.PowerUpType == PowerUpType.Boost) return;
        if (_player.PowerUpType == PowerUpType.Invisibility) return;
        
        if (!_player.IsDied)
            _player.Stumble(true);
    }

    private void OnFlyingEnemyRan()
    {
        // Slice mode is entered only if the sword is not already drawn, so the draw is not
        // repeated.
        if (_player.SwordInArm) return;
            
        ChangePlayerControllerGameMode(GameMode.Slice);
    }

    private void OnGameOverDialogClosed(GameOverUI.GameOverDialogResult gameOverDialogResult)
    {
        switch (gameOverDialogResult)
        {
            // Init(false) waits 0.3 s, the same time the dialog takes to hide.
            case GameOverUI.GameOverDialogResult.Replay:
                //Showing fullscreen ad
                AdsManager.ShowFullscreenAd(LocationType.Replay);
                GameOverUI.Instance.Hide(true, 0.3f);
                this.DelayedStart(() => Init(false), 0.3f);
                break;
            case GameOverUI.GameOverDialogResult.Menu:
                //Showing fullscreen ad
                AdsManager.ShowFullscreenAd(LocationType.MainMenu);
                LoadMainMenu();
                break;
        }
    }

    //OnMainMenu
    private static void LoadMainMenu()
    {
        // Static because it uses no state of this component. It unpauses audio and stops sounds,
        // saves the max distance and loads the Menu scene.
        Audio.Instance.IsPaused = false;
        Audio.Instance.StopSounds();
        Storage.SaveMaxDistance();
        LoadingScene.Load(Director.Scene.Menu);
    }
    
    //HoundController
    private void OnHoundControllerPursueTimeElapsed()
    {
        // The hounds return to QuickNormal after a pursue period ends, unless the player is dead,
        // in which case they are disabled.
        HoundController.Instance.Manage(_player.IsDied ? HoundState.Disabled : HoundState.QuickNormal);
    }

    private void OnLastGargoyleBuilt(BlockBase block)
    {
        // Queues the switch back to Barriers on a block before the last gargoyle's block, so the
        // sword is put away once the gargoyle stretch ends.
        block.PrevSkip(2).EnterBlockActions.Add(() => ChangePlayerControllerGameMode(GameMode.Barriers));
    }
    //Obstacle
    private void OnObstacleHit()
    {
        //Check for Boost or Invisibility Power
        if (_player.PowerUpType == PowerUpType.Boost) return;
        // The same power-up immunity as for gargoyles. Obstacles stumble the player with the
        // gargoyle flag false.
        if (_player.PowerUpType == PowerUpType.Invisibility) return;

        _player.Stumble(false);
    }

    //Bonus pickup event
    private void OnPickedBonus(Bonus bonus)
    {
        // The bonus is picked and disposed before its type is checked, so a bonus that Boost
        // ignores is still used up.
        bonus.Pick();

        RoadBuilder.DisposeBonus(bonus);

        //Increase gold counter
        if (bonus is Gold)
        {
            var seqId = (bonus as Gold).SequenceId;
            // _gold gets the amount AddGold returns, while the label shows the player's own Gold
            // total.
            _gold += _player.AddGold(bonus.Level);

            //Updating HUD gold counter
            LevelUI.Instance.ChangeGoldCount(_player.Gold);

            if (seqId == _lastGoldSequenceId)
                _sequenceLength++;
            else
            {
                _lastGoldSequenceId = seqId;
                _sequenceLength = 0;
            }

            // The pitch is 1 + 0.005 × min(_sequenceLength, 12). The first coin of a sequence
            // plays at 1.0, the fifth at 1.02, and from the 13th on it stays at 1.06.
            Audio.Instance.PlaySoundAudioClip(AudioContainer.Instance.Gold, false, 1.0f, 1.0f + 0.005f * (_sequenceLength > 12 ? 12 : _sequenceLength));
        }
        else
        {
            // Picking the power that is already active sets PowerUpEstimate to the bonus's Length.
            // While Boost is active, other powers are dropped. Any other active power is turned
            // off before the new one starts.
            Flurry.LogEventWithParameters("Bonus", new System.Collections.Generic.Dictionary<string, string>() { { "Picked", bonus.Type.ToString() } });

            // Check for dubbing (if it's a dubbing bonus set it's periment to zero.
            // In the another case deactivate current bonus and activate new
            if (_player.PowerUpType == bonus.Type)
                _player.PowerUpEstimate = bonus.Length;
            else
            {
                // If Boost power is ON ignore other powers
                if (_player.PowerUpType == PowerUpType.Boost) return;

                // If enabled one of powers deactivate it
                if (_player.PowerUpType != PowerUpType.None)
                    _player.PowerUpOff(true);

                // If it is a boost power, reset HoundsThread async method
                if (bonus.Type == PowerUpType.Boost)
                {
                    // Picking up Boost also disposes every bonus listed by Bonus.GetAll.
                    HoundController.Instance.Manage(HoundState.QuickNormal);
                    //Removing all bonuses from collider list;
                    foreach (var b in Bonus.GetAll)
                        RoadBuilder.DisposeBonus(b);
                }

                _player.PowerUpOn(bonus);
            }
        }
    }

    /// <summary>
    /// Fires once, when the camera first leaves the first-person intro. It ends the film effect and
    /// then shows the HUD and LevelUI, and gives control only if the new view is ThirdPerson.
    /// </summary>
    private void OnPlayerCameraViewChanged(PlayerCameraTracker.CameraViewType obj)
    {
        CameraEffects.StopFilmEffect(() =>
        {
            HUD.Enabled = true;
            LevelUI.Instance.Show(true, 0.5f);
        });
        _player.ControllerEnabled = obj == PlayerCameraTracker.CameraViewType.ThirdPerson;
        PlayerCameraTracker.Instance.CameraViewChanged -= OnPlayerCameraViewChanged;
    }

    private void OnPlayerEnterBlock(BlockBase b)
    {
        // Runs every action queued on the block, such as lava switches and game-mode changes. It
        // is also called for blocks the player skips during resurrection.
        foreach (var a in b.EnterBlockActions)
            a.Invoke();
    }

    //RoadBuilder events
    //Player event handlers
    private void OnPlayerExitBlock(Player playerController, BlockBase block)
    {
        // Each passed block is disposed and one new block is built, so the road ahead keeps the
        // same number of blocks.
        RoadBuilder.DisposeBlock(block, 4);
        RoadBuilder.Build();

        // Leaving the starting cave moves to third person and brings the hounds in at Close.
        if (block is Cave)
        {
            PlayerCameraTracker.Instance.CurrentCameraViewType = PlayerCameraTracker.CameraViewType.ThirdPerson;
            HoundController.Instance.Manage(HoundState.Close);
        }
        
        ++_worldBlocksCounter;

        // After at least 20 blocks, each exit has a 30% chance to switch worlds; for example, on
        // average a switch comes about 3 to 4 blocks after the 20th.
        if (_worldBlocksCounter >= 20 && UnityEngine.Random.value < 0.3f)
        {
            RoadBuilder.CurrentWorld = RoadBuilder.CurrentWorld == RoadBuilder.WorldTypes.StoneFire
                                           ? RoadBuilder.WorldTypes.IronIce
                                           : RoadBuilder.WorldTypes.StoneFire;
            _worldBlocksCounter = 0;

            // Captured in a local for the same reason as in Init: the lambda must keep the world
            // chosen now.
            var lastLavaWorld = RoadBuilder.CurrentWorld;
            RoadBuilder.Blocks.Last.Value.PrevSkip(1).EnterBlockActions.Add(() => _lava.SetLava(lastLavaWorld, false));
        }
    }

    private void OnPlayerFall(Player player, BlockBase blockBase)
    {
        FallGameOverCoroutine();
    }

    private void OnPlayerHit(Player player, BlockBase blockBase)
    {
        HitGameOverCoroutine();
    }

    private void OnPlayerSliced(UnityEngine.GameObject obj)
    {
        var g = obj.GetComponent<Gargoyle>();
        // Only visible gargoyles can be sliced; other sliced objects are ignored.
        if (g != null && g.Visible)
            g.Sliced();
    }

    private void OnPlayerStumbled(bool isGargoyleHit)
    {
        Flurry.LogEventWithParameters("Stumble", new Dictionary<string, string>() { { "Barrier", isGargoyleHit ? "Gargoyle" : "Obstacle" } });

        if (Storage.Vibrate)
            Handheld.Vibrate();

        // A stumble while the hounds are Near or Close is the second one and ends in a catch.
        // Otherwise the hounds move to Near, so the next stumble counts as the second.
        if (HoundController.Instance.HoundState == HoundState.Near || HoundController.Instance.HoundState == HoundState.Close)
        {
            //Second stumble
            _player.SecondStumble(isGargoyleHit);
            // A gargoyle stumble has the hounds catch the player; an obstacle stumble only stops
            // them.
            HoundController.Instance.Manage(isGargoyleHit ? HoundState.Catch : HoundState.Stop);
            PlayerCameraTracker.Instance.CurrentCameraViewType = PlayerCameraTracker.CameraViewType.ThirdPersonUp;
            PlayerCatched();
        }
        else
        {
            HoundController.Instance.Manage(HoundState.Near);
        }
    }

    private void OnPowerUpEnded(PowerUpType powerUpType)
    {
        // Turns off the power that ended through the same PowerUpOff(false) call the resurrection
        // paths use.
        _player.PowerUpOff(false);
    }

    private void TakeSwordOnFintFinished()
    {
        // Unsubscribes first so the handler runs once per Slice request that was deferred.
        _player.FintFinished -= TakeSwordOnFintFinished;
        _player.TakeSword();
        PlayerCameraTracker.Instance.CurrentCameraViewType = PlayerCameraTracker.CameraViewType.Attack;
    }
    
    #endregion

    private void Update()
    {
        // Escape is polled with GetKey, so holding the key repeats; the one-second gate below
        // limits how often it acts.
        if (!Input.GetKey(KeyCode.Escape)) return;
        // Escape is acted on at most once per second of real time.
        if (Time.realtimeSinceStartup - _lastTimeEscapePressed < 1) return;
        _lastTimeEscapePressed = Time.realtimeSinceStartup;
        // The time is recorded before the scene check, so an Escape pressed outside the level also
        // starts the one-second lockout.
        if(Director.CurrentScene != Director.Scene.Level) return;
        
        Debug.Log("Time.timeScale: " + Time.timeScale + " Is Pause On: " + (Math.Abs(Time.timeScale - 1.0f) < 0.001f));
        // Time running at 1.0 (within 0.001) means the game is in play and should pause. Any other
        // scale, such as 0 while paused or 0.001 during a transition, resumes instead.
        if (Math.Abs(Time.timeScale - 1.0f) < 0.001f)
            PauseOn();
        else
            PauseOff();
    }

    /// <summary>
    /// Used only on low-RAM devices, where the scenes share this Level scene. It first hides the UI
    /// of the scene being left, then shows the new one. Entering Level runs Init, with fromStart
    /// true only the first time.
    /// </summary>
    private void LowRAMDeviceSceneChanged(Director.Scene currScene, Director.Scene prevScene)
    {
        switch (prevScene)
        {
            case Director.Scene.Menu:
                MenuUI.Visible(false);
                break;
            case Director.Scene.Level:
                PauseUI.Hide(false, 0.2f);
                StoneTable.Instance.Hide(true);

                // Leaving the level nearly freezes time, and the fixed step is set to 0.0001 to
                // match.
                Time.timeScale = 0.0002f;
                Time.fixedDeltaTime = 0.0001f;
                GameOverUI.Instance.Hide(false, 0.3f);
                
                //Destroying Tutorial
                if (Tutorial.Instance != null)
                    Destroy(Tutorial.Instance.gameObject);
                
                break;
            case Director.Scene.Options:
                OptionsEnabler.Visible(false);
                break;
            case Director.Scene.Store:
                StoreEnabler.Visible(false);
                break;
        }

        switch (currScene)
        {
            case Director.Scene.Level:
                Init(_firstRun);
                _firstRun = false;
                break;
            case Director.Scene.Menu:
                MenuUI.Visible(true);
                Audio.Instance.PlayMusicAudioClip(AudioContainer.Instance.Background, true, 1.0f, 1.0f);
                break;
            case Director.Scene.Options:
                OptionsEnabler.Visible(true);
                break;
            case Director.Scene.Store:
                StoreEnabler.Visible(true);
                break;
        }
    }
}
