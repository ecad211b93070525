using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prefabs shared by both worlds (RoadBuilder.Common): the block prefabs, lava, background,
/// gargoyle, decors, obstacles and bonuses. WorldResources holds the per-world pieces.
/// </summary>
public class CommonResources : MonoBehaviour
{
	/// <summary>
	/// Nested and Serializable so the bonus prefabs show as one group in the inspector.
	/// </summary>
	[Serializable]
	public class BonusPrefabs
	{
		public GameObject GoldPrefab;
		public GameObject MagnetPrefab;
		public GameObject BoostPrefab;
		public GameObject InvisibilityPrefab;
	}

	public GameObject Cave;
	public GameObject Road;
	public GameObject Pit;
	public GameObject Barrier;
	public GameObject BridgeBegin;
	public GameObject BridgeMiddle;
	public GameObject BridgeEnd;
	public GameObject Lava;
	public GameObject BackgroundPlane;
	public GameObject FlyingEnemyPrefab;
	public GameObject[] Decors;
	public List<GameObject> Obstacles = new List<GameObject>();
	public BonusPrefabs Bonuses = new BonusPrefabs();
}
