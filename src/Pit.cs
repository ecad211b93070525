/*
 * Pit block: BuildPit takes a Pit cached for the same world. Build attaches a random pit part,
 * wires its HoleTrigger to the Fall event and sometimes adds a decoration before the shared block
 * build.
 */
using UnityEngine;
using Object = System.Object;

// Content scripts

public class Pit : BlockBase {

    private const string PitTriggerName = "HoleTrigger";
    
    private PitPart _pit;
    private Decor _decor;

    private TriggerDispatcher _pitTrigger;

    public static Pit BuildPit(CommonResources common, WorldResources resources)
    {
        var pit = Cache.Get(common.Pit.GetComponent<Pit>(), go => ((BlockBase)go).World == resources);
        pit.Build(common, resources);
        return pit;
    }
    
    protected override void Build(CommonResources common, WorldResources resources)
    {
        if (_pit == null)
        {
            // The pit model and the trigger subscription are set up only on the first build of an
            // instance.
            _pit = Cache.Get(resources.Pits[Random.Range(0, resources.Pits.Length)].GetComponent<PitPart>());
            _pit.transform.parent = transform;
            _pit.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
            _pit.transform.localPosition = Vector3.zero;

            var pitTriggerTransform = transform.FindChildRecursively(PitTriggerName);
            var pitTrigger = pitTriggerTransform.GetComponent<TriggerDispatcher>();

            pitTrigger.TriggerEnter += PitTriggerOnTriggerEnter;
        }

        // About one build in ten adds a decoration, placed at a random DecorPlace of the pit part.
        if (Random.value < 0.1)
        {
            _decor = Cache.Get(common.Decors[Random.Range(0, common.Decors.Length)].GetComponent<Decor>());
            _decor.transform.parent = _pit.transform;
            _decor.transform.localPosition = _pit.DecorPlaces[Random.Range(0, _pit.DecorPlaces.Length)].localPosition;
            _decor.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
            _decor.Init();
        }
        
        base.Build(common, resources);
    }

    private void PitTriggerOnTriggerEnter(Collider collider1)
    {
        DoFall(this, collider1);
    }

    public override void Dispose()
    {
        // The decoration goes back to Cache and the field is cleared, so the next Build rolls for
        // a decoration afresh.
        if (_decor != null)
        {
            Cache.Put(_decor);
            _decor.Enabled = false;
            _decor = null;
        }
        base.Dispose();
    }
}
