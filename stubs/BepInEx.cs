// A plain stand-in for the BepInEx mod loader, which can't be had here: the plug-in attribute, the
// plug-in base class and its logger, writing to the console.
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.GUID = GUID;
			this.Name = Name;
			this.Version = Version;
		}

		public string GUID { get; }
		public string Name { get; }
		public string Version { get; }
	}

	public abstract class BaseUnityPlugin : MonoBehaviour
	{
		protected BaseUnityPlugin()
		{
			Logger = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
		}

		protected Logging.ManualLogSource Logger { get; }
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource
	{
		public ManualLogSource(string sourceName)
		{
			SourceName = sourceName;
		}

		public string SourceName { get; }

		public void LogWarning(object data) => Console.WriteLine("[Warning:" + SourceName + "] " + data);

		public void LogError(object data) => Console.WriteLine("[Error  :" + SourceName + "] " + data);
	}
}
