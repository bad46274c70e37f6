// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, meshes, cameras and lights as plain data holders; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LightShadows
	{
		None,
		Hard,
		Soft
	}

	public class Renderer : Component
	{
		private Material[] _materials = new Material[0];

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

		/// <summary>A copy of the slots; assign the array back to change them.</summary>
		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material[] materials
		{
			get { return sharedMaterials; }
			set { sharedMaterials = value; }
		}

		/// <summary>The first slot.</summary>
		public Material material
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				if(_materials.Length == 0)
					_materials = new Material[1];
				_materials[0] = value;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

		/// <summary>The same number for the same property name, for the whole run.</summary>
		public static int PropertyToID(string name)
		{
			lock(_ids)
			{
				int id;
				if(!_ids.TryGetValue(name, out id))
				{
					id = _ids.Count + 1;
					_ids.Add(name, id);
				}
				return id;
			}
		}
	}

	/// <summary>Keeps its shader and the property values set on it, by property id.</summary>
	public class Material : Object
	{
		private readonly Dictionary<int, object> _properties = new Dictionary<int, object>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor(Shader.PropertyToID("_Color")); }
			set { SetColor(Shader.PropertyToID("_Color"), value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(Shader.PropertyToID("_MainTex")); }
			set { _properties[Shader.PropertyToID("_MainTex")] = value; }
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach(KeyValuePair<int, object> p in mat._properties)
				_properties[p.Key] = p.Value;
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			_properties[nameID] = value;
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			_properties[nameID] = value;
		}

		public Color GetColor(int nameID)
		{
			object v;
			return _properties.TryGetValue(nameID, out v) && v is Color ? (Color)v : default(Color);
		}

		public Texture GetTexture(int nameID)
		{
			object v;
			return _properties.TryGetValue(nameID, out v) ? v as Texture : null;
		}
	}

	public class Mesh : Object
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float farClipPlane { get; set; } = 1000f;
		public RenderTexture targetTexture { get; set; }
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;

		/// <summary>Width over height of the screen.</summary>
		public float aspect
		{
			get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
		}

		/// <summary>0..1 across and up the view; z is the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographic ? orthographicSize : local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if(halfHeight == 0f)
				return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(0.5f + 0.5f * local.x / (halfHeight * aspect), 0.5f + 0.5f * local.y / halfHeight, local.z);
		}

		/// <summary>The first enabled camera tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				foreach(Camera c in FindObjectsOfType<Camera>())
				{
					if(c.enabled && c.CompareTag("MainCamera"))
						return c;
				}
				return null;
			}
		}

		/// <summary>Nothing is drawn.</summary>
		public void Render()
		{
		}
	}

	public class Flare : Object
	{
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public LightShadows shadows { get; set; }
		public int cullingMask { get; set; } = -1;
		public Flare flare { get; set; }
	}

	/// <summary>Screen-space image of the old GUI; it is never drawn, so no screen point is on it.</summary>
	public class GUITexture : Behaviour
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		public bool HitTest(Vector3 screenPosition)
		{
			return false;
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On
	}
}
