/*
 * Assembles a scene by hand for a Game component and then drives it from standard input. Build
 * wires in inactive block prefabs, three city objects (only the day one shown), skybox materials,
 * fog colours, text meshes and a camera pivot. Each input line becomes a tap, an Escape press or a
 * run of frames through Do. After each line, Main prints the score texts, a game-over marker, the
 * sound state and the shown city's name.
 */
using UnityEngine;

using System;
using System.Linq;

// Plays Unity's part: builds the scene, feeds typed taps and keys, runs frames.
public static class Example {
	public static Game Build()
	{
		// Clear also zeroes Time.time and HasQuit, so every Build, one per test, starts from an
		// empty scene.
		Scene.Clear();
		var game = new GameObject("Game").AddComponent<Game>();
		game.BlockPrefab = Prefab("DayBlock");
		game.NightBlock = Prefab("NightBlock");
		game.ColorfulBlock = Prefab("ColorfulBlock");
		game.DefaultCity = City("DayCity");
		game.NightCity = City("NightCity");
		game.ColorfulCity = City("ColorfulCity");
		game.NightCity.SetActive(false);
		game.ColorfulCity.SetActive(false);
		RenderSettings.skybox = game.DefaultMaterial = new Material();
		game.NightMaterial = new Material();
		game.ColorfulMaterial = new Material();
		RenderSettings.fogColor = game.FogColorDefault = new Color(1, 1, 1);
		game.FogColorNight = new Color(0, 0, 0);
		game.ScoreText = new GameObject("Score").AddComponent<TextMesh>();
		game.HiScoreText = new GameObject("HiScore").AddComponent<TextMesh>();
		game.GameOverText = new GameObject("GameOver");
		game.UICamera = new GameObject("UICamera");
		game.SoundIcon = new GameObject("SoundIcon");
		game.Music = game.SoundIcon.AddComponent<AudioSource>();
		var pivot = new GameObject("Pivot");
		pivot.transform.position = new Vector3(0, 1, 0);
		Camera.main = pivot.AddComponent<Camera>();
		game.Pivot = pivot.transform;
		return game;
	}

	static GameObject Prefab(string name)
	{
		var prefab = new GameObject(name);
		prefab.AddComponent<Rigidbody>();
		prefab.AddComponent<Block>();
		// Kept inactive so Scene.Frame neither starts its Block nor moves it, while the copies
		// Instantiate makes come out active.
		prefab.SetActive(false);
		return prefab;
	}

	static GameObject City(string name)
	{
		return new GameObject(name).AddComponent<Rotate>().gameObject;
	}

	public static GameObject ShownCity()
	{
		// Single throws unless exactly one active object carries Rotate; Build leaves just the day
		// city active.
		return Scene.Objects.Single(o => o.activeSelf && o.GetComponent<Rotate>() != null);
	}

	public static void Do(string command)
	{
		// A bare tap becomes "tap 540 960", the screen centre.
		if (command == "tap") command += " " + Screen.width / 2 + " " + Screen.height / 2;
		var words = command.Split(' ');
		if (words[0] == "tap") Scene.Tap(float.Parse(words[1]), float.Parse(words[2]));
		if (words[0] == "esc") Scene.Press(KeyCode.Escape);
		// Seconds become frames at 60 a second, and the loop rounds a fractional count up, so
		// "wait 2.51" runs 151 frames; every other command runs one frame, in which its input is
		// seen and then cleared.
		var frames = words[0] == "wait" ? float.Parse(words[1]) * 60 : 1;
		for (int i = 0; i < frames; i++) Scene.Frame();
	}

	static void Main()
	{
		var game = Build();
		string line;
		while (!Scene.HasQuit && (line = Console.ReadLine()) != null)
		{
			Do(line);
			Console.WriteLine(game.ScoreText.text + "  " + game.HiScoreText.text + (game.GameOverText.activeSelf ? "  GAME OVER" : "") + "  sound " + (game.SoundIcon.activeSelf ? "on" : "off") + "  " + ShownCity().name);
		}
	}
}
