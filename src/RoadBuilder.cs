/*
 * Builds the endless run track as a linked list of blocks (road, pit, barrier, bridge, cave) and
 * decorates them with obstacles, bonuses, gold bar sequences and gargoyles. A single instance set
 * in Awake backs the static API. Init resets the run state, and each Build call then appends one
 * block. BuildImpl chooses the block type, and Append chains it to the previous block's end and
 * rotation. The curl, plain-road and gold counters carry state from one block to the next.
 * DisposeBlock trims old blocks from the head and returns their obstacles and bonuses to shared
 * caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Object = UnityEngine.Object;


public class RoadBuilder : MonoBehaviour
{
    /// <summary>
    /// Plain-road blocks at the start of a run; the same count delays the first gold sequence and
    /// any bridge, obstacle or bonus.
    /// </summary>
    private const int StartRoadBlockCount = 9;
    /// <summary>
    /// Plain-road blocks forced after a pit, barrier or obstacle.
    /// </summary>
    private const int AfterObstacleRoadBlockCount = 4;

    private const float BonusProbability = 0.02f;
    private const float ObstacleProbability = 0.2f;
    private const float CurledSegmentProbability = 0.1f;
    private const float MaxVAngle = 40;
    private const float GoldSequenceProbability = 0.2f;

    private const int GoldMinPackCount = 2;
    private const int GoldMaxPackCount = 5;
    private const int GoldBarsInPackCount = 5;
    private const float GoldSequenceDistance = 1.5f;
    private const float GoldSequenceArcLength = 9.0f;
    private const int GoldSeqFreeBlocksCount = 4;

    private static readonly Vector3 StartPosition = Vector3.zero;
    private static readonly Quaternion StartRotation = Quaternion.LookRotation(Vector3.forward);
    /// <summary>
    /// Rows in descending Marker order, each holding cumulative thresholds for bar values 1, 2 and
    /// 3; the last row is the fallback.
    /// </summary>
    private static List<GoldLevelProbability> _goldLevelsTable; 
 
    public class GoldLevelProbability
    {
        public GoldLevelProbability(int marker, float gold1Prob, float gold2Prob, float gold3Prob)
        {
            Marker = marker;
            Gold1Prob = gold1Prob;
            Gold2Prob = gold2Prob;
            Gold3Prob = gold3Prob;
        }

        public int Marker { get; private set; }
        public float Gold1Prob { get; private set; }
        public float Gold2Prob { get; private set; }
        public float Gold3Prob { get; private set; }
    }

    public enum WorldTypes
    {
        StoneFire = 0,
        IronIce = 1
    }

    /// <summary>
    /// Raised from ChangeGameMode when Barriers mode begins, with the block that got the last
    /// gargoyle of the Slice phase.
    /// </summary>
    public static event Action<BlockBase> LastGargoyleBuilt;

    private static void OnLastGargoyleBuilt(BlockBase block)
    {
        // Copying the delegate first means a handler removed between the check and the call cannot
        // cause a null invocation.
        var handler = LastGargoyleBuilt;
        if (handler != null)
            handler(block);
    }

    private static RoadBuilder _instance;
    public CommonResources Common;

    private float _angle;

    private GameObject _backgroundPlane;
    private float _curledRoadHAngle;
    private float _curledRoadVAngle;
    /// <summary>
    /// Blocks left in the current curl. Append decrements it on every block, so it goes negative
    /// after a curl, and SetupCurledTurn only starts a new curl then.
    /// </summary>
    private int _curledBlocksCount;

    /// <summary>
    /// Bars still to place in the current gold sequence; zero or less means no sequence is active.
    /// </summary>
    private int _goldSequenceCounter;
    private int _goldCurrentSequenceId;
    private int _goldSequenceBand;
    /// <summary>
    /// World position for the next bar, kept in world space so a sequence continues across block
    /// boundaries.
    /// </summary>
    private Vector3 _goldSequenceLastPosition;
    /// <summary>
    /// World point where the latest arc over a pit or obstacle began; bars within
    /// GoldSequenceArcLength of it are raised.
    /// </summary>
    private Vector3 _goldSeqArcStart;

    private GameMode _gameMode;
    /// <summary>
    /// Upcoming blocks forced to plain road. It also drops below zero and gates gargoyles in Slice
    /// mode.
    /// </summary>
    private int _simpleRoadBlocksCount;

    private static int _totalCount;
    public static bool AllowSlim;

    private static BlockBase _lastBlockWithGargoyle;

    private Bridge.BridgeBuilder _bridgeBuilder;

    private readonly LinkedList<BlockBase> _blocks = new LinkedList<BlockBase>();

    private readonly InstancesCache _flyingEnemiesCache = new InstancesCache();
    private readonly InstancesCache _obstacleCache = new InstancesCache();
    private readonly InstancesCache _bonusCache = new InstancesCache();
    private readonly BetterList<GameObject> _activatedBonuses = new BetterList<GameObject>();

    public WorldResources[] Worlds = new WorldResources[2];

    /// <summary>
    /// Indexes Worlds by the enum value, so Worlds needs an entry for each WorldTypes value.
    /// </summary>
    public static WorldResources Resources { get { return _instance.Worlds[(int) CurrentWorld]; } }
    public static WorldTypes CurrentWorld { get; set; }
    public static LinkedList<BlockBase> Blocks { get { return _instance._blocks; } }


    private readonly List<Gold> _goldSeq = new List<Gold>();
    /// <summary>
    /// Blocks that must pass before a new gold sequence may start.
    /// </summary>
    private int _goldFreeBlocksCount = StartRoadBlockCount;

    public int BridgeLength = 4;

    private void Awake()
    {
        // The first instance becomes the singleton behind the static API.
        if(_instance == null)
        {
            _instance = this;
        } else
        {
            Destroy(this);
        }

        // The background plane stays hidden until BuildCave, and Append keeps moving it to the far
        // end of the newest block.
        _backgroundPlane = (GameObject) Instantiate(Common.BackgroundPlane);
        _backgroundPlane.SetActiveRecursively(false);

        Init();

        // From distance 3000, bars split evenly across the three values. From 2000, half are value
        // 1 and half value 2. Below that, all are value 1.
        var goldLevelsTable = new List<GoldLevelProbability>();
        goldLevelsTable.Add(new GoldLevelProbability(3000, 0.33333f, 0.66666f, 1.0f));
        goldLevelsTable.Add(new GoldLevelProbability(2000, 0.5f, 1.0f, 1.0f));
        goldLevelsTable.Add(new GoldLevelProbability(0, 1.0f, 1.0f, 1.0f));

        _goldLevelsTable = goldLevelsTable;
    }

    /// <summary>
    /// Replaces the rows in place. The list must keep descending Markers with a catch-all last,
    /// because BuildGoldSequence takes the first row whose Marker the running distance reaches.
    /// </summary>
    public static void InitGoldLevelsTable(List<GoldLevelProbability> list)
    {
        _goldLevelsTable.Clear();
        _goldLevelsTable.AddRange(list);
    }

    /// <summary>
    /// Resets per-run counters so a new run starts with nine plain blocks and no gold on them, and
    /// rebuilds the bonus pool from bonuses whose level is above zero.
    /// </summary>
    public static void Init()
    {
        _instance._goldFreeBlocksCount = StartRoadBlockCount;
        _instance._goldSequenceCounter = 0;
        _instance._simpleRoadBlocksCount = StartRoadBlockCount;
        _instance._gameMode = GameMode.Barriers;
        _totalCount = 0;
        _lastBlockWithGargoyle = null;

        _instance._activatedBonuses.Clear();
        if (BonusInfo.Invisibility.Level > 0)
        {
            _instance._activatedBonuses.Add(_instance.Common.Bonuses.InvisibilityPrefab);
        }

        if (BonusInfo.Magnet.Level > 0)
        {
            _instance._activatedBonuses.Add(_instance.Common.Bonuses.MagnetPrefab);
        }

        if (BonusInfo.Boost.Level > 0)
        {
            _instance._activatedBonuses.Add(_instance.Common.Bonuses.BoostPrefab);
        }
    }

    public static void Build()
    {
        _instance.BuildImpl();
    }

    /// <summary>
    /// Drops any bridge in progress so the next Build call starts fresh, and shows the background
    /// plane behind the cave.
    /// </summary>
    public static void BuildCave()
    {
        var cave = Cave.BuildCave(_instance.Common, Resources);
        _instance._bridgeBuilder = null;
        _instance.Append(cave);
        _instance._backgroundPlane.SetActiveRecursively(true);
    }

    /// <summary>
    /// Lays a fixed course: roads with tutorial prompts on entry, two pits, two barriers, gargoyle
    /// roads, then a gold run. Each prompt sits on a road a few blocks before the hazard it
    /// explains.
    /// </summary>
    public static void BuildTutorial()
    {
        // Road 1
        for (int i = 0; i < 13; i++)
        {
            var road1 = Road.BuildRoad(_instance.Common, Resources);
            _instance.Append(road1);

            if (i == 10)
            {
                road1.EnterBlockActions.Add(() =>
                                                {
                                                    Tutorial.Instance.Show(Tutorial.TutorialType.Jump);
                                                });
            }
        }

        var pit = Pit.BuildPit(_instance.Common, Resources);
        _instance.Append(pit);

        // Road 2
        for (int i = 0; i < 4; i++)
        {
            var road1 = Road.BuildRoad(_instance.Common, Resources);
            _instance.Append(road1);

            if (i == 1)
            {
                road1.EnterBlockActions.Add(() =>
                {
                    Tutorial.Instance.Show(Tutorial.TutorialType.Jump);
                });
            }
        }

        pit = Pit.BuildPit(_instance.Common, Resources);
        _instance.Append(pit);

        // Road 3
        for (int i = 0; i < 7; i++)
        {
            var road1 = Road.BuildRoad(_instance.Common, Resources);
            _instance.Append(road1);

            if (i == 4)
            {
                road1.EnterBlockActions.Add(() =>
                {
                    Tutorial.Instance.Show(Tutorial.TutorialType.Crouch);
                });
            }
        }

        var barrier = Barrier.BuildBarrier(_instance.Common, Resources);
        _instance.Append(barrier);

        // Road 4
        for (int i = 0; i < 4; i++)
        {
            var road1 = Road.BuildRoad(_instance.Common, Resources);
            _instance.Append(road1);

            if (i == 1)
            {
                road1.EnterBlockActions.Add(() =>
                {
                    Tutorial.Instance.Show(Tutorial.TutorialType.Crouch);
                });
            }
        }

        barrier = Barrier.BuildBarrier(_instance.Common, Resources);
        _instance.Append(barrier);

        // Road 5
        for (int i = 0; i < 20; i++)
        {
            var road = Road.BuildRoad(_instance.Common, Resources);
            _instance.Append(road);

            if (i == 6)
            {
                road.EnterBlockActions.Add(() =>
                {
                    Tutorial.Instance.Show(Tutorial.TutorialType.Slice);
                });
            }
        }

        // While the plain-road count is -1 or more, CreateGargoyle skips its random check, so each
        // of these roads gets a gargoyle.
        for (int i = 0; i < 3; i++)
        {
            var road = Road.BuildRoad(_instance.Common, Resources);
            _instance.Append(road);
            _instance.CreateGargoyle(road);

            if (i == 2)
            {
                road.EnterBlockActions.Add(() =>
                {
                    Tutorial.Instance.Show(Tutorial.TutorialType.Tilt);
                });
            }
        }

        for (int i = 0; i < 3; i++)
        {
            var road = Road.BuildRoad(_instance.Common, Resources);
            _instance.Append(road);
        }

        // Switching to Barriers reports the last of these gargoyle blocks through
        // LastGargoyleBuilt and leaves two plain blocks.
        ChangeGameMode(GameMode.Barriers);

        var gold1 = Road.BuildRoad(_instance.Common, Resources);
        // Init has cleared the counter, so this block gets no gold. The sequence state is then forced
        // to start at band -2 on that block.
        _instance.BuildGoldSequence(gold1);
        _instance.Append(gold1);

        _instance._goldSequenceCounter = GoldBarsInPackCount;
        _instance._goldSequenceBand = -2;
        _instance._goldSequenceLastPosition = gold1.transform.TransformPoint(gold1.BandPosition(_instance._goldSequenceBand), 0, 0);
        _instance._goldCurrentSequenceId = UnityEngine.Random.Range(0, int.MaxValue);
        _instance._goldSeq.Clear();

        // The five-bar pack spreads over the following roads at BuildGoldSequence's spacing. Once
        // it runs out, BuildGoldSequence returns at once for the remaining roads.
        for (int i = 0; i < 9; ++i)
        {
            var gold2 = Road.BuildRoad(_instance.Common, Resources);
            _instance.Append(gold2);
            _instance.BuildGoldSequence(gold2);

            if (i == 2)
            {
                gold2.EnterBlockActions.Add(() =>
                {
                    Tutorial.Instance.Show(Tutorial.TutorialType.GoodLuck);
                });
            }
        }

        UnityEngine.Resources.Load("UITutorialAtlasSheet");
    }

    private void BuildImpl()
    {
        // In Barriers mode, road probability ranges from 0.1 to 0.5. In other modes both bounds
        // are 1, so a road is chosen whenever r is below 1.
        var probability = _gameMode == GameMode.Barriers ? CurledSegmentProbability : 1.0f;
        var maxProbability = _gameMode == GameMode.Barriers ? 0.5f : 1.0f;

        // Road probability falls as blocks are built, clamped to the current mode's range
        var roadProb = Mathf.Clamp(0.5f - _totalCount / 50.0f, probability, maxProbability);
        // The rest is split evenly between pit and barrier. After 10 blocks in Barriers mode,
        // roadProb is 0.3 and pitProb is 0.65, so r below 0.3 gives a road, below 0.65 a pit, and
        // otherwise a barrier.
        var pitProb = (1 - roadProb) * 0.5f + roadProb;

        SetupCurledTurn();

        _totalCount++;

        BlockBase newBlock;

        var r = UnityEngine.Random.value;
        // A bridge reuses the same r and starts only when none is in progress and after the first
        // nine blocks. Since r below 0.1 is also below roadProb, bridges take the place of some
        // roads.
        if (_bridgeBuilder == null && r < CurledSegmentProbability && _totalCount > StartRoadBlockCount)
        {
            var sides = Enum.GetValues(typeof(Bridge.BridgeSide));
            // Without AllowSlim, the last two BridgeSide values are left out of the draw.
            var side = (Bridge.BridgeSide) sides.GetValue(UnityEngine.Random.Range(0, sides.Length - (AllowSlim ? 0 : 2)));
                
            // The length is 3 plus 0 to BridgeLength-1, so 3 to 6 blocks with the default of 4.
            _bridgeBuilder = new Bridge.BridgeBuilder(side, 3 + UnityEngine.Random.Range(0, BridgeLength));
            
        }

        if (_bridgeBuilder != null)
        {
            newBlock = _bridgeBuilder.Build(Common, Resources);

            Append(newBlock);

            // Bonuses go only on bridge sides other than Left and Right.
            if (_bridgeBuilder.Side != Bridge.BridgeSide.Left && _bridgeBuilder.Side != Bridge.BridgeSide.Right)
                if (UnityEngine.Random.value < BonusProbability)
                    BuildBonus(newBlock);

            if (_bridgeBuilder.IsBuildingEnded)
                _bridgeBuilder = null;
        }
        else if (r < roadProb || _simpleRoadBlocksCount -- > 0)
        {
            newBlock = Road.BuildRoad(Common, Resources);

            Append(newBlock);

            //If I can build obstacle/bonus
            if(_totalCount > StartRoadBlockCount && _gameMode == GameMode.Barriers)
            {
                if(UnityEngine.Random.value < ObstacleProbability &&
                    !(newBlock.Prev is Barrier) && _simpleRoadBlocksCount <= 0)
                {
                    BuildObstacle(newBlock);
                }

                if (UnityEngine.Random.value < BonusProbability &&
                    !(newBlock.Prev is Barrier))
                {
                    BuildBonus(newBlock);
                }
            }
        }else if (r < pitProb)
        {
            newBlock = Pit.BuildPit(Common, Resources);

            Append(newBlock);
            // Forces up to four following blocks to be road; bridges are not affected.
            _simpleRoadBlocksCount = AfterObstacleRoadBlockCount;

            if (UnityEngine.Random.value < BonusProbability)
            {
                BuildBonus(newBlock);
            }

        }else // This is barrier
        {
            newBlock = Barrier.BuildBarrier(Common, Resources);

            Append(newBlock);
            _simpleRoadBlocksCount = AfterObstacleRoadBlockCount;

        }

        if (_gameMode == GameMode.Slice)
        {
            // In Slice mode the count drops again on every block, and a gargoyle is tried once it
            // is below 1. The count set by ChangeGameMode therefore gives a gargoyle-free lead-in.
            if(_simpleRoadBlocksCount-- < 1)
                CreateGargoyle(newBlock);
        }

        // Setup runs first so a new sequence can start on this same block.
        SetupGoldSequence(newBlock);
        if (_goldSequenceCounter > 0)
            BuildGoldSequence(newBlock);
    }

    private void SetupCurledTurn()
    {
        // Picks a new curl only after the previous one is over. For example, a current pitch of
        // 38° with 5 blocks at +1° each would reach 43°, past MaxVAngle, so the vertical step is
        // negated. Euler angles wrap, so values above 180 stand for negative pitch.
        if(_curledBlocksCount < 0 && UnityEngine.Random.value < CurledSegmentProbability)
        {
            // 5 to 9 blocks, since the int overload excludes its upper bound. Per-block steps are
            // -3 to 3 degrees of yaw and -1 to 1 of pitch.
            _curledBlocksCount = UnityEngine.Random.Range(5, 10);
            _curledRoadHAngle = UnityEngine.Random.Range(-3f, 3f);
            _curledRoadVAngle = UnityEngine.Random.Range(-1f, 1f);

            var vAngle = Blocks.Last != null ? Blocks.Last.Value.transform.rotation.eulerAngles.x + _curledBlocksCount * _curledRoadVAngle : 0;
            if((vAngle < 180 && vAngle > MaxVAngle) || (vAngle > 180 && vAngle < 360 - MaxVAngle))
            {
                _curledRoadVAngle = -_curledRoadVAngle;
            }
            
        }
    }

    private void SetupGoldSequence(BlockBase newBlock)
    {
        // Ticks the gold cooldown on every block. Once it runs out and no sequence is active, a
        // sequence starts with 20% chance: 2 to 5 packs of five bars (10 to 25 bars) on a random
        // band within the block's range, with a fresh id.
        _goldFreeBlocksCount--;

        if (_goldSequenceCounter <= 0
            && UnityEngine.Random.value < GoldSequenceProbability
            && _goldFreeBlocksCount <= 0)
        {
            _goldSequenceCounter = UnityEngine.Random.Range(GoldMinPackCount, GoldMaxPackCount + 1) * GoldBarsInPackCount;
            _goldSequenceBand = UnityEngine.Random.Range(newBlock.BandRange.Min, newBlock.BandRange.Max+1);
            _goldSequenceLastPosition = newBlock.transform.TransformPoint(newBlock.BandPosition(_goldSequenceBand), 0, 0);
            _goldCurrentSequenceId = UnityEngine.Random.Range(0, int.MaxValue);
            _goldSeq.Clear();
        }
    }

    private void BuildGoldSequence(BlockBase parent)
    {
        if(_goldSequenceCounter <= 0) return;

        // Converts the carried world position into this block's space so the spacing continues,
        // then forces x onto the band and y to 0.25.
        var pos = parent.transform.InverseTransformPoint(_goldSequenceLastPosition);
        pos = new Vector3(parent.BandPosition(_goldSequenceBand), 0.25f, pos.z);

        // A pit, or an obstacle covering the band, marks the arc start at the current point so the
        // bars that follow rise over it.
        if (parent is Pit)
        {
            _goldSeqArcStart = parent.transform.TransformPoint(pos);
        }

        if(parent.Obstacle != null)
        {
            if (parent.Obstacle.Bands.Contains(_goldSequenceBand))
            {
                _goldSeqArcStart = parent.transform.TransformPoint(pos);
            }
        }


        var bridge = parent as Bridge;
        if (bridge != null)
        {
            // The sequence ends at once if its band is one the bridge shape rules out. For Left,
            // every band but Min ends it; for Right, every band but Max.
            if ((bridge.Side == Bridge.BridgeSide.CenterLeft && _goldSequenceBand == parent.BandRange.Max) ||
               (bridge.Side == Bridge.BridgeSide.CenterRight && _goldSequenceBand == parent.BandRange.Min) ||
               (bridge.Side == Bridge.BridgeSide.Center && (_goldSequenceBand == parent.BandRange.Max || _goldSequenceBand == parent.BandRange.Min)) ||
               (bridge.Side == Bridge.BridgeSide.Left && _goldSequenceBand != parent.BandRange.Min) ||
               (bridge.Side == Bridge.BridgeSide.Right && _goldSequenceBand != parent.BandRange.Max))
            {
                _goldSequenceCounter = 0;    
            }
        }


        while(pos.z < parent.Size.z && _goldSequenceCounter > 0)
        {
            var g = _bonusCache.Get(Common.Bonuses.GoldPrefab.GetComponent<Gold>());
            g.SequenceId = _goldCurrentSequenceId;

            var k = 0;
            // Picks the first row whose Marker the running distance reaches, else the last row. At
            // 2500 with the default table, that is the 2000 row.
            for (; k < _goldLevelsTable.Count - 1; ++k)
            {
                if (Player.Instance.RunningDistance >= _goldLevelsTable[k].Marker)
                    break;
            }

            var f = UnityEngine.Random.value;
            int spawnGold;
            // Thresholds are cumulative: on the 2000 row, f below 0.5 gives value 1 and the rest
            // give value 2.
            if (f < _goldLevelsTable[k].Gold1Prob)
            {
                spawnGold = 1;
            }
            else if (f < _goldLevelsTable[k].Gold2Prob)
            {
                spawnGold = 2;
            }
            else
            {
                spawnGold = 3;
            }

            g.Init(spawnGold);

            g.transform.parent = parent.transform;
            g.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
            _goldSeq.Add(g);

            var dist = Vector3.Distance(_goldSeqArcStart, parent.transform.TransformPoint(pos));

            float yOffset;
            // Bars within 9 units of the arc start follow a sine hump up to 2 units high; 4.5
            // units away gives sin(π/2)·2 = 2. Arc bars are 0.75 apart, others 1.5.
            if (dist < GoldSequenceArcLength)
                yOffset = Mathf.Sin(dist / GoldSequenceArcLength * Mathf.PI) * 2.0f;
            else
                yOffset = 0;

            g.transform.localPosition = new Vector3(pos.x, 0.25f + yOffset, pos.z);
            pos = pos + new Vector3(0, 0, yOffset > 0 ? 0.75f : GoldSequenceDistance);
            _goldSequenceCounter--;
        }

        // On the final bar, including a cut at a bridge, each bar's child is turned 30° further
        // back than the one before (0, -30, -60…), and a four-block cooldown starts.
        if(_goldSequenceCounter == 0)
        {
            var z = 0;
            foreach (var a in _goldSeq)
            {
                a.transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, z, 0);
                z -= 30;

                a.animation.Play();
            }

            _goldFreeBlocksCount = GoldSeqFreeBlocksCount;
        }else
        {
            // Otherwise the next bar's world position carries over to the next block.
            _goldSequenceLastPosition = parent.transform.TransformPoint(pos);
        }
    }

    private void BuildBonus(BlockBase parentBlock)
    {
        if (_gameMode == GameMode.Slice)
            return;

        // No bonus when a Boost power-up is estimated to outlast the gap between the player's
        // block and this one.
        if (Player.Instance.PowerUpEstimate > (parentBlock - Player.Instance.CurrentBlock - 1) &&
            Player.Instance.PowerUpType == PowerUpType.Boost)
            return;

        if (_activatedBonuses.size > 0)
        {
            // The chance to place is the pool size divided by 3: one unlocked bonus gives about
            // 1/3, three or more always place.
            if (UnityEngine.Random.value > _activatedBonuses.size / 3.0f)
                return;

            var bonusPrefab = _activatedBonuses[UnityEngine.Random.Range(0, _activatedBonuses.size)];

            Bonus bonus = _bonusCache.Get(bonusPrefab.GetComponent<Bonus>());

            bonus.transform.parent = parentBlock.transform;
            bonus.transform.localPosition = new Vector3(0, 2.5f, UnityEngine.Random.Range(0, parentBlock.Size.z));
            bonus.Init();

            // Guarantees at least one plain block after a bonus.
            _simpleRoadBlocksCount = Math.Max(_simpleRoadBlocksCount, 1);
        }
    }

    private void BuildObstacle(BlockBase parentBlock)
    {
        // Each block holds at most one obstacle.
        if(parentBlock.Obstacle != null)
        {
            throw new ArgumentException("Block already has Obstacle");
        }

        var obstacleTemplate = Common.Obstacles[UnityEngine.Random.Range(0, Common.Obstacles.Count)];
        var obstacle = _obstacleCache.Get(obstacleTemplate.GetComponent<Obstacle>());
        

        obstacle.transform.parent = parentBlock.transform;

        // The int range excludes its top, so start runs up to Max - Width + 1 and the last covered
        // band never passes Max. With bands -2..2 and width 2, start is -2 to 1.
        var start = UnityEngine.Random.Range(parentBlock.BandRange.Min, parentBlock.BandRange.Max - obstacle.Width + 2);

        var pos = parentBlock.BandPosition(start);
        var end = start + obstacle.Width - 1;
        var endPos = parentBlock.BandPosition(end);

        // Centered between the first and last covered band, halfway along the block.
        obstacle.transform.localPosition = new Vector3((pos+endPos)*0.5f, 0, parentBlock.Size.z * 0.5f);
        obstacle.Enabled = true;

        obstacle.Init(new Range(start, end));

        _simpleRoadBlocksCount = AfterObstacleRoadBlockCount;
    }

    /// <summary>
    /// Barriers mode reports the last gargoyle block and gives two plain blocks. Slice mode's
    /// lead-in grows with speed: coefficient 1 gives 15, and 2 gives 26 (15 × 1.75, truncated).
    /// </summary>
    public static void ChangeGameMode(GameMode gameMode)
    {
        _instance._gameMode = gameMode;
        switch (gameMode)
        {
            case GameMode.Barriers:
                if(_lastBlockWithGargoyle != null) OnLastGargoyleBuilt(_lastBlockWithGargoyle);
                _instance._simpleRoadBlocksCount = 2;
                _lastBlockWithGargoyle = null;
                break;

            case GameMode.Slice:
                _instance._simpleRoadBlocksCount = (int)(15.0f * (1.0f + (Player.Instance.CurrentSpeedCoeficient - 1.0f) * 0.75f));
                break;

        }
    }

    /// <summary>
    /// Removes blocks from the head while the head minus the given block, by BlockBase's
    /// subtraction, exceeds blocksToKeep. Bonuses and the obstacle go back to their caches first,
    /// and entry actions are cleared so none stays attached.
    /// </summary>
    public static void DisposeBlock(BlockBase block, int blocksToKeep = AfterObstacleRoadBlockCount)
    {
        while(_instance._blocks.First != null && _instance._blocks.First.Value - block > blocksToKeep)
        {
            var toDestroy = _instance._blocks.First.Value;

            foreach (var item in toDestroy.Bonuses)
            {
                DisposeBonus(item);
            }

            if(toDestroy.Obstacle != null)
            {
                DisposeObstacle(toDestroy.Obstacle);
            }

            toDestroy.EnterBlockActions.Clear();
            toDestroy.Dispose();
            toDestroy.Enabled = false;

            _instance._blocks.Remove(toDestroy);
        }
    }

    public static void DisposeBonus(Bonus bonus)
    {
        bonus.Disable();
        _instance._bonusCache.Put(bonus);    
    }

    public static void DisposeObstacle(Obstacle obstacle)
    {
        obstacle.Enabled = false;
        _instance._obstacleCache.Put(obstacle);
    }

    public static void DisposeGargoyle(Gargoyle gargoyle)
    {
        gargoyle.Enabled = false;
        _instance._flyingEnemiesCache.Put(gargoyle);
    }

    private void Append(BlockBase newBlock)
    {
        // The first block sits at the origin facing forward; each later one starts at the previous
        // block's EndPosition.
        newBlock.transform.position = Blocks.Count == 0 ? StartPosition : Blocks.Last.Value.EndPosition;

        // The post-decrement runs on every append, so the count keeps falling below zero after a
        // curl ends.
        if(_curledBlocksCount-- > 0)
        {
            // During a curl, the previous block's direction is turned by the per-block pitch and
            // yaw steps; otherwise the previous rotation is copied.
            newBlock.transform.rotation = Blocks.Count == 0
                                                ? StartRotation
                                                : Quaternion.LookRotation(RotateVector(Blocks.Last.Value.Direction,
                                                                                       Quaternion.Euler(
                                                                                           _curledRoadVAngle,
                                                                                           _curledRoadHAngle,
                                                                                           0)));
        }else
        {
            newBlock.transform.rotation = Blocks.Count == 0 ? StartRotation : Blocks.Last.Value.transform.rotation;
        }

        // Init receives the list node that AddLast returns.
        newBlock.Init(_blocks.AddLast(newBlock));
        
        // The background plane follows the newest block and sits at its far end.
        _backgroundPlane.transform.parent = newBlock.transform;
        _backgroundPlane.transform.localPosition = new Vector3(0, 0, newBlock.Size.z);
        _backgroundPlane.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
    }

    private static Vector3 RotateVector(Vector3 vector, Quaternion angle)
    {
        return angle * vector;
    }
 
    private void CreateGargoyle(BlockBase newBlock)
    {
        // The random check applies only when the plain-road count is below -1; otherwise a
        // gargoyle is always placed, at a random GargoylePosition child.
        if(UnityEngine.Random.value > Complicater.GargoyleProbability && _simpleRoadBlocksCount < -1)
            return;

        var positions = newBlock.gameObject.transform.FindChildsRecursively("GargoylePosition");
        var position = positions[UnityEngine.Random.Range(0, positions.Length)];

        var gargoyle = _flyingEnemiesCache.Get(Common.FlyingEnemyPrefab.GetComponent<Gargoyle>());

        gargoyle.transform.parent = position;
        gargoyle.transform.localPosition = Vector3.zero;
        gargoyle.Block = newBlock;
        gargoyle.Enabled = true;
        // The trigger block is found by skipping Count - 15·(1 + (coef-1)·0.75) blocks. With 20
        // blocks at coefficient 1, it skips 5, so entering the sixth block starts the gargoyle.
        var blk = Blocks.Skip((int)(Blocks.Count() - 15.0f * (1.0f + (Player.Instance.CurrentSpeedCoeficient - 1.0f) * 0.75f))).First();
        blk.EnterBlockActions.Add(gargoyle.Run);
        // Kept so ChangeGameMode can report it when Barriers mode returns.
        _lastBlockWithGargoyle = newBlock;
    }

    public static void RemoveAllBlocks()
    {
        // Iterates a copy because DisposeBlock removes from the live list. Passing -1 drops every
        // block whose difference exceeds -1.
        var blocks = new LinkedList<BlockBase>(Blocks);

        foreach (var blk in blocks)
        {
            DisposeBlock(blk, -1);
        }
    }
}
