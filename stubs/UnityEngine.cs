// A plain stand-in for the Unity engine, which can't be had here: only the members that the
// plug-in and the example call, enough for the plug-in's code to run outside the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		// The engine sends Awake to a new component or ScriptableObject, private or not.
		internal static void SendAwake(object target)
		{
			target.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
		}
	}

	public class GameObject : Object
	{
		private readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
		}

		public Transform transform { get; }

		public T AddComponent<T>() where T : Component
		{
			T component = Activator.CreateInstance<T>();
			component.gameObject = this;
			components.Add(component);
			SendAwake(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.Find(c => c is T) as T;
		}

		// The engine's order: this object's own components, then each child's, depth first. Nothing
		// is inactive in this stand-in, so includeInactive changes nothing.
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		private void Collect<T>(List<T> found) where T : Component
		{
			foreach (Component component in components)
			{
				if (component is T t)
					found.Add(t);
			}
			foreach (Transform child in transform.children)
				child.gameObject.Collect(found);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}
	}

	public class MonoBehaviour : Component
	{
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T instance = Activator.CreateInstance<T>();
			SendAwake(instance);
			return instance;
		}
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> loaded = new Dictionary<string, Shader>();

		// Every shader the game uses counts as loaded here: one object a name.
		public static Shader Find(string name)
		{
			if (!loaded.TryGetValue(name, out Shader shader))
				loaded[name] = shader = new Shader { name = name };
			return shader;
		}
	}

	public class Sprite : Object
	{
	}

	public class Mesh : Object
	{
	}

	public class Renderer : Component
	{
	}

	// The bundle is a listing, one asset path a line; an asset is made when it is first loaded and
	// the same object is given for that path after.
	public class AssetBundle : Object
	{
		private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static AssetBundle LoadFromStream(Stream stream)
		{
			AssetBundle bundle = new AssetBundle();
			using (StreamReader reader = new StreamReader(stream))
			{
				string path;
				while ((path = reader.ReadLine()) != null)
				{
					if (path.Trim().Length > 0)
						bundle.assets[path.Trim().Replace('\\', '/')] = null;
				}
			}
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			string path = name.Replace('\\', '/');
			if (!assets.TryGetValue(path, out Object asset))
				return null;
			if (asset == null)
			{
				asset = Activator.CreateInstance<T>();
				asset.name = Path.GetFileNameWithoutExtension(path);
				assets[path] = asset;
			}
			return asset as T;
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
