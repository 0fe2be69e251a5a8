using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene as the host does, on a fresh engine, fresh singletons and a fresh prefs
/// file, and reads what a player would see.
/// </summary>
public static class Game
{
	public static StringWriter Log = new StringWriter();

	public static string Cloud { get { return Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "stubs", "cloud"); } }
	static string SourceFile([CallerFilePath] string path = null) { return path; }

	/// <summary>A copy of the books in a temp folder, each (old, new) pair of edits replaced in every sheet.</summary>
	public static string Books(params string[] edits)
	{
		var root = Path.Combine(Path.GetTempPath(), "swordfight-books-" + Guid.NewGuid());
		foreach (var file in Directory.GetFiles(Cloud, "*.csv", SearchOption.AllDirectories))
		{
			var copy = Path.Combine(root, Path.GetRelativePath(Cloud, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			var text = File.ReadAllText(file);
			for (int i = 0; i < edits.Length; i += 2) text = text.Replace(edits[i], edits[i + 1]);
			File.WriteAllText(copy, text);
		}
		return root;
	}

	public static string NewPrefsFile() { return Path.Combine(Path.GetTempPath(), "swordfight-test-" + Guid.NewGuid() + ".prefs"); }

	static void ResetStatic(Type type, string field, object value = null)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}

	/// <summary>Loads the scene (a new player unless prefsFile holds a saved game) and lets it load its books.</summary>
	public static void Start(string cloud = null, string prefsFile = null, float seconds = 1, int seed = 1)
	{
		EngineHost.Reset();
		ResetStatic(typeof(BraroLia.LANRIDOREventManager), "instance");
		ResetStatic(typeof(BraroLia.LANRIDORShop.LANRIDORShopBalance), "instance");
		ResetStatic(typeof(BraroLia.LANRIDORVariables), "instance");
		ResetStatic(typeof(BraroLia.Localization.LANRIDORLocalization), "instance");
		ResetStatic(typeof(EVLATO.GBNHZinit), "hasYoutube", false);
		ResetStatic(typeof(EVLATO.GBNHZinit), "hasCrosspromo", false);
		Heyzap.HZIncentivizedAd.noFill = false;
		UnityEngine.Random.InitState(seed);
		Log = new StringWriter();
		Console.SetOut(Log);
		Program.Start(cloud ?? Cloud, prefsFile ?? NewPrefsFile());
		EngineHost.Run(seconds);
	}

	public static void Wait(float seconds) { EngineHost.Run(seconds); }

	/// <summary>Taps the usable button of that name, then runs one frame; false when none was usable.</summary>
	public static bool Click(string name, int index = 0)
	{
		var taken = Program.Click(name, index);
		EngineHost.RunFrame();
		return taken;
	}

	public static GameObject Find(string name) { return Program.Find(name); }
	public static bool Shown(string name) { return Program.Find(name) != null; }
	public static string Text(string name) { var go = Program.Find(name); return go == null ? null : go.GetComponent<Text>().text; }
	public static float Fill(string name) { return Program.Find(name).GetComponent<Image>().fillAmount; }
	public static int Money { get { return MainManager.Instance.money; } }
}
