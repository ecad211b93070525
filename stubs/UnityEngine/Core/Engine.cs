// Stand-in for the engine's player loop (UnityEngine, internal): object registry, lifecycle calls, frames, Destroy, Instantiate
// and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		static readonly List<GameObject> all = new List<GameObject>();
		static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static bool loading;
		internal static string pendingLevel;
		internal static string loadedLevel;

		internal static void Register(GameObject go)
		{
			all.Add(go);
		}

		internal static IEnumerable<GameObject> Live()
		{
			return all.Where(g => g.InScene).ToArray();
		}

		internal static IEnumerable<T> ActiveComponents<T>() where T : Component
		{
			return all.Where(g => g.InScene && g.activeInHierarchy).SelectMany(g => g.components.ToArray())
				.Where(c => !c.destroyed).OfType<T>().ToArray();
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			methods[key] = m;
			return m;
		}

		internal static void Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null)
				return;
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				// Any message that returns IEnumerator runs as a coroutine here, including Awake,
				// OnEnable and Update; Unity runs Start this way but not Awake or Update.
				if (result is IEnumerator)
					mb.StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Host.ReportException(e.InnerException);
			}
		}

		internal static void Added(Component c)
		{
			if (c is MonoBehaviour)
				Refresh(c.gameObject);
		}

		/// <summary>Calls Awake, OnEnable and OnDisable as the objects under go become active or inactive.</summary>
		internal static void Refresh(GameObject go)
		{
			if (loading || go.destroyed)
				return;
			foreach (Transform t in go.transform.SelfAndDescendants())
			{
				GameObject g = t.gameObject;
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
				{
					if (mb.destroyed)
						continue;
					if (!mb.awoken && g.InScene && g.activeInHierarchy)
					{
						mb.awoken = true;
						Call(mb, "Awake");
					}
					bool live = g.InScene && g.activeInHierarchy && !mb.destroyed;
					bool enable = live && mb.awoken && mb.enabled;
					if (enable && !mb.enableCalled)
					{
						mb.enableCalled = true;
						Call(mb, "OnEnable");
					}
					else if (!enable && mb.enableCalled)
					{
						mb.enableCalled = false;
						Call(mb, "OnDisable");
					}
					if (!live)
						mb.StopAllCoroutines();
				}
			}
		}

		static MonoBehaviour[] Running()
		{
			return ActiveComponents<MonoBehaviour>().Where(m => m.enableCalled && m.enabled).ToArray();
		}

		internal static void Frame()
		{
			Time.Advance();
			foreach (MonoBehaviour mb in Running())
				if (!mb.started && mb.enableCalled)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach (MonoBehaviour mb in Running())
					if (mb.started && mb.enableCalled)
						Call(mb, "FixedUpdate");
				Physics.Simulate();
				Time.inFixedStep = false;
			}
			foreach (MonoBehaviour mb in Running())
				if (mb.started && mb.enableCalled && !mb.destroyed)
					Call(mb, "Update");
			foreach (MonoBehaviour mb in ActiveComponents<MonoBehaviour>())
				Guard(() => mb.StepCoroutines(false));
			foreach (Component c in ActiveComponents<Component>())
				if (!(c is MonoBehaviour) && !(c is Behaviour && !((Behaviour)c).enabled) && !c.destroyed)
					Guard(c.OnEngineUpdate);
			foreach (MonoBehaviour mb in Running())
				if (mb.started && mb.enableCalled && !mb.destroyed)
					Call(mb, "LateUpdate");
			foreach (MonoBehaviour mb in ActiveComponents<MonoBehaviour>())
				Guard(() => mb.StepCoroutines(true));
			foreach (KeyValuePair<float, Object> d in destroyQueue.ToArray())
				if (d.Key <= Time.time)
				{
					destroyQueue.Remove(d);
					DestroyNow(d.Value);
				}
			Input.EndFrame();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadNow(level);
			}
		}

		static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Host.ReportException(e is TargetInvocationException ? e.InnerException : e);
			}
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj is GameObject || obj is Component)
				destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
			else
				obj.destroyed = true;
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				if (obj is Component)
					DestroyComponent((Component)obj);
				else
					obj.destroyed = true;
				return;
			}
			Transform[] subtree = go.transform.SelfAndDescendants().ToArray();
			foreach (Transform t in subtree)
				foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
					if (mb.enableCalled)
					{
						mb.enableCalled = false;
						Call(mb, "OnDisable");
					}
			if (go.transform.parent != null)
				go.transform.SetParentRaw(null);
			foreach (Transform t in subtree)
			{
				foreach (Component c in t.gameObject.components.ToArray())
					DestroyComponent(c);
				t.gameObject.destroyed = true;
				all.Remove(t.gameObject);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.enableCalled)
				{
					mb.enableCalled = false;
					Call(mb, "OnDisable");
				}
				if (mb.awoken)
					Call(mb, "OnDestroy");
				mb.StopAllCoroutines();
			}
			Guard(c.OnEngineDestroy);
			c.destroyed = true;
			if (!(c is Transform))
				c.gameObject.components.Remove(c);
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null)
				return original.Clone();
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CloneTree(source.transform, null, map, pairs);
			copy.name = source.name + "(Clone)";
			Func<Object, Object> remap = o => o != null && map.ContainsKey(o) ? map[o] : o;
			foreach (KeyValuePair<Component, Component> p in pairs)
				p.Value.CopyFrom(p.Key, remap);
			if (position.HasValue)
				copy.transform.position = position.Value;
			if (rotation.HasValue)
				copy.transform.rotation = rotation.Value;
			Refresh(copy);
			return map[original];
		}

		static GameObject CloneTree(Transform source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject s = source.gameObject;
			GameObject g = new GameObject(s.name, true);
			g.tag = s.tag;
			g.layer = s.layer;
			g.activeSelfFlag = s.activeSelfFlag;
			map[s] = g;
			foreach (Component c in s.components.Where(x => !x.destroyed))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			g.transform.SetParentRaw(parent);
			all.Add(g);
			foreach (Transform child in source.children.ToArray())
				if (!child.destroyed)
					CloneTree(child, g.transform, map, pairs);
			return g;
		}

		internal static void LoadNow(string level)
		{
			foreach (GameObject root in all.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray())
				DestroyNow(root);
			destroyQueue.RemoveAll(d => d.Value.destroyed);
			loadedLevel = level;
			Host.Print("[scene] " + level);
			Action build;
			if (!scenes.TryGetValue(level, out build))
				throw new ArgumentException("No scene named " + level);
			loading = true;
			try
			{
				build();
			}
			finally
			{
				loading = false;
			}
			foreach (GameObject root in all.Where(g => g.transform.parent == null).ToArray())
				Refresh(root);
		}

		internal static void Reset()
		{
			pendingLevel = null;
			Time.Reset();
		}
	}
}
