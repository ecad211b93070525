// Stand-in for the engine's Component and Behaviour (UnityEngine), with the hooks the other stand-in components use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectRef;

		public GameObject gameObject { get { return gameObjectRef; } }
		public Transform transform { get { return gameObjectRef.transform; } }

		public override string name
		{
			get { return gameObjectRef != null ? gameObjectRef.name : base.name; }
			set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return gameObjectRef.tag; }
			set { gameObjectRef.tag = value; }
		}

		public Animation animation { get { return gameObjectRef.animation; } }
		public Renderer renderer { get { return gameObjectRef.renderer; } }
		public Collider collider { get { return gameObjectRef.collider; } }
		public Rigidbody rigidbody { get { return gameObjectRef.rigidbody; } }
		public Camera camera { get { return gameObjectRef.camera; } }
		public AudioSource audio { get { return gameObjectRef.audio; } }
		public ParticleSystem particleSystem { get { return gameObjectRef.particleSystem; } }
		public GUITexture guiTexture { get { return gameObjectRef.guiTexture; } }

		public T GetComponent<T>() where T : Component { return gameObjectRef.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return gameObjectRef.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObjectRef.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObjectRef.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { gameObjectRef.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObjectRef.SendMessage(methodName, value); }

		/// <summary>Called once a frame, after Update and the coroutines, while the object is active in the scene.</summary>
		protected internal virtual void OnEngineUpdate()
		{
		}

		/// <summary>Called when the component or its object is destroyed.</summary>
		protected internal virtual void OnEngineDestroy()
		{
		}

		/// <summary>Instantiate: copies the serialized (public or [SerializeField]) fields of the original.</summary>
		protected internal virtual void CopyFrom(Component source, Func<Object, Object> remap)
		{
			for (Type t = GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
				CopyFields(t, source, this, remap);
		}

		internal static void CopyFields(Type t, object source, object target, Func<Object, Object> remap)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))
					continue;
				f.SetValue(target, CopyValue(f.GetValue(source), remap));
			}
		}

		internal static object CopyValue(object v, Func<Object, Object> remap)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate)
				return v;
			if (v is Object)
				return remap((Object)v);
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++)
					a.SetValue(CopyValue(a.GetValue(i), remap), i);
				return a;
			}
			Type type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object o in (IList)v)
					copy.Add(CopyValue(o, remap));
				return copy;
			}
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(type, v, copy, remap);
				return copy;
			}
			// Any other value, such as a Dictionary, a delegate or a class without [Serializable],
			// is shared by reference with the original; Unity does not serialize such fields, so
			// its clone keeps the field's initial value.
			return v;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (gameObjectRef != null)
					Engine.Refresh(gameObjectRef);
			}
		}

		protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
		{
			_enabled = ((Behaviour)source)._enabled;
			base.CopyFrom(source, remap);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored: AddComponent here does not add the required component, as Unity's
		/// AddComponent does.
		/// </summary>
		public RequireComponent(Type type)
		{
		}
	}
}
