// A plain stand-in for the game (namespace RoR2), which can't be had here: the body catalog, the
// skin types and the language table, with only the members that the plug-in and the example call.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
	public enum BodyIndex
	{
		None = -1
	}

	public class ResourceAvailability
	{
		private event Action onAvailable;
		private bool available;

		public void CallWhenAvailable(Action callback)
		{
			if (available)
				callback();
			else
				onAvailable += callback;
		}

		public void MakeAvailable()
		{
			available = true;
			onAvailable?.Invoke();
			onAvailable = null;
		}
	}

	public static class BodyCatalog
	{
		public static ResourceAvailability availability = new ResourceAvailability();
		public static SkinDef[][] skins = Array.Empty<SkinDef[]>();
		private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

		// The game calls this at start: a body's index is its place in the array, and its skins
		// are its model's.
		public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
		{
			bodyPrefabs = newBodyPrefabs;
			skins = Array.ConvertAll(newBodyPrefabs, body => body.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins);
		}

		public static GameObject FindBodyPrefab(string bodyName)
		{
			return Array.Find(bodyPrefabs, body => body.name == bodyName);
		}

		public static BodyIndex FindBodyIndex(GameObject bodyObject)
		{
			return (BodyIndex)Array.IndexOf(bodyPrefabs, bodyObject);
		}

		public static BodyIndex FindBodyIndex(string bodyName)
		{
			return (BodyIndex)Array.FindIndex(bodyPrefabs, body => body.name == bodyName);
		}

		public static SkinDef[] GetBodySkins(BodyIndex bodyIndex)
		{
			return (uint)bodyIndex < (uint)skins.Length ? skins[(int)bodyIndex] : Array.Empty<SkinDef>();
		}
	}

	public class ModelLocator : MonoBehaviour
	{
		public Transform modelTransform;
	}

	public class ModelSkinController : MonoBehaviour
	{
		public SkinDef[] skins;
	}

	public class CharacterModel : MonoBehaviour
	{
		public struct RendererInfo
		{
			public Material defaultMaterial;
			public ShadowCastingMode defaultShadowCastingMode;
			public bool ignoreOverlays;
			public Renderer renderer;
		}
	}

	public class UnlockableDef : ScriptableObject
	{
	}

	public class SkinDef : ScriptableObject
	{
		public Sprite icon;
		public string nameToken;
		public GameObject rootObject;
		public SkinDef[] baseSkins;
		public UnlockableDef unlockableDef;
		public GameObjectActivation[] gameObjectActivations;
		public CharacterModel.RendererInfo[] rendererInfos;
		public MeshReplacement[] meshReplacements;
		public MinionSkinReplacement[] minionSkinReplacements;
		public ProjectileGhostReplacement[] projectileGhostReplacements;
		private Renderer[] bakedRenderers;

		public struct MeshReplacement
		{
			public Renderer renderer;
			public Mesh mesh;
		}

		public struct MinionSkinReplacement
		{
			public GameObject minionBodyPrefab;
			public SkinDef minionSkin;
		}

		public struct GameObjectActivation
		{
		}

		public struct ProjectileGhostReplacement
		{
		}

		// The game bakes the skin as it is created, starting from its root object's renderers, so a
		// SkinDef created before its fields are set throws here.
		private void Awake()
		{
			bakedRenderers = rootObject.GetComponentsInChildren<Renderer>(true);
		}
	}

	public class Language
	{
		private Dictionary<string, string> strings = new Dictionary<string, string>();

		// This stand-in has no language files, so the language's own table starts empty; whatever
		// was set before the load is gone after it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadStrings()
		{
			strings = new Dictionary<string, string>();
		}

		public void SetStringByToken(string token, string localizedString)
		{
			strings[token] = localizedString;
		}

		public string GetLocalizedStringByToken(string token)
		{
			return strings.TryGetValue(token, out string localizedString) ? localizedString : token;
		}
	}
}
