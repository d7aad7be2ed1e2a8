/*
 * Runs the game from text commands. Main registers the scenes and loads the first one. It then
 * passes each non-blank line, taken from the arguments or else read from standard input as it
 * arrives, to Run, which dispatches on the first word. Commands set fake mouse, key and touch
 * input, change widgets found by name, load scenes or advance frames through Host. The touches
 * list and the last printed chat persist across commands, so touch phases and chat changes carry
 * over.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The example host: starts the game in its first scene and runs commands from the arguments or,
/// with none, from standard input, one a line. It prints the chat whenever it changes.
/// </summary>
public static class Program
{
	/// <summary>
	/// The chat as last printed; Chat prints only when the current text differs from it.
	/// </summary>
	static string chat = string.Empty;
	/// <summary>
	/// Touches held between commands, one per finger id; "touch" replaces a finger's entry and
	/// "frames" ages the phases.
	/// </summary>
	static List<Touch> touches = new List<Touch>();

	public static void Main(string[] args)
	{
		Scenes.Register();
		Application.LoadLevel(Scenes.First);
		// Each argument is a whole command, so a command with spaces must be passed as one quoted
		// argument.
		foreach (string line in args.Length > 0 ? args : Lines())
		{
			if (line.Trim() != string.Empty)
			{
				Run(line.Trim().Split(' '));
			}
		}
	}

	static IEnumerable<string> Lines()
	{
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			yield return line;
		}
	}

	static void Run(string[] words)
	{
		// Everything after the command word, so object names with spaces such as Main Camera still
		// work; a lone word gives an empty string.
		string rest = string.Join(" ", words, 1, words.Length - 1);
		switch (words[0])
		{
			case "frames":
				for (int i = int.Parse(words[1]); i > 0; i--)
				{
					Host.Frame();
					Chat();
					// A touch is reported as begun, moved or ended in one frame only.
					touches.RemoveAll(t => t.phase == TouchPhase.Ended);
					// After each frame every remaining touch is rebuilt as Stationary, so a Began
					// or Moved phase reaches the game for one frame only, and an Ended one is
					// dropped just before this.
					touches = touches.ConvertAll(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary });
					Input.touches = touches.ToArray();
				}
				break;
			case "click":
				// When the name isn't found, go and target are null and no branch below matches,
				// so only the not-found line prints.
				GameObject go = Find(rest);
				Selectable target = go ? go.GetComponent<Selectable>() : null;
				if (go && !(target is Button || target is Toggle))
				{
					Console.WriteLine("not a button or toggle: " + rest);
				}
				else if (target && !target.interactable)
				{
					Console.WriteLine("not interactable: " + rest);
				}
				else if (target is Toggle toggle)
				{
					// Flipping isOn fires the toggle's listeners, such as the pairing that
					// Scenes.Group adds.
					toggle.isOn = !toggle.isOn;
				}
				else if (target is Button clicked)
				{
					// A clicked button stays selected, as in the engine.
					EventSystem.current.currentSelectedGameObject = go;
					clicked.onClick.Invoke();
				}
				break;
			case "type":
				go = Find(words[1]);
				if (go)
				{
					go.GetComponent<InputField>().text = string.Join(" ", words, 2, words.Length - 2);
				}
				break;
			case "set":
				go = Find(words[1]);
				if (go)
				{
					go.GetComponent<Slider>().value = Number(words[2]);
				}
				break;
			case "mouse":
				Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
				int button = words.Length > 4 ? int.Parse(words[4]) : 0;
				if (words[3] == "down")
				{
					// A press outside the selected button deselects it, as in the engine.
					EventSystem.current.currentSelectedGameObject = null;
					Input.PressMouse(button);
				}
				else
				{
					Input.ReleaseMouse(button);
				}
				break;
			case "touch":
				// For example "touch 0 120 300 began"; the phase name is matched ignoring case.
				Touch touch = new Touch { fingerId = int.Parse(words[1]), position = new Vector2(Number(words[2]), Number(words[3])), phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), words[4], true) };
				if (touch.phase == TouchPhase.Began)
				{
					EventSystem.current.currentSelectedGameObject = null;
				}
				touches.RemoveAll(t => t.fingerId == touch.fingerId);
				touches.Add(touch);
				Input.touches = touches.ToArray();
				break;
			case "key":
				Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words[2] == "down");
				break;
			case "show":
				go = Find(rest);
				if (go)
				{
					Show(go.transform);
				}
				break;
			case "load":
				Application.LoadLevel(rest);
				break;
			case "editor":
				// The rest of the session runs as in the engine's editor: keyboard and mouse.
				Application.isEditor = true;
				Application.platform = RuntimePlatform.LinuxEditor;
				break;
			case "scene":
				Console.WriteLine("scene: " + Application.loadedLevelName);
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
	}

	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (!go)
		{
			Console.WriteLine("not found: " + name);
		}
		return go;
	}

	/// <summary>
	/// Invariant culture, so 0.5 parses the same whatever the machine's locale.
	/// </summary>
	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Prints the active part of the hierarchy under t, depth first; an inactive object hides its
	/// whole subtree.
	/// </summary>
	static void Show(Transform t)
	{
		if (!t.gameObject.activeInHierarchy)
		{
			return;
		}
		Text text = t.GetComponent<Text>();
		Toggle toggle = t.GetComponent<Toggle>();
		Slider slider = t.GetComponent<Slider>();
		// A Text wins over a Toggle, and a Toggle over a Slider; an object with none prints
		// nothing, but its children are still visited.
		string shown = text ? text.text.Replace("\n", " | ") : toggle ? (toggle.isOn ? "on" : "off") : slider ? slider.value.ToString(CultureInfo.InvariantCulture) : string.Empty;
		if (shown != string.Empty)
		{
			// Btn gives each button a child named Text, so a caption is reported under the
			// button's name.
			Console.WriteLine((t.name == "Text" ? t.parent.name : t.name) + ": " + shown);
		}
		for (int i = 0; i < t.childCount; i++)
		{
			Show(t.GetChild(i));
		}
	}

	static void Chat()
	{
		GameObject go = GameObject.Find("DebugChat");
		Text text = go ? go.GetComponentInChildren<Text>() : null;
		// Without a DebugChat object or a Text under it, the old chat is kept and nothing prints;
		// trailing newlines are dropped before comparing.
		string now = text ? text.text.TrimEnd('\n') : chat;
		if (now != chat)
		{
			chat = now;
			Console.WriteLine("chat: " + chat.Replace("\n", " | "));
		}
	}
}
