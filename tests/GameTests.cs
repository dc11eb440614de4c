/*
 * Exercises the game through Example, with a fresh scene from Build for each test, since xUnit
 * makes a new class instance per test. The tests share static state that Scene.Clear does not
 * reset, namely PlayerPrefs, the random generator and the event dispatcher. For that reason
 * parallel runs are turned off, hi-score tests set their own saved value, and any added handlers
 * are removed again. Each test advances time with fixed waits and taps, then asserts texts,
 * positions and block counts at those moments.
 */
using UnityEngine;

using RUI.DirectorFramework;
using System;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	Game game = Example.Build();

	static GameObject[] Blocks()
	{
		// Inactive prefabs are left out, so only blocks placed in the scene count, in creation
		// order.
		return Scene.Objects.Where(o => o.activeSelf && o.GetComponent<Block>() != null).ToArray();
	}

	[Fact]
	public void NewGameShowsScoreZeroTheSavedHiScoreAndTheThemeDrawn()
	{
		PlayerPrefs.SetInt("hiscore", 7);
		// Set before the first frame, in which Start runs, so the theme draw is repeatable; seed 2
		// is expected to give the colourful theme.
		UnityEngine.Random.seed = 2;
		Scene.Frame();
		Assert.Equal("Score: 0", game.ScoreText.text);
		Assert.Equal("HiScore: 7", game.HiScoreText.text);
		Assert.Same(game.ColorfulCity, Example.ShownCity());
		Assert.Same(game.ColorfulMaterial, RenderSettings.skybox);
		Assert.Equal(game.FogColorNight, RenderSettings.fogColor);
		Assert.False(game.GameOverText.activeSelf);
		Assert.Equal(new[] { 1.15f, 4f }, Blocks().Select(b => b.transform.position.y));
	}

	[Fact]
	public void TapDropsTheSwingingBlockOntoTheTowerAndScores()
	{
		PlayerPrefs.SetInt("hiscore", 0);
		Example.Do("wait 1.55");
		var block = Blocks()[1];
		// The block is expected to swing with x = 2 sin(2t), 3 units above the pivot.
		Assert.Equal(Mathf.Sin(Time.time * 2) * 2, block.transform.position.x);
		Assert.Equal(game.Pivot.position.y + 3, block.transform.position.y);
		Example.Do("tap");
		Assert.Equal("Score: 1", game.ScoreText.text);
		Assert.Equal("HiScore: 1", game.HiScoreText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("hiscore", 0));
		Example.Do("wait 0.98");
		Assert.Equal(2.15, block.transform.position.y, 3);
		Assert.Equal(2, Blocks().Length);
		Example.Do("wait 0.05");
		Assert.Equal(3, Blocks().Length);
		Example.Do("wait 1.5");
		Assert.Equal(block.transform.position.y, game.Pivot.position.y);
	}

	[Fact]
	public void AScoreBelowTheHiScoreLeavesItAsSaved()
	{
		PlayerPrefs.SetInt("hiscore", 5);
		Example.Do("wait 1.55");
		Example.Do("tap");
		Assert.Equal("HiScore: 5", game.HiScoreText.text);
		Assert.Equal(5, PlayerPrefs.GetInt("hiscore", 0));
	}

	[Fact]
	public void ADropThatMissesTheTowerEndsTheGame()
	{
		var heard = false;
		Action<EventArgs> onGameOver = e => heard = true;
		EventDispatcher.Instance.AddEventHandler("gameOver", onGameOver);
		Example.Do("wait 0.78");
		Example.Do("tap");
		Example.Do("wait 1");
		// Removed before the asserts so the shared dispatcher keeps no handler from this test.
		EventDispatcher.Instance.RemoveEventHandler("gameOver", onGameOver);
		Assert.True(game.GameOverText.activeSelf);
		Assert.True(game.UICamera.activeSelf);
		Assert.True(heard);
	}

	[Fact]
	public void GameOverScreenTogglesTheMusicAndOnceTheCameraIsDownStartsANewGameWithoutTheOldTower()
	{
		Example.Do("wait 1.55");
		Example.Do("tap");
		Example.Do("wait 2.35");
		Example.Do("tap");
		Example.Do("wait 1");
		Example.Do("tap");
		Assert.True(game.GameOverText.activeSelf);
		Example.Do("wait 1");
		// A tap near the corner, away from the centre, is expected to toggle the music without
		// starting a new game.
		Example.Do("tap 10 10");
		Assert.Equal(0, game.Music.volume);
		Assert.False(game.SoundIcon.activeSelf);
		Assert.True(game.GameOverText.activeSelf);
		Example.Do("tap 10 10");
		Assert.Equal(1, game.Music.volume);
		Assert.True(game.SoundIcon.activeSelf);
		Example.Do("tap");
		Assert.False(game.GameOverText.activeSelf);
		Assert.Equal(2, Blocks().Length);
	}

	[Fact]
	public void EscapeQuits()
	{
		Example.Do("esc");
		Assert.True(Scene.HasQuit);
	}

	[Fact]
	public void RotateTurnsTenDegreesASecondAboutY()
	{
		Example.Do("wait 1");
		var city = Example.ShownCity().transform;
		var y = city.eulerAngles.y;
		Example.Do("wait 1");
		// Compared to three decimals so float rounding in the turn does not fail the test.
		Assert.Equal(y + 10, city.eulerAngles.y, 3);
	}

	[Fact]
	public void DispatcherReachesOnlyTheHandlersOfThatName()
	{
		EventArgs heard = null;
		Action<EventArgs> handler = e => heard = e;
		var args = new EventArgs();
		EventDispatcher.Instance.AddEventHandler("test", handler);
		EventDispatcher.Instance.Dispatch("other");
		Assert.Null(heard);
		EventDispatcher.Instance.Dispatch("test", args);
		EventDispatcher.Instance.RemoveEventHandler("test", handler);
		// After removal this dispatch no longer reaches the handler, so heard still holds args
		// from the earlier one.
		EventDispatcher.Instance.Dispatch("test");
		Assert.Same(args, heard);
	}
}
