using Example;
using RoR2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
			BodyCatalog.availability = new ResourceAvailability();
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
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

		private static SkinDef[] Skins(string bodyName) => BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(bodyName));

		[Fact]
		public void SkinsLandOnTheirBodiesWhenTheCatalogIsReady()
		{
			GameObject[] bodies = Program.CreateBodies();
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
				Assert.Same(skins, Skins(body.name));
				Assert.Equal(body.name + "Default", skins[0].name);
				Assert.Equal(expected.Where(e => e.body == body.name).Select(e => e.skin), skins.Skip(1).Select(s => s.name));
				Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
				foreach (SkinDef skin in skins.Skip(1))
				{
					IEnumerable<Renderer> expectedRenderers = expected.Single(e => e.skin == skin.name).renderers.Select(i => renderers[i]);
					Assert.Same(model, skin.rootObject);
					Assert.Equal(new[] { skins[0] }, skin.baseSkins);
					Assert.Equal(expectedRenderers, skin.rendererInfos.Select(r => r.renderer));
					Assert.Equal(expectedRenderers, skin.meshReplacements.Select(m => m.renderer));
					Assert.All(skin.rendererInfos, r => Assert.Equal("Hopoo Games/Deferred/Standard", r.defaultMaterial.shader.name));
					Assert.All(skin.meshReplacements, m => Assert.NotNull(m.mesh));
					Assert.NotNull(skin.icon);
				}
			}
			SkinDef.MinionSkinReplacement minion = Assert.Single(Skins("EngiBody")[1].minionSkinReplacements);
			Assert.Same(BodyCatalog.FindBodyPrefab("EngiTurretBody"), minion.minionBodyPrefab);
			Assert.Same(Skins("EngiTurretBody")[1], minion.minionSkin);
		}

		[Fact]
		public void LanguageGivesTheSkinsTheirDisplayNamesAfterLoadingItsStrings()
		{
			Run(Program.CreateBodies());
			Language language = Program.LoadLanguage();

			var displayNames = BodyCatalog.skins.SelectMany(skins => skins.Skip(1)).ToDictionary(s => s.name, s => language.GetLocalizedStringByToken(s.nameToken));
			Assert.Equal(new Dictionary<string, string>
			{
				["NaotoSkin"] = "Naoto",
				["GanyuSkin"] = "Ganyu",
				["NanakoSkin"] = "NanakoTurret",
				["YuSkin"] = "Mercenaryu",
				["GanyuPaimonSkin"] = "GanyuPaimon",
				["YukikoSkin"] = "Amagificer",
				["DojimaSkin"] = "Enjima"
			}, displayNames);
		}
	}
}
