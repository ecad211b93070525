using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Pool for many prefabs at once, in the conventions of InstanceCache: parked instances match a
/// prefab by name, new instances take the prefab's name, and parked instances wait under the
/// shared "Cache" object.
/// </summary>
public class InstancesCache
{
	private const string CacheGOName = "Cache";

	private GameObject _cacheGO;

	private GameObject CacheGO
	{
		get
		{
			// Found or created again after the Cache object was destroyed with its scene.
			if (_cacheGO == null)
			{
				_cacheGO = GameObject.Find(CacheGOName);
				if (_cacheGO == null)
					_cacheGO = new GameObject(CacheGOName);
			}
			return _cacheGO;
		}
	}

	private readonly LinkedList<MonoBehaviour> _items = new LinkedList<MonoBehaviour>();

	public T Get<T>(T prefab) where T : MonoBehaviour
	{
		return Get(prefab, null);
	}

	/// <summary>
	/// Hands back the most recently parked instance of prefab that passes filter, moved to the
	/// scene root and activated. With none, a new instance is made and named as the prefab.
	/// </summary>
	public T Get<T>(T prefab, Func<T, bool> filter) where T : MonoBehaviour
	{
		if (prefab == null)
			throw new ArgumentNullException("prefab");

		T instance = (T)_items.FirstOrDefault(i => i.name == prefab.name && i is T && (filter == null || filter((T)i)));
		if (instance == null)
		{
			instance = (T)GameObject.Instantiate(prefab);
			instance.name = prefab.name;
		}
		else
			_items.Remove(instance);
		instance.transform.parent = null;
		instance.gameObject.SetActive(true);
		return instance;
	}

	/// <summary>
	/// Parks the instance: deactivated, under the "Cache" object, first in line for reuse.
	/// </summary>
	public void Put(MonoBehaviour instance)
	{
		if (instance == null)
			throw new ArgumentNullException("instance");

		_items.AddFirst(instance);
		instance.transform.parent = CacheGO.transform;
		instance.gameObject.SetActive(false);
	}

	/// <summary>
	/// Forgets every parked instance. The objects themselves are left alone.
	/// </summary>
	public void Clear()
	{
		_items.Clear();
	}
}
