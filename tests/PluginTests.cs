/*
 * Runs the plug-in through the example's host steps and checks what lands in the body catalog: the
 * skins on each body, their renderers, meshes, icons and minion links, their display names, the
 * warnings logged when a body is missing or has too few renderers, and that SkinDef's Awake runs
 * again afterwards. Each test goes through Run, then reads the catalog through AddedSkins and
 * Skins.
 */
using Example;
using RoR2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The plug-in, the catalog and the hooks are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UnnecessaryContent1.Tests
{
	public class PluginTests
	{
		// Loads the plug-in and starts the game on these bodies, as the example does; returns what
		// the plug-in logged.
		private static string Run(GameObject[] bodies)
		{
			// A new instance drops callbacks queued by an earlier test, so StartGame's
			// MakeAvailable runs only those queued during this test.
			BodyCatalog.availability = new ResourceAvailability();
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			// The plug-in's logger writes to Console, so this captures everything logged during
			// load and start; the finally block restores the console even if either step throws.
			Console.SetOut(log);
			try
			{
				Program.LoadPlugin();
				Program.StartGame(bodies);
			}
			finally
			{
				Console.SetOut(console);
			}
			return log.ToString();
		}

		private static readonly Dictionary<string, string> DisplayNames = new Dictionary<string, string>
		{
			["NaotoSkin"] = "Naoto",
			["GanyuSkin"] = "Ganyu",
			["NanakoSkin"] = "NanakoTurret",
			["YuSkin"] = "Mercenaryu",
			["GanyuPaimonSkin"] = "GanyuPaimon",
			["YukikoSkin"] = "Amagificer",
			["DojimaSkin"] = "Enjima"
		};

		/// <summary>
		/// Index 0 on every body is the default skin from CreateBody, so skipping one leaves only
		/// the skins added later.
		/// </summary>
		private static IEnumerable<SkinDef> AddedSkins() => BodyCatalog.skins.SelectMany(skins => skins.Skip(1));

		private static SkinDef[] Skins(string bodyName) => BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(bodyName));

		[Fact]
		public void SkinsLandOnTheirBodiesWhenTheCatalogIsReady()
		{
			GameObject[] bodies = Program.CreateBodies();
			// An empty log means no warning or error was written for any of the six bodies.
			Assert.Equal("", Run(bodies));

			var expected = new (string body, string skin, int[] renderers)[]
			{
				("CommandoBody", "NaotoSkin", new[] { 6, 3, 0 }),
				("HuntressBody", "GanyuSkin", new[] { 10, 1 }),
				("HuntressBody", "GanyuPaimonSkin", new[] { 10, 1, 11 }),
				("EngiTurretBody", "NanakoSkin", new[] { 0 }),
				("MercBody", "YuSkin", new[] { 3, 4 }),
				("MageBody", "YukikoSkin", new[] { 7, 6 }),
				("EngiBody", "DojimaSkin", new[] { 4 })
			};
			foreach (GameObject body in bodies)
			{
				GameObject model = body.GetComponent<ModelLocator>().modelTransform.gameObject;
				SkinDef[] skins = model.GetComponent<ModelSkinController>().skins;
				// The catalog and the skin controller must share one array object, not hold
				// separate copies.
				Assert.Same(skins, Skins(body.name));
				Assert.Equal(body.name + "Default", skins[0].name);
				Assert.Equal(expected.Where(e => e.body == body.name).Select(e => e.skin), skins.Skip(1).Select(s => s.name));
				// Children are collected depth first, so index i is the renderer on "Mesh" + i;
				// NaotoSkin's { 6, 3, 0 } means CommandoBodyMesh6, Mesh3, Mesh0, in that order.
				Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
				foreach (SkinDef skin in skins.Skip(1))
				{
					IEnumerable<Renderer> expectedRenderers = expected.Single(e => e.skin == skin.name).renderers.Select(i => renderers[i]);
					Assert.Same(model, skin.rootObject);
					// Each added skin has exactly one base skin, its body's default.
					Assert.Equal(new[] { skins[0] }, skin.baseSkins);
					Assert.Equal(expectedRenderers, skin.rendererInfos.Select(r => r.renderer));
					Assert.Equal(expectedRenderers, skin.meshReplacements.Select(m => m.renderer));
					Assert.All(skin.rendererInfos, r => Assert.Equal("Hopoo Games/Deferred/Standard", r.defaultMaterial.shader.name));
					Assert.All(skin.meshReplacements, m => Assert.NotNull(m.mesh));
					Assert.NotNull(skin.icon);
				}
			}
			// The Engineer skin's single minion entry must name the turret prefab and the turret's
			// added skin.
			SkinDef.MinionSkinReplacement minion = Assert.Single(Skins("EngiBody")[1].minionSkinReplacements);
			Assert.Same(BodyCatalog.FindBodyPrefab("EngiTurretBody"), minion.minionBodyPrefab);
			Assert.Same(Skins("EngiTurretBody")[1], minion.minionSkin);
		}

		[Fact]
		public void LanguageGivesTheSkinsTheirDisplayNamesAfterLoadingItsStrings()
		{
			Run(Program.CreateBodies());
			Language language = Program.LoadLanguage();

			// LoadStrings replaces the table, so these tokens resolve only if their strings are
			// set during or after the load; a missing token would come back as itself.
			Assert.Equal(DisplayNames, AddedSkins().ToDictionary(s => s.name, s => language.GetLocalizedStringByToken(s.nameToken)));
		}

		// A body left out, or given fewer renderers than the plug-in's indices need.
		[Theory]
		[InlineData("MageBody", 0, new[] { "YukikoSkin" },
			"[Warning:UnnecessaryContent1] Failed to add \"YukikoSkin\" skin to \"MageBody\"\n")]
		[InlineData("HuntressBody", 2, new[] { "GanyuSkin", "GanyuPaimonSkin" },
			"[Warning:UnnecessaryContent1] Failed to add \"GanyuSkin\" skin to \"HuntressBody\"\n[Warning:UnnecessaryContent1] Field causing issue: Renderer Infos\n[Error  :UnnecessaryContent1] System.IndexOutOfRangeException")]
		[InlineData("EngiTurretBody", 0, new[] { "NanakoSkin", "DojimaSkin" },
			"[Warning:UnnecessaryContent1] Failed to add \"DojimaSkin\" skin to \"EngiBody\"\n[Warning:UnnecessaryContent1] Field causing issue: Minion Skin Replacements\n")]
		public void FailedSkinIsLoggedAndSkippedAndTheRestLand(string bodyName, int rendererCount, string[] failedSkins, string logged)
		{
			// With a count of 0 the body is left out; otherwise it returns with too few renderers,
			// for example 2 on the Huntress where index 10 is needed.
			List<GameObject> bodies = Program.CreateBodies().Where(b => b.name != bodyName).ToList();
			if (rendererCount > 0)
				bodies.Add(Program.CreateBody(bodyName, rendererCount));

			// Contains, because the log may go on past the listed text, such as the exception's
			// message.
			Assert.Contains(logged, Run(bodies.ToArray()));
			// Sorting both sides compares only which skins landed, not their order.
			Assert.Equal(DisplayNames.Keys.Except(failedSkins).OrderBy(n => n), AddedSkins().Select(s => s.name).OrderBy(n => n));
		}

		[Fact]
		public void SkinDefAwakeIsHookedOutOnlyWhileTheSkinsAreBuilt()
		{
			// Their Awake would throw on the half-built skins, yet all seven are built.
			Assert.Equal("", Run(Program.CreateBodies()));
			// Seven is the number of entries in DisplayNames.
			Assert.Equal(7, AddedSkins().Count());

			// Once the plug-in is done, a new SkinDef runs the game's Awake again.
			Exception awake = Assert.Throws<TargetInvocationException>(() => ScriptableObject.CreateInstance<SkinDef>());
			Assert.IsType<NullReferenceException>(awake.InnerException);
		}
	}
}
