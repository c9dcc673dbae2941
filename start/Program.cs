using UnityEngine;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// The start: it does the engine's part. It registers the scenes, loads "Intro" and runs frames
/// while it reads commands from standard input, until input ends.
/// </summary>
public static class Program
{
	public static void Main ()
	{
		Scenes.Register();
		Engine.Boot("Intro");
		Run(Console.In);
	}

	/// <summary>
	/// One command a line; # starts a comment.
	///   hold FRAMES INPUT[=VALUE], ...  holds keys (by KeyCode name), buttons and axes, then lets go
	///   frames N | wait SECONDS          runs frames with nothing held
	///   touch X Y PHASE [DX DY]          one touch for one frame; screen pixels, 0 0 at the bottom left
	///   click X Y                        one click for one frame; screen pixels, 0 0 at the top left
	///   hover NAME                       the pointer is over that object from the next frame; no name: over none
	///   joysticks NAME, ...              the joystick names
	///   show                             the scene, the field with the score, and what OnGUI drew
	/// </summary>
	public static void Run (TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			string[] words = line.Split('#')[0].Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			string rest = string.Join(" ", words.Skip(1));
			switch (words[0])
			{
				case "hold":
					foreach (string held in string.Join(" ", words.Skip(2)).Split(','))
					{
						string[] nameValue = held.Split('=');
						Engine.Hold(nameValue[0].Trim(), nameValue.Length > 1 ? Number(nameValue[1]) : 1);
					}
					Engine.Step(int.Parse(words[1]));
					Engine.Release();
					break;
				case "frames":
					Engine.Step(int.Parse(rest));
					break;
				case "wait":
					Engine.Wait(Number(rest));
					break;
				case "touch":
					Engine.Touch(new Touch
					{
						position = new Vector2(Number(words[1]), Number(words[2])),
						phase = Enum.Parse<TouchPhase>(words[3]),
						deltaPosition = words.Length > 5 ? new Vector2(Number(words[4]), Number(words[5])) : new Vector2(0, 0)
					});
					Engine.Step(1);
					break;
				case "click":
					Engine.Click(Number(words[1]), Number(words[2]));
					Engine.Step(1);
					break;
				case "hover":
					Engine.Hover(rest);
					break;
				case "joysticks":
					Engine.Joysticks(rest.Split(',').Select(name => name.Trim()).ToArray());
					break;
				case "show":
					Console.Write(Show());
					break;
				default:
					Console.WriteLine("unknown command: " + line);
					break;
			}
		}
	}

	static float Number (string text) => float.Parse(text, CultureInfo.InvariantCulture);

	public static string Show ()
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine("scene " + Engine.scene + " at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s: "
			+ string.Join(", ", Engine.sceneObjects.Where(g => g.transform.parent == null).GroupBy(g => g.name).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)));
		if (Engine.scene == "Game")
		{
			for (int row = Manager.fieldH - 1; row >= 0; row--)
				text.AppendLine(new string(Enumerable.Range(0, Manager.fieldW).Select(column => Manager.field[column + row * Manager.fieldW] == 0 ? '.' : '#').ToArray()));
			text.AppendLine("score " + Manager.score + ", pieces " + Manager.piecesPlaced);
		}
		foreach ((string kind, string label, Rect rect) in Engine.drawn)
			text.AppendLine(kind + " \"" + label.Replace("\n", "\\n") + "\" at " + rect);
		return text.ToString();
	}
}
