/*
 * Adds extra character skins and their display names to the game when this plugin loads. Awake
 * loads an embedded asset bundle, swaps the shader on the bundle's skin materials, hooks language
 * loading so the skins' name tokens resolve, and queues skin creation for when the body catalog
 * becomes available. Each skin method then builds a SkinDef from bundle icons, materials and
 * meshes, appends it to the body's ModelSkinController, and writes the grown array back into
 * BodyCatalog.skins. The static bundle handle is shared by every step, and the engineer skin
 * depends on the turret skin having been added earlier in the same pass.
 */
using BepInEx;
using RoR2;
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using System.IO;
using MonoMod.RuntimeDetour.HookGen;

namespace UnnecessaryContent1
{
    /// <summary>
    /// BepInEx reads this attribute to identify and load the plugin; the first string is the GUID
    /// the loader keys it by.
    /// </summary>
    [BepInPlugin("com.ZensaTra.UnnecessaryContent1", "UnnecessaryContent1", "1.0.0")]
    public class UnnecessaryContent1Plugin : BaseUnityPlugin
    {
		/// <summary>
		/// Holds the materials whose shader ReplaceShaders swapped; it is filled once, during
		/// Awake.
		/// </summary>
		private static readonly List<Material> materialsWithRoRShader = new List<Material>();
		/// <summary>
		/// Set in Awake so static code, such as the skin methods' error handlers, can reach this
		/// plugin's logger.
		/// </summary>
		internal static UnnecessaryContent1Plugin Instance { get; private set; }
		/// <summary>
		/// Evaluates to null until Awake has assigned Instance, so logging through it before then
		/// would throw.
		/// </summary>
		internal static BepInEx.Logging.ManualLogSource InstanceLogger => Instance?.Logger;
		/// <summary>
		/// Loaded once in Awake from the embedded resource; every icon, material and mesh lookup
		/// below reads from it, so it must be set before ReplaceShaders or any skin method runs.
		/// </summary>
		private static AssetBundle assetBundle;

		/// <summary>
		/// Unity entry point for the plugin; the bundle is loaded first because ReplaceShaders and
		/// the deferred skin setup both read assetBundle.
		/// </summary>
		private void Awake()
		{
			Instance = this;
			// GetManifestResourceStream returns null when no embedded resource has exactly this
			// name, so the name must match how the bundle is embedded in the assembly.
			using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("UnnecessaryContent1.zensatraunnecessarycontent1"))
			{
				assetBundle = AssetBundle.LoadFromStream(s);
			}

			// Defers skin creation until the body catalog has loaded, since FindBodyPrefab,
			// FindBodyIndex and BodyCatalog.skins are all used by the skin methods.
			RoR2.BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
			// Wraps Language.LoadStrings so LanguageLoadStrings runs in its place on every call;
			// the delegate's first parameter receives the original method to call through.
			HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), (Action<Action<Language>, Language>)LanguageLoadStrings);
			// The skin methods later load materials by these same asset paths for their renderer
			// infos.
			ReplaceShaders();
		}

		/// <summary>
		/// Points each skin material in the bundle at the game's deferred standard shader, looked
		/// up by name at runtime, and keeps the returned materials in materialsWithRoRShader. Every
		/// material path used in the renderer infos below appears in this list of nine.
		/// </summary>
		private static void ReplaceShaders()
		{
			materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marNaotoCommando.mat", "Hopoo Games/Deferred/Standard"));
			materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marNaotoGun.mat", "Hopoo Games/Deferred/Standard"));
			materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marGanyuHuntress.mat", "Hopoo Games/Deferred/Standard"));
			materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marGanyuBow.mat", "Hopoo Games/Deferred/Standard"));
			materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marDojimaEngi.mat", "Hopoo Games/Deferred/Standard"));
			materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marNanakoTurret.mat", "Hopoo Games/Deferred/Standard"));
			materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marYuMerc.mat", "Hopoo Games/Deferred/Standard"));
			materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marGanyuPaimHuntress.mat", "Hopoo Games/Deferred/Standard"));
			materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/marYukikoArt.mat", "Hopoo Games/Deferred/Standard"));
		}

		/// <summary>
		/// Loads one material by its bundle path, assigns the shader found for shaderName, and
		/// returns that material. If the path is not in the bundle, LoadAsset yields null and the
		/// shader assignment throws, aborting the remaining replacements in ReplaceShaders.
		/// </summary>
		private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
		{
			Material material = assetBundle.LoadAsset<Material>(materialPath);
			// Shader.Find returns null when no loaded shader has that name.
			material.shader = Shader.Find(shaderName);
			return material;
		}

		/// <summary>
		/// Hook body for Language.LoadStrings: it runs the original first so the language's own
		/// strings are in place, then sets the seven skin name tokens, so these given names apply
		/// whichever language is loaded.
		/// </summary>
		private static void LanguageLoadStrings(Action<Language> orig, Language self)
		{
			orig(self);

			// Each token here matches the nameToken assigned in one skin method; renaming one side
			// without the other leaves that skin's name unresolved.
			self.SetStringByToken("ZENSATRA_SKIN_NAOTOSKIN_NAME", "Naoto");
			self.SetStringByToken("ZENSATRA_SKIN_GANYUSKIN_NAME", "Ganyu");
			self.SetStringByToken("ZENSATRA_SKIN_NANAKOSKIN_NAME", "NanakoTurret");
			self.SetStringByToken("ZENSATRA_SKIN_YUSKIN_NAME", "Mercenaryu");
			self.SetStringByToken("ZENSATRA_SKIN_GANYUPAIMONSKIN_NAME", "GanyuPaimon");
			self.SetStringByToken("ZENSATRA_SKIN_YUKIKOSKIN_NAME", "Amagificer");
			self.SetStringByToken("ZENSATRA_SKIN_DOJIMASKIN_NAME", "Enjima");
		}

		 /// <summary>
		 /// Stands in for SkinDef.Awake while skins are built; it does not call orig, so the
		 /// original Awake is skipped for every SkinDef created while the hook is installed.
		 /// </summary>
		 private static void Nothing(Action<RoR2.SkinDef> orig, RoR2.SkinDef self) { }

		/// <summary>
		/// Runs once the body catalog is available: creates all seven skins while SkinDef.Awake is
		/// suppressed, then restores it. CreateInstance calls Awake immediately, before any fields
		/// are filled, so without the no-op hook the original Awake would run on an empty SkinDef.
		/// </summary>
		private static void BodyCatalogInit()
		{
			
			// Awake is a non-public instance method, so GetMethod needs both binding flags to find
			// it; without them it would return null.
			MethodInfo skinDefAwake = typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);
			HookEndpointManager.Add(skinDefAwake, (Action<Action<SkinDef>, SkinDef>)Nothing);
			

			// Order matters: the turret skin must exist before AddEngiBodyDojimaSkinSkin searches
			// EngiTurretBody's skins for NanakoSkin, and the two Huntress skins are appended in
			// the order called. Each method catches its own exceptions, so one failure neither
			// stops the others nor skips the Remove below.
			AddCommandoBodyNaotoSkinSkin();
			AddHuntressBodyGanyuSkinSkin();
			AddEngiTurretBodyNanakoSkinSkin();
			AddMercBodyYuSkinSkin();
			AddHuntressBodyGanyuPaimonSkinSkin();
			AddMageBodyYukikoSkinSkin();
			AddEngiBodyDojimaSkinSkin();
			
			// Removes the no-op so SkinDefs created afterwards run their normal Awake.
			HookEndpointManager.Remove(skinDefAwake, (Action<Action<SkinDef>, SkinDef>)Nothing);
		}

		/// <summary>
		/// Adds NaotoSkin to CommandoBody. All seven skin methods share this shape: resolve the
		/// prefab, its model, skin controller and renderers; build a SkinDef section by section
		/// through TryCatchThrow; then append it. Because the append comes last, any exception
		/// leaves the body's skin list unchanged.
		/// </summary>
		private static void AddCommandoBodyNaotoSkinSkin()
		{
			const string bodyPrefabName = "CommandoBody"; const string skinName = "NaotoSkin";
			// A missing prefab, ModelLocator or skin controller surfaces as an exception outside
			// TryCatchThrow, so the log shows the raw exception message rather than a section
			// label.
			try
			{
				GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyPrefabName);
				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				GameObject model = modelLocator.modelTransform.gameObject;
				ModelSkinController skinController = model.GetComponent<ModelSkinController>();
				// Passing true includes inactive children, so the indices used below count every
				// renderer under the model in hierarchy order; an out-of-range index throws inside
				// the "Renderer Infos" or "Mesh Replacements" section.
				Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
				
				// CreateInstance triggers Awake at once, which the hook installed in
				// BodyCatalogInit has turned into a no-op.
				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

				// A missing icon path gives a null sprite rather than an exception, so this
				// section rarely fails.
				TryCatchThrow("Icon", delegate ()
				{
					skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\UnnecessaryContent1\\Icons\\NaotoSkinIcon.png");
				});
				
				skin.name = skinName;
				skin.nameToken = "ZENSATRA_SKIN_NAOTOSKIN_NAME";
				skin.rootObject = model;
				
				// The skin at index 0 of the controller becomes the base this skin is layered
				// over; a controller with no skins would throw here.
				TryCatchThrow("Base Skins", delegate ()
				{
					skin.baseSkins = new SkinDef[]
					{
						skinController.skins[0]
					};
				});

				// No unlockable is attached to the skin.
				TryCatchThrow("Unlockable Name", delegate ()
				{
					skin.unlockableDef = null;
				});

				// Sections this skin does not use get zero-length arrays rather than null.
				TryCatchThrow("Game Object Activations", delegate ()
				{
					skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
				});

				// Three entries: the body renderer at index 6, and two renderers at 3 and 0 that
				// share the gun material. Each index also appears in Mesh Replacements, so every
				// replaced mesh gets a matching material.
				TryCatchThrow("Renderer Infos", delegate ()
				{
					skin.rendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marNaotoCommando.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[6]
						},
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marNaotoGun.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[3]
						},
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marNaotoGun.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[0]
						}
					};
				});

				// The same gun mesh asset is assigned to both renderers 3 and 0.
				TryCatchThrow("Mesh Replacements", delegate ()
				{
					skin.meshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\Body.mesh"),
							renderer = renderers[6]
						},
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\gun7meshy.mesh"),
							renderer = renderers[3]
						},
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\gun7meshy.mesh"),
							renderer = renderers[0]
						}
					};
				});

				TryCatchThrow("Minion Skin Replacements", delegate ()
				{
					skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
				});

				TryCatchThrow("Projectile Ghost Replacements", delegate ()
				{
					skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
				});

				// Array.Resize allocates a larger array, copies the old entries, and assigns it
				// through ref to the controller's field. Example: a body with 4 skins gets a
				// 5-element array, and the next line puts the new skin at index 4.
				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;
				// FindBodyIndex returns a BodyIndex, cast to int to index the catalog's per-body
				// skin arrays; storing the controller's new array there keeps the catalog in step
				// with the model.
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
			}
			catch (Exception ex)
			{
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\"");
				// When TryCatchThrow wrapped the error, ex.Message is the section label such as
				// "Renderer Infos".
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
				// InnerException holds the real error for wrapped failures, and is null when the
				// error came from outside any section.
				UnnecessaryContent1Plugin.InstanceLogger.LogError(ex.InnerException);
			}
		}
		
		/// <summary>
		/// Adds GanyuSkin to HuntressBody, mapping the body renderer at 10 and the bow renderer at
		/// 1, each with its own material and replacement mesh. It is called before
		/// AddHuntressBodyGanyuPaimonSkinSkin, so it comes first in Huntress's list.
		/// </summary>
		private static void AddHuntressBodyGanyuSkinSkin()
		{
			const string bodyPrefabName = "HuntressBody"; const string skinName = "GanyuSkin";
			try
			{
				GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyPrefabName);
				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				GameObject model = modelLocator.modelTransform.gameObject;
				ModelSkinController skinController = model.GetComponent<ModelSkinController>();
				Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
				
				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				
				TryCatchThrow("Icon", delegate ()
				{
					skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\UnnecessaryContent1\\Icons\\GanyuSkinIcon.png");
				});
				
				skin.name = skinName;
				skin.nameToken = "ZENSATRA_SKIN_GANYUSKIN_NAME";
				skin.rootObject = model;
				
				TryCatchThrow("Base Skins", delegate ()
				{
					skin.baseSkins = new SkinDef[]
					{
						skinController.skins[0]
					};
				});

				TryCatchThrow("Unlockable Name", delegate ()
				{
					skin.unlockableDef = null;
				});

				TryCatchThrow("Game Object Activations", delegate ()
				{
					skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
				});

				TryCatchThrow("Renderer Infos", delegate ()
				{
					skin.rendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marGanyuHuntress.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[10]
						},
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marGanyuBow.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[1]
						}
					};
				});

				TryCatchThrow("Mesh Replacements", delegate ()
				{
					skin.meshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\GanBackleaf.mesh"),
							renderer = renderers[10]
						},
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\Amos Bow.mesh"),
							renderer = renderers[1]
						}
					};
				});

				TryCatchThrow("Minion Skin Replacements", delegate ()
				{
					skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
				});

				TryCatchThrow("Projectile Ghost Replacements", delegate ()
				{
					skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
			}
			catch (Exception ex)
			{
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\"");
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
				UnnecessaryContent1Plugin.InstanceLogger.LogError(ex.InnerException);
			}
		}
		
		/// <summary>
		/// Adds NanakoSkin to EngiTurretBody, replacing the mesh and material of renderer 0 only.
		/// The skin name must stay "NanakoSkin" because the Engi skin looks it up by that exact
		/// string.
		/// </summary>
		private static void AddEngiTurretBodyNanakoSkinSkin()
		{
			const string bodyPrefabName = "EngiTurretBody"; const string skinName = "NanakoSkin";
			try
			{
				GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyPrefabName);
				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				GameObject model = modelLocator.modelTransform.gameObject;
				ModelSkinController skinController = model.GetComponent<ModelSkinController>();
				Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
				
				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				
				TryCatchThrow("Icon", delegate ()
				{
					skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\UnnecessaryContent1\\Icons\\NanakoSkinIcon.png");
				});
				
				skin.name = skinName;
				skin.nameToken = "ZENSATRA_SKIN_NANAKOSKIN_NAME";
				skin.rootObject = model;
				
				TryCatchThrow("Base Skins", delegate ()
				{
					skin.baseSkins = new SkinDef[]
					{
						skinController.skins[0]
					};
				});

				TryCatchThrow("Unlockable Name", delegate ()
				{
					skin.unlockableDef = null;
				});

				TryCatchThrow("Game Object Activations", delegate ()
				{
					skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
				});

				TryCatchThrow("Renderer Infos", delegate ()
				{
					skin.rendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marNanakoTurret.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[0]
						}
					};
				});

				TryCatchThrow("Mesh Replacements", delegate ()
				{
					skin.meshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\NanakoMesh6.mesh"),
							renderer = renderers[0]
						}
					};
				});

				TryCatchThrow("Minion Skin Replacements", delegate ()
				{
					skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
				});

				TryCatchThrow("Projectile Ghost Replacements", delegate ()
				{
					skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
			}
			catch (Exception ex)
			{
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\"");
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
				UnnecessaryContent1Plugin.InstanceLogger.LogError(ex.InnerException);
			}
		}
		
		/// <summary>
		/// Adds YuSkin to MercBody, giving renderers 3 and 4 the same material and a different mesh
		/// each.
		/// </summary>
		private static void AddMercBodyYuSkinSkin()
		{
			const string bodyPrefabName = "MercBody"; const string skinName = "YuSkin";
			try
			{
				GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyPrefabName);
				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				GameObject model = modelLocator.modelTransform.gameObject;
				ModelSkinController skinController = model.GetComponent<ModelSkinController>();
				Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
				
				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				
				TryCatchThrow("Icon", delegate ()
				{
					skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\UnnecessaryContent1\\Icons\\YuSkinIcon.png");
				});
				
				skin.name = skinName;
				skin.nameToken = "ZENSATRA_SKIN_YUSKIN_NAME";
				skin.rootObject = model;
				
				TryCatchThrow("Base Skins", delegate ()
				{
					skin.baseSkins = new SkinDef[]
					{
						skinController.skins[0]
					};
				});

				TryCatchThrow("Unlockable Name", delegate ()
				{
					skin.unlockableDef = null;
				});

				TryCatchThrow("Game Object Activations", delegate ()
				{
					skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
				});

				TryCatchThrow("Renderer Infos", delegate ()
				{
					skin.rendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marYuMerc.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[3]
						},
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marYuMerc.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[4]
						}
					};
				});

				TryCatchThrow("Mesh Replacements", delegate ()
				{
					skin.meshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\geo eyew_Mesh1.mesh"),
							renderer = renderers[3]
						},
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\Object03.mesh"),
							renderer = renderers[4]
						}
					};
				});

				TryCatchThrow("Minion Skin Replacements", delegate ()
				{
					skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
				});

				TryCatchThrow("Projectile Ghost Replacements", delegate ()
				{
					skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
			}
			catch (Exception ex)
			{
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\"");
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
				UnnecessaryContent1Plugin.InstanceLogger.LogError(ex.InnerException);
			}
		}
		
		/// <summary>
		/// Adds GanyuPaimonSkin as a second new Huntress skin; it reuses the bow material and mesh
		/// on renderer 1 and also changes renderer 11. Example: if Huntress started with 2 skins
		/// and GanyuSkin succeeded, GanyuSkin sits at index 2 and this one at index 3.
		/// </summary>
		private static void AddHuntressBodyGanyuPaimonSkinSkin()
		{
			const string bodyPrefabName = "HuntressBody"; const string skinName = "GanyuPaimonSkin";
			try
			{
				GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyPrefabName);
				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				GameObject model = modelLocator.modelTransform.gameObject;
				ModelSkinController skinController = model.GetComponent<ModelSkinController>();
				Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
				
				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

				TryCatchThrow("Icon", delegate ()
				{
					skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\UnnecessaryContent1\\Icons\\GanyuPaimonSkinIcon.png");
				});
				
				skin.name = skinName;
				skin.nameToken = "ZENSATRA_SKIN_GANYUPAIMONSKIN_NAME";
				skin.rootObject = model;
				
				TryCatchThrow("Base Skins", delegate ()
				{
					skin.baseSkins = new SkinDef[]
					{
						skinController.skins[0]
					};
				});

				TryCatchThrow("Unlockable Name", delegate ()
				{
					skin.unlockableDef = null;
				});

				TryCatchThrow("Game Object Activations", delegate ()
				{
					skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
				});

				TryCatchThrow("Renderer Infos", delegate ()
				{
					// Renderers 10 and 11 share one material, while renderer 1 keeps the bow
					// material used by GanyuSkin.
					skin.rendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marGanyuPaimHuntress.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[10]
						},
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marGanyuBow.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[1]
						},
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marGanyuPaimHuntress.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[11]
						}
					};
				});

				TryCatchThrow("Mesh Replacements", delegate ()
				{
					skin.meshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\GanBackleafPaim.mesh"),
							renderer = renderers[10]
						},
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\Amos Bow.mesh"),
							renderer = renderers[1]
						},
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\paimon mesh.mesh"),
							renderer = renderers[11]
						}
					};
				});

				TryCatchThrow("Minion Skin Replacements", delegate ()
				{
					skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
				});

				TryCatchThrow("Projectile Ghost Replacements", delegate ()
				{
					skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
			}
			catch (Exception ex)
			{
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\"");
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
				UnnecessaryContent1Plugin.InstanceLogger.LogError(ex.InnerException);
			}
		}
		
		/// <summary>
		/// Adds YukikoSkin to MageBody, replacing the meshes on renderers 7 and 6, which share one
		/// material.
		/// </summary>
		private static void AddMageBodyYukikoSkinSkin()
		{
			const string bodyPrefabName = "MageBody"; const string skinName = "YukikoSkin";
			try
			{
				GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyPrefabName);
				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				GameObject model = modelLocator.modelTransform.gameObject;
				ModelSkinController skinController = model.GetComponent<ModelSkinController>();
				Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
				
				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

				TryCatchThrow("Icon", delegate ()
				{
					skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\UnnecessaryContent1\\Icons\\YukikoSkinIcon.png");
				});
				
				skin.name = skinName;
				skin.nameToken = "ZENSATRA_SKIN_YUKIKOSKIN_NAME";
				skin.rootObject = model;
				
				TryCatchThrow("Base Skins", delegate ()
				{
					skin.baseSkins = new SkinDef[]
					{
						skinController.skins[0]
					};
				});

				TryCatchThrow("Unlockable Name", delegate ()
				{
					skin.unlockableDef = null;
				});

				TryCatchThrow("Game Object Activations", delegate ()
				{
					skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
				});

				TryCatchThrow("Renderer Infos", delegate ()
				{
					skin.rendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marYukikoArt.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[7]
						},
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marYukikoArt.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[6]
						}
					};
				});

				TryCatchThrow("Mesh Replacements", delegate ()
				{
					skin.meshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\m_bottoms.mesh"),
							renderer = renderers[7]
						},
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\m_skirt.mesh"),
							renderer = renderers[6]
						}
					};
				});

				TryCatchThrow("Minion Skin Replacements", delegate ()
				{
					skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
				});

				TryCatchThrow("Projectile Ghost Replacements", delegate ()
				{
					skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
			}
			catch (Exception ex)
			{
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\"");
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
				UnnecessaryContent1Plugin.InstanceLogger.LogError(ex.InnerException);
			}
		}
		
		/// <summary>
		/// Adds DojimaSkin to EngiBody, replacing renderer 4. It is the only skin here with a
		/// minion replacement, so it has to run after the turret skin has been added.
		/// </summary>
		private static void AddEngiBodyDojimaSkinSkin()
		{
			const string bodyPrefabName = "EngiBody"; const string skinName = "DojimaSkin";
			try
			{
				GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyPrefabName);
				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				GameObject model = modelLocator.modelTransform.gameObject;
				ModelSkinController skinController = model.GetComponent<ModelSkinController>();
				Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
				
				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
				
				TryCatchThrow("Icon", delegate ()
				{
					skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\UnnecessaryContent1\\Icons\\DojimaSkinIcon.png");
				});
				
				skin.name = skinName;
				skin.nameToken = "ZENSATRA_SKIN_DOJIMASKIN_NAME";
				skin.rootObject = model;
				
				TryCatchThrow("Base Skins", delegate ()
				{
					skin.baseSkins = new SkinDef[]
					{
						skinController.skins[0]
					};
				});

				TryCatchThrow("Unlockable Name", delegate ()
				{
					skin.unlockableDef = null;
				});

				TryCatchThrow("Game Object Activations", delegate ()
				{
					skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
				});

				TryCatchThrow("Renderer Infos", delegate ()
				{
					skin.rendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo
						{
							defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/marDojimaEngi.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[4]
						}
					};
				});

				TryCatchThrow("Mesh Replacements", delegate ()
				{
					skin.meshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement
						{
							mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\UnnecessaryContent1\\Meshes\\5_eye_1_0_0.mesh"),
							renderer = renderers[4]
						}
					};
				});

				TryCatchThrow("Minion Skin Replacements", delegate ()
				{
					// Gives EngiTurretBody minions the NanakoSkin while this skin is worn. First
					// throws InvalidOperationException when no skin has that name, for instance if
					// AddEngiTurretBodyNanakoSkinSkin failed; the error is wrapped as "Minion Skin
					// Replacements", and DojimaSkin is then not added at all.
					skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
					{
						new SkinDef.MinionSkinReplacement
						{
							minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),
							minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiTurretBody")).First((SkinDef s) => s.name == "NanakoSkin")
						}
					};
				});

				TryCatchThrow("Projectile Ghost Replacements", delegate ()
				{
					skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
				});

				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = skin;
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
			}
			catch (Exception ex)
			{
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\"");
				UnnecessaryContent1Plugin.InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
				UnnecessaryContent1Plugin.InstanceLogger.LogError(ex.InnerException);
			}
		}

		/// <summary>
		/// Runs one setup step and turns any exception into a new Exception whose message is the
		/// step label and whose InnerException is the original error, so the caller's log can name
		/// the failing section.
		/// </summary>
		private static void TryCatchThrow(string message, Action action)
        {
			try
			{
				// A null action is skipped without error.
				action?.Invoke();
			}
			catch (Exception ex)
			{
				// Rethrowing as a new exception changes its type to plain Exception; callers that
				// catch it must read InnerException for the original type and stack.
				throw new Exception(message, ex);
			}
		}
	}
}
