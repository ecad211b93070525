/*
 * Pools instances of one prefab. Put stores an instance at the front of a list and parents it
 * under a scene object named Cache, which is found or created on first use. Get takes the first
 * stored item whose name matches the prefab, or instantiates a new one, and unparents it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class InstanceCache<T> where T : MonoBehaviour
{
	private const string CacheGOName = "Cache";

	private readonly T _prefab;

	private GameObject _cacheGO;

	private GameObject CacheGO
	{
		get
		{
			if (_cacheGO == null)
			{
				_cacheGO = GameObject.Find(CacheGOName);
				if (_cacheGO == null)
					_cacheGO = new GameObject(CacheGOName);
			}
			return _cacheGO;
		}
	}

	private readonly LinkedList<T> _items = new LinkedList<T>();

	public InstanceCache(T prefab)
	{
		if (prefab == null)
			throw new ArgumentNullException("prefab");
		_prefab = prefab;
	}

	public T Get()
	{
		T instance = _items.FirstOrDefault(go => go.name == _prefab.name);
		if (instance == null) {
			instance = (T)GameObject.Instantiate(_prefab);
			// Renaming drops Unity's clone suffix so the name check in Get matches this instance
			// later.
			instance.name = _prefab.name;
		}
		else
			_items.Remove(instance);
		instance.transform.parent = null;
		return instance;
	}

	public void Put(T instance)
	{
		if (instance == null)
			throw new ArgumentNullException("instance");

		_items.AddFirst(instance);
		instance.transform.parent = CacheGO.transform;
	}
}
