/*
 * Singleton that, after a delay, reuses the live hound pack or instantiates the prefab. It then
 * parents the pack to the player's block, resets it to Normal and starts it running.
 */
using UnityEngine;

public class HoundSpawner : MonoBehaviour
{
	public static HoundSpawner Instance;

	public GameObject HoundPackPrefab;

	void Awake()
	{
		if (Instance == null)
			Instance = this;
		else
		{
			Destroy(gameObject);
			Debug.LogError("HoundSpawner Singleton: 2 Instances");
			return;
		}
	}

	void OnDisable()
	{
		if (Instance == this)
			Instance = null;
	}

	public void SpawnHounds(float delay)
	{
		this.DelayedStart(Spawn, delay);
	}

	private HoundController _hounds;

	private void Spawn()
	{
		// Reuses the existing pack whenever HoundController.Instance is set.
		_hounds = HoundController.Instance ?? ((GameObject) Instantiate(HoundPackPrefab)).GetComponent<HoundController>();
		Init();
	}

	public void Init()
	{
		_hounds.enabled = true;
		_hounds.transform.parent = Player.Instance.CurrentBlock.transform;
		_hounds.transform.position = Vector3.zero;
		_hounds.Init(Player.Instance.CurrentBlock, HoundState.Normal);
		_hounds.Run();
	}
}
