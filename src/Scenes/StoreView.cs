using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The "Store" scene: the audio objects, Store, and the NGUI root with StoreUI, its camera, "PurchasesList" (a UITable
/// with one PurchaseObject page per BonusInfo item), the gold counter, the back button, the MessageBox with its Fade and
/// the Wait overlay.
/// </summary>
public static class StoreView
{
	private const float PageWidth = 100f;

	public static void Build()
	{
		SceneKit.AddAudio();
		SceneKit.Add<Store>("Store");

		var root = SceneKit.Object("UI Root").transform;
		var storeUI = root.gameObject.AddComponent<StoreUI>();
		var camera = SceneKit.AddCamera("Camera");
		camera.transform.parent = root;
		camera.transform.localPosition = new Vector3(0f, 0f, -70f);
		storeUI.Camera = camera;

		// One icon prefab per kind of purchase; each page shows a copy of its kind's icon.
		storeUI.Icons = ((PurchaseIcon[])Enum.GetValues(typeof(PurchaseIcon))).Where(t => t != PurchaseIcon.None)
			.Select(t => new StoreUI.PurchaseTypeIconPair { Type = t, Prefab = Host.Prefab(Icon(t)) }).ToArray();

		// The pages' names start with their place, as UITable lays its children out in the order of their names.
		var list = SceneKit.Add<UITable>("PurchasesList", root);
		list.cellWidth = PageWidth;
		int index = 0;
		foreach (BonusInfo.BonusInfoBase item in BonusInfo.Bonuses)
		{
			var gold = item as BonusInfo.GoldBaseBonusInfo;
			string name = (index + 1) + item.Name + (gold != null ? gold.GoldCount.ToString() : "");
			var page = Page(name, item, storeUI.Icons);
			page.transform.parent = list.transform;
			page.transform.localPosition = new Vector3(index * PageWidth, 0f, 0f);
			index++;
		}
		storeUI.PurchasePrefab = Host.Prefab(Page("Purchase", BonusInfo.Gold1, storeUI.Icons));

		var counter = SceneKit.Add<UITable>("GoldCounter", root);
		counter.transform.localPosition = new Vector3(-40f, 30f, 0f);
		counter.cellWidth = 10f;
		SceneKit.Sprite("GoldIcon", counter.transform, "Gold");
		SceneKit.Label("GoldLabel", counter.transform, "0");

		SceneKit.Button("BackButton", root, "Back").transform.localPosition = new Vector3(-40f, -30f, 0f);
		SceneKit.AddMessageBox(root);
		var wait = SceneKit.Sprite("Wait", root, "Wait").gameObject;
		wait.AddComponent<Wait>();
		SceneKit.Label("Label", wait.transform, "Please wait...");
	}

	/// <summary>An item's page: the fields PurchaseObject fills and the buttons it listens to.</summary>
	private static GameObject Page(string name, BonusInfo.BonusInfoBase item, StoreUI.PurchaseTypeIconPair[] icons)
	{
		var purchase = SceneKit.Add<PurchaseObject>(name);
		purchase.Id = item.Id;
		var page = purchase.transform;

		var icon = (GameObject)UnityEngine.Object.Instantiate(icons.First(p => p.Type == IconOf(item)).Prefab);
		icon.name = "Icon";
		icon.transform.parent = page;
		icon.transform.localPosition = new Vector3(-20f, 5f, 0f);

		SceneKit.Label("Title", page, item.Name).transform.localPosition = new Vector3(0f, 25f, 0f);
		SceneKit.Label("Description", page, "").transform.localPosition = new Vector3(10f, 5f, 0f);

		var priceTable = SceneKit.Add<UITable>("PriceTable", page);
		priceTable.cellWidth = 10f;
		priceTable.transform.localPosition = new Vector3(0f, -10f, 0f);
		SceneKit.Sprite("Currency", priceTable.transform, item.IsReal ? "Dollar" : "Gold");
		SceneKit.Label("Price", priceTable.transform, "0");

		// Only counted items show a count, only upgrades show their level's gems.
		var count = SceneKit.Label("Count", page, "0");
		count.transform.localPosition = new Vector3(-20f, -5f, 0f);
		count.gameObject.SetActive(item is BonusInfo.CounterBonus);
		var indicator = SceneKit.Object("Indicator", page);
		indicator.transform.localPosition = new Vector3(0f, 15f, 0f);
		for (int i = 5; i >= 1; i--)
			SceneKit.Sprite("Gem" + i, indicator.transform, "EmptyGem").transform.localPosition = new Vector3(5f * (5 - i), 0f, 0f);
		indicator.SetActive(item is BonusInfo.LevelBonus);

		SceneKit.Button("BuyButton", page, "Buy").transform.localPosition = new Vector3(0f, -20f, 0f);
		SceneKit.Sprite("ArrowLeft", page, "ArrowLeft").gameObject.AddComponent<UIButton>().transform.localPosition = new Vector3(-45f, 0f, 0f);
		SceneKit.Sprite("ArrowRight", page, "ArrowRight").gameObject.AddComponent<UIButton>().transform.localPosition = new Vector3(45f, 0f, 0f);
		return purchase.gameObject;
	}

	/// <summary>A spinning icon: the sprite of the kind and the "StoreIconRotation" animation.</summary>
	private static GameObject Icon(PurchaseIcon type)
	{
		var icon = SceneKit.Sprite("Icon" + type, null, type + "Icon").gameObject;
		var animation = icon.AddComponent<Animation>();
		animation.clip = SceneKit.AddClip(animation, "StoreIconRotation", 4f, WrapMode.Loop);
		return icon;
	}

	private static PurchaseIcon IconOf(BonusInfo.BonusInfoBase item)
	{
		return item is BonusInfo.GoldBaseBonusInfo ? PurchaseIcon.Gold : (PurchaseIcon)Enum.Parse(typeof(PurchaseIcon), item.Name);
	}
}
