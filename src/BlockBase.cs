/*
 * Defines the shared behaviour of track blocks. Each block is assembled from parts drawn from a
 * static Cache, then linked into a LinkedList by Init, after which Next, Prev, the skip helpers
 * and Distance walk the chain. Build must run before Init, because Init reads the lava part that
 * Build attaches, both on this block and on its predecessor. Contacts reach subscribers through
 * four static events, raised by DoEnter, DoExit, DoFall and DoHit. Each Build stamps a rising id
 * that orders blocks for Distance and the comparison operators, and Range holds the inclusive band
 * limits.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Action = System.Action;

public abstract class BlockBase : MonoBehaviour {
    
    /// <summary>
    /// These events are static, so one subscription hears every block; handlers receive the block
    /// and the collider that touched it.
    /// </summary>
    public static event Action<BlockBase, Collider> Enter;
    public static event Action<BlockBase, Collider> Exit;
    public static event Action<BlockBase, Collider> Fall;
    public static event Action<BlockBase, Collider> Hit;

    /// <summary>
    /// Set from the BoundTrigger box collider's size on the first Build of an instance. Size.z is
    /// the block length that Distance sums and EndPosition uses, and Size.x is split into bands.
    /// </summary>
    public Vector3 Size { get; protected set; }

    public Vector3 Direction { get { return transform.forward; } }
    public Vector3 Position { get { return transform.position; } }
    /// <summary>
    /// Reads the linked list node, so it throws InvalidOperationException before Init or after
    /// Dispose, and returns null at the end of the chain.
    /// </summary>
    public BlockBase Next { get { CheckNode(); return _node.Next != null ? _node.Next.Value : null; } }
    /// <summary>
    /// Walks skip + 1 steps forward: NextSkip(0) equals Next and NextSkip(2) is Next.Next.Next. It
    /// returns null once the chain runs out, and a negative skip throws.
    /// </summary>
    public BlockBase NextSkip(int skip)
    {
        if (skip < 0) throw new ArgumentException("skip");   

        BlockBase block = Next;
        
        for (;skip > 0; skip--)
        {
            if (block != null)
            {
                block = block.Next;
            }
            else
            {
                break;
            }
        }
        
        return block;
    }
    
    public BlockBase Prev { get { CheckNode(); return _node.Previous != null ? _node.Previous.Value : null; } }
    /// <summary>
    /// Mirror of NextSkip going backwards: PrevSkip(1) is Prev.Prev, and it returns null past the
    /// first block.
    /// </summary>
    public BlockBase PrevSkip(int skip)
    {
        if (skip < 0) throw new ArgumentException("skip");
        
        BlockBase block = Prev;
        
        for (; skip > 0; skip--)
        {
            if (block != null)
            {
                block = block.Prev;
            }
            else
            {
                break;
            }
        }
        
        return block;
    }

    /// <summary>
    /// Static, so every block and subclass draws parts from one shared InstancesCache and returns
    /// them to it; OnDestroy of any single block clears it for all.
    /// </summary>
    protected static InstancesCache Cache = new InstancesCache();

    private const string BoundTriggerName = "BoundTrigger";

    private LinkedListNode<BlockBase> _node;
    private BetterList<Action> _enterBlockActions;
    /// <summary>
    /// Taken from _totalBlocksCount, which only grows, so ids follow build order; an instance built
    /// again gets a new, higher id.
    /// </summary>
    private int _id;
    private static int _totalBlocksCount;

    private Lava _lava;
    private Cliffs _cliffs;
    private TriggerDispatcher _boundTrigger;
        

    /// <summary>
    /// Bound trigger callbacks wired in Build; they report this block through the static Enter and
    /// Exit events.
    /// </summary>
    void OnBoundTriggerExit(Collider collider1) {
        DoExit(this, collider1);
    }

    void OnBoundTriggerEnter(Collider collider1)  {
        DoEnter(this, collider1);
    }   
    
    private void CheckNode()
    {
        if (_node == null) throw new InvalidOperationException("Block Node is null, possibly block is disposed!");
    }

    /// <summary>
    /// World point Size.z ahead of the block origin along its local z axis, where the block ends.
    /// </summary>
    public Vector3 EndPosition { get { return transform.TransformPoint(new Vector3(0, 0, Size.z)); } }

    public bool Enabled
    {
        set { gameObject.SetActiveRecursively(value); }
        get { return gameObject.active; }
    }

    public IEnumerable<Bonus> Bonuses
    {
        // ToList takes a snapshot, so later hierarchy changes do not show in a sequence already
        // returned.
        get { return transform.GetComponentsInChildren<Bonus>().ToList(); }
    }

    public Obstacle Obstacle
    {
        get { return transform.GetComponentInChildren<Obstacle>(); }
    }

    public BetterList<Action> EnterBlockActions
    {
        // Created on first access; Dispose does not clear it.
        get { return _enterBlockActions ?? (_enterBlockActions = new BetterList<Action>()); }
    }

	/// <summary>
	/// Get band position for some block
	/// </summary>
    public float BandPosition(int bandNumber)
    {
        // The band number must lie in BandRange (-2 to 2), otherwise an ArgumentException is
        // thrown.
        if (!BandRange.Contains(bandNumber))
        {
            throw new ArgumentException("Incorrect value: "+bandNumber, "bandNumber");
        }
        
        // Five equal bands across Size.x, numbered outward from zero. With Size.x = 10 the width
        // is 2, so band -2 gives -4, band 0 gives 0 and band 2 gives 4.
        var bandWidth = Size.x / 5f;
        return bandNumber * bandWidth;
    }

    /// <summary>
    /// Inclusive -2..2, five bands, matching the divisor 5 in BandPosition.
    /// </summary>
    public Range BandRange { get { return new Range(-2, 2); } }

    /// <summary>
    /// A null block or collider throws before the event fires; when no handler is subscribed,
    /// nothing happens.
    /// </summary>
    protected void DoEnter(BlockBase block, Collider other)
    {
        if (block == null) throw new ArgumentNullException("block");
        if (other == null) throw new ArgumentNullException("other");

        if (Enter != null)
            Enter(block, other);
    }

    protected void DoExit(BlockBase block, Collider other)
    {
        if (block == null) throw new ArgumentNullException("block");
        if (other == null) throw new ArgumentNullException("other");

        if (Exit != null)
            Exit(block, other);
    }

    /// <summary>
    /// Raised by the hole triggers in Pit and BridgeMiddle.
    /// </summary>
    protected void DoFall(BlockBase block, Collider other)
    {
        if (block == null) throw new ArgumentNullException("block");
        if (other == null) throw new ArgumentNullException("other");
        
        if (Fall != null)
        Fall(block, other);
    }
    
    protected void DoHit(BlockBase block, Collider other)
    {
        if (block == null) throw new ArgumentNullException("block");
        if (other == null) throw new ArgumentNullException("other");
        
        if (Hit != null)
            Hit(block, other);
    }

    public float Distance(BlockBase toBlock, float fromPosition = 0, float toPosition = 0)
    {
        return Distance(this, toBlock, fromPosition, toPosition);
    }

    /// <summary>
    /// Measures the length along the chain between two points, each given as an offset into its
    /// block. For the same block the result is toPosition - fromPosition. Otherwise the blocks are
    /// swapped so the walk starts at the lower id, and the Size.z of each block from there up to,
    /// but not including, the other block is summed; the other block must be reachable by Next.
    /// Example: A (Size.z 10), then B (Size.z 12), then C gives Distance(A, C, 2, 1) = 22 - 2 + 1 =
    /// 21.
    /// </summary>
    public static float Distance(BlockBase fromBlock, BlockBase toBlock, float fromPosition = 0, float toPosition = 0)
    {
        if (toBlock._id == fromBlock._id)
            return -fromPosition + toPosition;

        if (toBlock._id < fromBlock._id)
        {
            var temp = toBlock;
            toBlock = fromBlock;
            fromBlock = temp;
        }

        var distance = 0f;

        for (var block = fromBlock; toBlock != block; block = block.Next)
        {
            distance += block.Size.z;
        }

        return distance - fromPosition + toPosition;
    }

    public WorldResources World { get; private set; }

    /// <summary>
    /// Runs on every build of an instance, but each part is attached only while its field is still
    /// null, so an instance built again keeps its lava, cliffs and trigger. Subclasses call this
    /// last, after attaching their own parts.
    /// </summary>
    protected virtual void Build(CommonResources common, WorldResources resources)
    {
        // A new id on each build, so ordering reflects the latest build.
        _id = _totalBlocksCount++;

        World = resources;

        if (_lava == null)
        {
            // Lava comes from the common resources but takes its material from the world
            // resources; the material is set only at this first attach.
            _lava = Cache.Get(common.Lava.GetComponent<Lava>());
            _lava.transform.parent = transform;
            _lava.transform.localPosition = Vector3.zero;
            _lava.transform.localRotation = Quaternion.LookRotation(Vector3.forward);

            // Expects a Model/SimplePlane child under the lava prefab.
            var lavaLava = _lava.transform.FindChild("Model/SimplePlane");
            lavaLava.renderer.sharedMaterial = resources.LavaMaterial;

			_lava.Enabled = true;
        }

        if (_cliffs == null)
        {
            // Picks one cliffs prefab at random; the integer Random.Range excludes its upper
            // bound, so every index is valid, while an empty list throws.
            _cliffs = Cache.Get(resources.Cliffs[UnityEngine.Random.Range(0, resources.Cliffs.Length)].GetComponent<Cliffs>());
            _cliffs.transform.parent = transform;
            _cliffs.transform.localPosition = Vector3.zero;
            _cliffs.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
			_cliffs.Enabled = true;
        }

        if (_boundTrigger == null)
        {
            // Finds the BoxCollider on the BoundTrigger child: its size becomes Size, and its
            // TriggerDispatcher forwards enter and exit. Subscribing only inside this null check
            // keeps the handlers from being added twice.
            var boundTriggerCollider = transform.FindChildRecursively(BoundTriggerName).GetComponent<BoxCollider>();
            _boundTrigger = boundTriggerCollider.GetComponent<TriggerDispatcher>();
            _boundTrigger.TriggerEnter += OnBoundTriggerEnter;
            _boundTrigger.TriggerExit += OnBoundTriggerExit;
            
            Size = boundTriggerCollider.size;
        }
    }

    /// <summary>
    /// Links the block into the chain and welds its lava to the previous block's lava. The first
    /// two vertices of this lava mesh are replaced by the previous mesh's vertices 3 and 2, carried
    /// through world space into this mesh's local space, while vertices 2 and 3 stay. Both blocks
    /// must already be built, and both meshes need at least four vertices.
    /// </summary>
    public void Init(LinkedListNode<BlockBase> node)
    {
        if (node == null) throw new ArgumentNullException("node");
        
        _node = node;

        if (Prev != null)
        {
            // GetChild(0).GetChild(0) is the lava model's mesh object, the same path used for this
            // block below.
            Transform child = Prev._lava.transform.GetChild(0).GetChild(0);
            Mesh merge_mesh = child.GetComponent<MeshFilter>().mesh;
            Vector3[] childVertices = merge_mesh.vertices;

            Mesh thisMesh = _lava.transform.GetChild(0).GetChild(0).GetComponent<MeshFilter>().mesh;

            thisMesh.vertices = new[]
            {
                this._lava.transform.GetChild(0).GetChild(0).InverseTransformPoint(child.TransformPoint(childVertices[3])),
                this._lava.transform.GetChild(0).GetChild(0).InverseTransformPoint(child.TransformPoint(childVertices[2])),
                thisMesh.vertices[2],
                thisMesh.vertices[3],
            };
        }
        
        // Activated only after linking and mesh joining.
        Enabled = true;
    }

    /// <summary>
    /// Clearing _node makes Next and Prev throw until Init runs again; the block is then handed
    /// back to Cache.
    /// </summary>
    public virtual void Dispose()
    {
        _node = null;
        Cache.Put(this);
    }

    void OnDestroy()
    {
        Cache.Clear();
    }

    #region Comparison operators

    /// <summary>
    /// Comparisons use build ids, not positions: the block built later is greater.
    /// </summary>
    public static bool operator >(BlockBase first, BlockBase second)
    {
        if (first == null) throw new ArgumentNullException("first");
        if (second == null) throw new ArgumentNullException("second");

        return first._id > second._id;
    }

    public static bool operator <(BlockBase first, BlockBase second)
    {
        if (first == null) throw new ArgumentNullException("first");
        if (second == null) throw new ArgumentNullException("second");

        return first._id < second._id;
    }

    /// <summary>
    /// Absolute id difference: ids 7 and 4 give 3 in either order.
    /// </summary>
    public static int operator -(BlockBase first, BlockBase second)
    {
        if (first == null) throw new ArgumentNullException("first");
        if (second == null) throw new ArgumentNullException("second");

        return Mathf.Abs(first._id - second._id);
    }

    #endregion
}

/// <summary>
/// Immutable inclusive integer interval; the constructor throws when min &gt; max, so Min &lt;=
/// Max.
/// </summary>
public struct Range
{
    private readonly int _min;
    private readonly int _max;


    public Range(int min, int max)
    {
        if (min > max) throw new ArgumentOutOfRangeException("min", "Min parameter greater than Max");

        _min = min;
        _max = max;
    }

    public int Min { get { return _min; } }
    public int Max { get { return _max; } }

    /// <summary>
    /// Both ends are included: Range(-2, 2) contains -2, 0 and 2 but not 3.
    /// </summary>
    public bool Contains(int value)
    {
        return value >= Min && value <= Max;
    }
}
