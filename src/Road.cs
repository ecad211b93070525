/*
 * Road block: BuildRoad takes a Road cached for the same world. It attaches a random road part on
 * the first build and, on each build, adds a decoration with a chance of one half.
 */
using UnityEngine;
using System;
using Object = System.Object;

// Content scripts

public class Road : BlockBase {
    private RoadPart _road;
    private Decor _decor;

    public static Road BuildRoad(CommonResources common, WorldResources resources)
    {
        var road = Cache.Get(common.Road.GetComponent<Road>(), go => ((BlockBase)go).World == resources);
        road.Build(common, resources);
        return road;
    }

    protected override void Build(CommonResources common, WorldResources resources)
    {
        if (_road == null)
        {
            _road = Cache.Get(resources.Roads[UnityEngine.Random.Range(0, resources.Roads.Length)].GetComponent<RoadPart>());
            _road.transform.parent = transform;
            _road.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
            _road.transform.localPosition = Vector3.zero;
            _road.Enabled = true;
        }

        // Random.value < 0.5, so about every second build gets a decoration at a random DecorPlace
        // of the road part.
        if (UnityEngine.Random.value < 0.5)
        {
            _decor = Cache.Get(common.Decors[UnityEngine.Random.Range(0, common.Decors.Length)].GetComponent<Decor>());
            _decor.transform.parent = _road.transform;
            _decor.transform.localPosition = _road.DecorPlaces[UnityEngine.Random.Range(0, _road.DecorPlaces.Length)].localPosition;
            _decor.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
            _decor.Init();
        }
        
        base.Build(common, resources);
    }

    public override void Dispose()
    {
        // Returning and clearing the decoration lets the next Build decide again.
        if (_decor != null)
        {
            Cache.Put(_decor);
            _decor.Enabled = false;
            _decor = null;
        }
        base.Dispose();
    }
    
}
