using RoR2;
using System;
using UnityEngine;
using UnnecessaryContent1;

namespace Example
{
	// Does the host's part: the loader creates the plug-in, the game sets up its bodies and its
	// language, then the skins on each body are printed.
	public static class Program
	{
		public static void Main()
		{
			LoadPlugin();
			GameObject[] bodies = CreateBodies();
			StartGame(bodies);
			Language language = LoadLanguage();
			foreach (GameObject body in bodies)
			{
				Console.WriteLine(body.name);
				foreach (SkinDef skin in BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body)))
				{
					Console.WriteLine("  " + skin.name + " \"" + language.GetLocalizedStringByToken(skin.nameToken) + "\"");
					foreach (CharacterModel.RendererInfo info in skin.rendererInfos)
						Console.WriteLine("    renderer " + info.renderer.gameObject.name + " -> " + info.defaultMaterial.name + " (" + info.defaultMaterial.shader.name + ")");
					foreach (SkinDef.MeshReplacement replacement in skin.meshReplacements)
						Console.WriteLine("    mesh " + replacement.renderer.gameObject.name + " -> " + replacement.mesh.name);
					foreach (SkinDef.MinionSkinReplacement replacement in skin.minionSkinReplacements)
						Console.WriteLine("    minion " + replacement.minionBodyPrefab.name + " -> " + replacement.minionSkin.name);
				}
			}
		}

		// As the loader: the plug-in's Awake runs as it is added.
		public static UnnecessaryContent1Plugin LoadPlugin()
		{
			return new GameObject("UnnecessaryContent1").AddComponent<UnnecessaryContent1Plugin>();
		}

		// Each body has as many renderers as the plug-in's highest index on it needs.
		public static GameObject[] CreateBodies()
		{
			return new[]
			{
				CreateBody("CommandoBody", 7),
				CreateBody("HuntressBody", 12),
				CreateBody("EngiTurretBody", 1),
				CreateBody("MercBody", 5),
				CreateBody("MageBody", 8),
				CreateBody("EngiBody", 5)
			};
		}

		// A body as the game builds one: its model holds the skin controller with the default skin,
		// and one child object a renderer.
		public static GameObject CreateBody(string bodyName, int rendererCount)
		{
			GameObject body = new GameObject(bodyName);
			GameObject model = new GameObject(bodyName + "Model");
			model.transform.parent = body.transform;
			body.AddComponent<ModelLocator>().modelTransform = model.transform;
			for (int i = 0; i < rendererCount; i++)
			{
				GameObject part = new GameObject(bodyName + "Mesh" + i);
				part.transform.parent = model.transform;
				part.AddComponent<Renderer>();
			}
			// The game's own skins are assets, loaded with their fields set.
			SkinDef defaultSkin = new SkinDef
			{
				name = bodyName + "Default",
				nameToken = "DEFAULT_SKIN",
				rootObject = model,
				rendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
				meshReplacements = Array.Empty<SkinDef.MeshReplacement>(),
				minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>()
			};
			model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };
			return body;
		}

		// As the game at start: the catalog is set from the bodies, then made available.
		public static void StartGame(GameObject[] bodies)
		{
			BodyCatalog.SetBodyPrefabs(bodies);
			BodyCatalog.availability.MakeAvailable();
		}

		public static Language LoadLanguage()
		{
			Language language = new Language();
			language.LoadStrings();
			return language;
		}
	}
}
