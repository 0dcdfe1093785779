// The host's part: what the Unity player does around the game. It loads the start object from Resources, then runs the
// frame loop, feeding each frame the input script's events for it. Written for this project; not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Host
{
	// One line of an input script: "<frame> <event> <args>".
	public struct InputEvent
	{
		public int frame;
		public string kind;
		public string[] args;
	}

	public static List<InputEvent> ParseScript(IEnumerable<string> lines)
	{
		List<InputEvent> events = new List<InputEvent>();
		foreach (string raw in lines)
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2)
			{
				throw new FormatException("input script: a line is '<frame> <event> <args>': " + line);
			}
			events.Add(new InputEvent { frame = int.Parse(parts[0], CultureInfo.InvariantCulture), kind = parts[1].ToLowerInvariant(), args = parts[2..] });
		}
		return events;
	}

	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static void Apply(InputEvent e)
	{
		switch (e.kind)
		{
			case "tap":
				Input.SimulateTap(F(e.args[0]), F(e.args[1]));
				break;
			case "down":
				Input.SimulateDown(F(e.args[0]), F(e.args[1]));
				break;
			case "move":
				Input.SimulateMove(F(e.args[0]), F(e.args[1]));
				break;
			case "up":
				Input.SimulateUp(F(e.args[0]), F(e.args[1]));
				break;
			case "touches":
				Input.SimulateExtraTouches(int.Parse(e.args[0], CultureInfo.InvariantCulture) - 1);
				break;
			case "key":
				Input.SimulateKey((KeyCode)Enum.Parse(typeof(KeyCode), e.args[0], true));
				break;
			case "axis":
				Input.SimulateAxis(e.args[0], F(e.args[1]));
				break;
			case "quit":
				PlayerLoop.quitRequested = true;
				break;
			default:
				throw new FormatException("input script: unknown event " + e.kind);
		}
	}

	// Runs frames 1..frames, each with its events, and prints what the game copies to the clipboard; stops early when
	// the game quits. Returns the frames run.
	public static int Run(int frames, List<InputEvent> events)
	{
		int frame = 0;
		string clipboard = GUIUtility.systemCopyBuffer;
		while (frame < frames && !PlayerLoop.quitRequested)
		{
			frame++;
			foreach (InputEvent e in events)
			{
				if (e.frame == frame)
				{
					Apply(e);
				}
			}
			if (PlayerLoop.quitRequested)
			{
				break;
			}
			PlayerLoop.RunFrame();
			if (GUIUtility.systemCopyBuffer != clipboard)
			{
				clipboard = GUIUtility.systemCopyBuffer;
				Console.WriteLine("[" + Time.frameCount + "] Clipboard: " + clipboard);
			}
		}
		return frame;
	}

	// Loads the start prefab and puts a copy of it in the scene, as the player loads the first scene.
	public static GameObject Start(string startName)
	{
		// The game's scripts, whose components the start prefab names.
		System.Runtime.CompilerServices.RuntimeHelpers.RunModuleConstructor(typeof(Main).Module.ModuleHandle);
		GameObject prefab = Resources.Load(startName) as GameObject;
		if (prefab == null)
		{
			throw new FileNotFoundException("no start prefab " + startName + " under " + Resources.root);
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		return go;
	}
}
