// Stand-in for the engine's rendering placeholders (UnityEngine): Renderer, MeshRenderer, TrailRenderer, Material, Texture,
// Texture2D, Mesh, MeshFilter, GUITexture, GUI.DrawTexture and ParticleSystem. Nothing is drawn; they only hold state.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int width { get; private set; }
		public int height { get; private set; }
	}

	public class Material : Object
	{
		public Material()
		{
			color = Color.white;
		}

		public Material(string name) : this()
		{
			this.name = name;
		}

		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Color color { get; set; }
	}

	public class Renderer : Component
	{
		Material[] _materials = new Material[1];

		public bool enabled = true;

		public Material material
		{
			// Unlike Unity, where reading material gives this renderer its own copy of the shared
			// material, this stub returns the shared one, so changes made through it also change
			// sharedMaterial.
			get { return sharedMaterial; }
			set { sharedMaterial = value; }
		}

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				if (_materials.Length == 0)
					_materials = new Material[1];
				_materials[0] = value;
			}
		}

		public Material[] materials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = (Material[])value.Clone(); }
		}

		protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
		{
			base.CopyFrom(source, remap);
			Renderer r = (Renderer)source;
			enabled = r.enabled;
			_materials = r._materials.Select(m => (Material)remap(m)).ToArray();
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];

		internal Mesh Clone()
		{
			return new Mesh { name = name, vertices = (Vector3[])vertices.Clone() };
		}
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;
		bool _own;

		/// <summary>This filter's own mesh: the shared one is copied on first use.</summary>
		public Mesh mesh
		{
			get
			{
				if (!_own)
				{
					_mesh = _mesh != null ? _mesh.Clone() : new Mesh();
					_own = true;
				}
				return _mesh;
			}
			set
			{
				_mesh = value;
				_own = true;
			}
		}

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set
			{
				_mesh = value;
				_own = false;
			}
		}

		protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
		{
			base.CopyFrom(source, remap);
			MeshFilter f = (MeshFilter)source;
			_mesh = f._mesh != null ? f._mesh.Clone() : null;
			_own = _mesh != null;
		}
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
		{
			base.CopyFrom(source, remap);
			texture = ((GUITexture)source).texture;
			color = ((GUITexture)source).color;
		}
	}

	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	/// <summary>Plays from Play until startLifetime seconds (scaled) have passed, or Stop.</summary>
	public class ParticleSystem : Component
	{
		public float startLifetime = 5f;

		bool _playing;
		float _until;

		public bool isPlaying
		{
			get { return _playing && Time.time < _until; }
		}

		public void Play()
		{
			_playing = true;
			_until = Time.time + startLifetime;
		}

		public void Stop()
		{
			_playing = false;
		}

		/// <summary>
		/// Emits nothing in this stub, whereas Unity emits count particles at once.
		/// </summary>
		public void Emit(int count)
		{
		}

		protected internal override void CopyFrom(Component source, Func<Object, Object> remap)
		{
			base.CopyFrom(source, remap);
			startLifetime = ((ParticleSystem)source).startLifetime;
		}
	}
}
