/*
 * Register gives Engine one build action per scene name, and each load runs that action afresh to
 * create the scene's objects and set their fields. Intro makes an object with PlayIntroSound and a
 * LanguageManager filled from language files beside the program. Game makes off-scene prefabs for
 * the cube, the line destroyer and each piece shape, which Manager copies with Instantiate, along
 * with the Manager, its music, the settings screen and four letters.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;

/// <summary>
/// The scenes as the engine would load them from the scene files: their objects, components and
/// settings. Sounds are blank clips and skins blank placeholders.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Each shape is four rows of four characters, and the 1s form the piece its name gives.
	/// </summary>
	static readonly string[] T = { "0000", "0100", "1110", "0000" };
	static readonly string[] S = { "0000", "0110", "1100", "0000" };
	static readonly string[] Z = { "0000", "1100", "0110", "0000" };
	static readonly string[] L = { "0000", "0010", "1110", "0000" };
	static readonly string[] J = { "0000", "1000", "1110", "0000" };
	static readonly string[] I = { "0000", "1111", "0000", "0000" };
	static readonly string[] O = { "0000", "0110", "0110", "0000" };

	public static void Register ()
	{
		Engine.Register("Intro", Intro);
		Engine.Register("Game", Game);
		Engine.Register("About", () => new GameObject("About").AddComponent<GUIAbout>());
	}

	/// <summary>
	/// A mono clip at 44100 Hz with 44100 times seconds samples, so its length comes back as the
	/// seconds given: 0.2 gives 8820 samples and 0.2 s.
	/// </summary>
	static AudioClip Clip (string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

	static void Intro ()
	{
		GameObject intro = new GameObject("Intro");
		intro.AddComponent<AudioSource>().clip = Clip("intro", 2);
		PlayIntroSound sound = intro.AddComponent<PlayIntroSound>();
		sound.skinrest = new GUISkin();
		sound.CustomText = new GUIStyle();
		sound.appStore = AppStore.WebSite;
		LanguageManager languages = new GameObject("Languages").AddComponent<LanguageManager>();
		// One text file per name in LanguageManager.langNames, read from the Languages folder
		// beside the program; a missing file throws out of the scene build.
		languages.langFiles = LanguageManager.langNames
			.Select(name => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Languages", name + ".txt"))) { name = name })
			.ToArray();
	}

	static void Game ()
	{
		// The tag is copied to each cube Instantiate makes from this prefab, and that is how
		// Manager finds placed cubes.
		GameObject cube = Engine.Prefab("Cube");
		cube.tag = "Cube";
		LineDestroyer line = Engine.Prefab("LineDestroyer").AddComponent<LineDestroyer>();
		line.slideLimit = -2;
		line.lineSpeed = 10;
		line.fallSpeed = 5;
		line.rotSpeed = 200;

		GameObject manager = new GameObject("Manager");
		manager.AddComponent<AudioSource>();
		Manager game = manager.AddComponent<Manager>();
		// Manager picks from these arrays with Random.Range, and the engine's fixed seed makes the
		// order of each array decide which shapes a run deals.
		game.classicBlocks = new[] { I, O, T, S, Z, L, J }.Select(m => Piece(m, cube)).ToArray();
		game.blocks = new[] { L, T, S, J, Z, I, O }.Select(m => Piece(m, cube)).ToArray();
		game.lineDestroyer = line.gameObject;
		game.stack = Clip("stack", 0.2f);
		game.music = new GameObject("Music").AddComponent<AudioSource>();
		game.music.clip = Clip("music", 60);
		game.music.loop = true;
		game.settings = new GameObject("Settings").AddComponent<GUISettingss>();
		game.settings.skintop = game.settings.skinmiddle = game.settings.skinbottom = game.settings.skinrest = new GUISkin();
		game.settings.skinFlags = Enumerable.Range(0, 12).Select(i => new GUISkin()).ToArray();
		// It starts disabled, so the frame loop neither starts it nor calls its OnGUI until
		// Manager.Update enables it on Escape.
		game.settings.enabled = false;

		for (int i = 0; i < 4; i++)
		{
			GameObject letter = new GameObject("PLAY".Substring(i, 1));
			letter.transform.position = new Vector3(i + 4, Manager.fieldH + 1, 0);
			letter.AddComponent<MeshRenderer>().materials = new[] { new Material { color = new Color(0.5f, 0.5f, 0.5f) } };
			letter.AddComponent<LetterAnimation>();
		}
	}

	static GameObject Piece (string[] matrix, GameObject cube)
	{
		GameObject piece = Engine.Prefab("Block");
		piece.AddComponent<AudioSource>();
		Block block = piece.AddComponent<Block>();
		block.matrix = matrix;
		block.cube = cube;
		block.rotator = Engine.Prefab("Rotator");
		// Copy points the rotator field of each instantiated piece at that piece's own rotator
		// child, while cube lies outside the piece, so every copy keeps the shared prefab.
		block.rotator.transform.parent = piece.transform;
		block.rotate = Clip("rotate", 0.1f);
		block.slide = Clip("slide", 0.1f);
		block.drop = Clip("drop", 0.3f);
		block.blocked = Clip("blocked", 0.2f);
		return piece;
	}
}
