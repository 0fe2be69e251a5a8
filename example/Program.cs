/*
 * Runs the game as a console program. Main picks the prefs file and the cloud folder. Start
 * configures EngineHost and loads scene 0, which SceneBuilder.Build fills. A read loop then turns
 * each typed line into a pointer event, a key press or elapsed time. Click and Pointer find their
 * target by name among active scene objects and send events through ExecuteEvents, and each input
 * command then runs a frame so the handlers' effects appear. Show prints the visible state, and
 * PlayerPrefs is saved when the loop ends by quit or end of input.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host: Unity's part of the game. It sets the player settings, points the cloud at its books,
/// loads the scene and turns typed commands into taps, key presses and frames.
/// </summary>
public static class Program
{
	public const string BundleId = "com.example.swordfight";

	/// <summary>Player settings, the cloud books, the prefs file and the scene; the scene is loaded.</summary>
	public static void Start(string cloudFolder, string prefsFile)
	{
		// The settings, books path and prefs file are all assigned before LoadScene, so code that
		// runs while the scene loads already sees them.
		EngineHost.SetPlayerSettings(BundleId, "Lanridor", "Sword Fight", 1280, 720);
		EVLATO.LANRIDORCloud.LANRIDORCloud.booksPath = cloudFolder;
		EngineHost.PrefsFile = prefsFile;
		// Registers Build as the builder for scene index 0, the index the next line loads.
		EngineHost.RegisterScene(0, SceneBuilder.Build);
		EngineHost.LoadScene(0);
	}

	static string FindCloud()
	{
		// A non-empty SWORDFIGHT_CLOUD value is used as it is, without checking that the folder
		// exists.
		var env = Environment.GetEnvironmentVariable("SWORDFIGHT_CLOUD");
		if (!string.IsNullOrEmpty(env)) return env;
		// Walks up from the current directory, then from the app's base directory, and returns the
		// first stubs/cloud folder found under any ancestor.
		foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				if (Directory.Exists(Path.Combine(dir.FullName, "stubs", "cloud"))) return Path.Combine(dir.FullName, "stubs", "cloud");
		// With no match, the relative path is returned anyway.
		return Path.Combine("stubs", "cloud");
	}

	/// <summary>The GameObject of that name that can take the event now; index picks among several.</summary>
	public static GameObject Find(string name, int index = 0)
	{
		// The index counts only active matches in scene order, so index 1 is the second active
		// object of that name; the result is null if there are fewer.
		return EngineHost.SceneObjects().Where(g => g.activeInHierarchy && g.name == name).Skip(index).FirstOrDefault();
	}

	public static bool Click(string name, int index = 0)
	{
		// Unlike Find, this counts only buttons that are active, enabled and interactable, so the
		// index skips the Back buttons of hidden screens.
		var usable = EngineHost.SceneObjects().Select(g => g.GetComponent<Button>())
			.Where(b => b != null && b.isActiveAndEnabled && b.interactable && b.name == name).Skip(index).FirstOrDefault();
		// Returns false when no button matches; otherwise it returns whatever Execute reports
		// about a click handler taking the event.
		return usable != null && ExecuteEvents.Execute(usable.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	public static bool Pointer(string name, bool down)
	{
		// Uses Find, so there is no interactable check; this serves objects such as the Block
		// button, whose EventTrigger listens for pointer down and up rather than clicks.
		var go = Find(name);
		if (go == null) return false;
		var data = new PointerEventData(EventSystem.current);
		return down ? ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler) : ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
	}

	/// <summary>The active texts, bar fills, stat bars and usable buttons, one a line.</summary>
	public static string Show()
	{
		var lines = EngineHost.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g =>
		{
			var text = g.GetComponent<Text>();
			var image = g.GetComponent<Image>();
			var button = g.GetComponent<Button>();
			var bar = g.GetComponent<RectTransform>();
			// Each object yields up to four lines, with null for each case that doesn't apply. A
			// bar's width divided by 20 gives tenths of the 200-wide full bar that SceneBuilder
			// sets: a width of 140 prints 7/10.
			return new[] {
				text != null && text.isActiveAndEnabled && text.text != "" ? g.name + ": " + text.text : null,
				image != null && g.name.Contains("Fill") ? g.name + ": " + image.fillAmount.ToString("0.00") : null,
				bar != null && g.name.EndsWith("Bar") ? g.name + ": " + Mathf.RoundToInt(bar.sizeDelta.x / 20) + "/10" : null,
				button != null && button.isActiveAndEnabled && button.interactable ? "[" + g.name + "]" : null };
		});
		return string.Join(Environment.NewLine, lines.Where(l => l != null));
	}

	public static void Main(string[] args)
	{
		var prefs = Environment.GetEnvironmentVariable("SWORDFIGHT_PREFS");
		// Without the variable, prefs go to a file in the user's profile folder.
		if (string.IsNullOrEmpty(prefs)) prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".swordfight-prefs");
		Start(FindCloud(), prefs);
		Console.WriteLine("Commands: click NAME [N], press NAME, release NAME, key K, wait SECONDS, show, quit");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Splits into at most two parts, so a name with spaces such as Bloody Fred stays whole
			// in arg.
			var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			var arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "click":
					var space = arg.LastIndexOf(' ');
					int index = 0;
					// A trailing number after the last space is the index: "click Prev 1" targets
					// the second usable Prev. If it doesn't parse, TryParse leaves index at 0 and
					// the whole argument is the name.
					var indexed = space > 0 && int.TryParse(arg.Substring(space + 1), out index);
					if (!Click(indexed ? arg.Substring(0, space) : arg, index)) Console.WriteLine("No usable button " + arg);
					// A frame runs even when the click found no button.
					EngineHost.RunFrame();
					break;
				case "press":
				case "release":
					if (!Pointer(arg, words[0] == "press")) Console.WriteLine("Nothing takes that at " + arg);
					EngineHost.RunFrame();
					break;
				case "key":
					// Key names match case-insensitively; an unknown name still advances one
					// frame.
					if (Enum.TryParse<KeyCode>(arg, true, out var key)) EngineHost.PressKey(key);
					EngineHost.RunFrame();
					break;
				case "wait":
					// Invariant culture makes 0.5 parse the same in any locale; a missing or bad
					// number waits 1 second.
					EngineHost.Run(float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s) ? s : 1);
					break;
				case "show":
					Console.WriteLine(Show());
					break;
				case "quit":
					PlayerPrefs.Save();
					return;
				default:
					Console.WriteLine("Unknown command " + words[0]);
					break;
			}
		}
		// Reached at end of input, so prefs are saved just as with quit.
		PlayerPrefs.Save();
	}
}
