using UnityEngine;

/// <summary>
/// The checkpoint table Game puts up every 250/500 m. Show puts the distance on screen through
/// LevelUI's banner, which slides away by itself; the table's own children (its model, if the
/// prefab has one) are shown with it and stay until Hide.
/// </summary>
public class StoneTable : MonoBehaviour
{
	public static StoneTable Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
		SetChildrenActive(false);
	}

	public void Show(int distance)
	{
		SetChildrenActive(true);
		LevelUI.Instance.ShowRanTable(distance);
	}

	/// <summary>
	/// Hides the table at once, animated or not.
	/// </summary>
	public void Hide(bool animated)
	{
		SetChildrenActive(false);
	}

	private void SetChildrenActive(bool value)
	{
		foreach (Transform child in transform)
			child.gameObject.SetActiveRecursively(value);
	}
}
