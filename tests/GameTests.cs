/*
 * Drives the game end to end. The constructor builds the scene, calls Bullet.Flush and runs six
 * frames so the menu has been drawn. Each test then presses keys, moves the mouse and steps 60 Hz
 * frames, and checks the strings GUI recorded in the last frame, the active level's direct
 * children and the clip names AudioSource recorded. Values such as the score are read as the drawn
 * string right after their label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test plays a fresh scene of example/ through the stand-in's frame loop, by input alone, and
/// reads the screen. One class, so that no two share the engine's statics.
/// </summary>
public class GameTests
{
	public GameTests()
	{
		Scene.Build();
		Bullet.Flush();
		// Six frames, so every script has had Start and at least one OnGUI.
		Step(0.1f);
	}

	static private void Step(float fSeconds)
	{
		// This rounds, so 0.1 s gives 6 frames, 1/60 s gives 1 and 2.1 s gives 126.
		for(int i = (int)Math.Round(fSeconds*60.0f); i > 0; i--)
		{
			Engine.Step(1.0f/60.0f);
		}
	}

	static private void StepUntil(Func<bool> done, float fSeconds)
	{
		// This truncates and checks done before each frame, so it stops at the first frame after
		// which done holds; the final assert fails the test on timeout.
		for(int i = (int)(fSeconds*60.0f); i > 0 && !done(); i--)
		{
			Engine.Step(1.0f/60.0f);
		}
		Assert.True(done());
	}

	static private void Tap(KeyCode key)
	{
		Input.Press(key);
		// GetKeyDown holds only in this one frame, because Step clears key-downs at its end;
		// releasing afterwards lets a later press count as new.
		Step(1.0f/60.0f);
		Input.Release(key);
	}

	static private void StartGame()
	{
		// With the 960 by 540 screen, Util's layout scale is 1 and its offset is 0, so GUI.Button
		// sees this as layout point (480, 455), its y flipped from the bottom.
		Input.mousePosition = new Vector3(480.0f, 85.0f, 0.0f);
		Tap(KeyCode.Mouse0);
		Step(0.1f);
	}

	static private void AimAt(Vector3 vPos)
	{
		// The mouse goes where the camera projects the point, so Player's ground ray leads back to
		// it.
		Input.mousePosition = GameController.GetInstance().GetCamera().camera.WorldToScreenPoint(vPos);
	}

	static private bool Shows(string text)
	{
		return GUI.s_Drawn.Contains(text);
	}

	static private string After(string label)
	{
		return GUI.s_Drawn[GUI.s_Drawn.IndexOf(label)+1];
	}

	static private int Score()
	{
		// AllowThousands lets grouped text such as 1,000,250 parse.
		return int.Parse(After("Score"), NumberStyles.AllowThousands);
	}

	static private GameObject Player()
	{
		return GameController.GetInstance().GetPlayer();
	}

	static private List<T> InLevel<T>() where T : Component
	{
		Transform level = GameController.GetInstance().GetActiveLevel().transform;
		List<T> found = new List<T>();
		for(int i = 0; i < level.GetChildCount(); i++)
		{
			T c = level.GetChild(i).gameObject.GetComponent<T>();
			if(c != null)
			{
				found.Add(c);
			}
		}
		return found;
	}

	static private List<string> Popups()
	{
		// The ScorePopup prefab sits under [Prefabs], not the level, so only spawned popups are
		// read.
		return InLevel<TextMesh>().Select(t => t.text).ToList();
	}

	[Fact]
	public void MenuShowsStartGameAndLowScore()
	{
		Assert.True(Shows("Start Game"));
		Assert.Equal("1,000,000", After("Low Score:"));
	}

	[Fact]
	public void StartGameShowsHudAndPlaysPressStart()
	{
		StartGame();
		Assert.Equal(1000000, Score());
		Assert.Equal("3", After("Lives"));
		Assert.True(Shows("Get Ready!"));
		Assert.Contains("PressStart", AudioSource.s_Played);
	}

	[Fact]
	public void PlayerMovesAndBulletsStopAtWall()
	{
		StartGame();
		Input.Press(KeyCode.W);
		Step(0.5f);
		Input.Release(KeyCode.W);
		// From a spawn at the origin, 30 frames at m_Speed 8 move at most 4 units.
		Assert.True(Player().transform.position.z > 3.0f);

		AimAt(new Vector3(0.0f, 0.0f, -20.0f));
		Input.Press(KeyCode.Mouse0);
		Step(0.1f);
		Input.Release(KeyCode.Mouse0);
		List<Bullet> shots = InLevel<Bullet>();
		Assert.NotEmpty(shots);
		StepUntil(() => shots.All(b => Util.FindChild(b.gameObject, "Impact").activeInHierarchy), 3.0f);
		foreach(Bullet b in shots)
		{
			// The wall at z -20 spans z -20.5 to -19.5, so bullets must stop within half a unit in
			// front of its near face.
			Assert.InRange(b.transform.position.z, -19.5f, -19.0f);
			Assert.False(Util.FindChild(b.gameObject, "Flight").activeInHierarchy);
		}
	}

	[Fact]
	public void EnemiesCloseInAndKillThePlayer()
	{
		StartGame();
		Step(2.1f);
		Transform enemy = InLevel<Enemy>()[0].transform;
		float fBefore = (enemy.position-Player().transform.position).magnitude;
		Step(0.3f);
		Assert.True((enemy.position-Player().transform.position).magnitude < fBefore);
		StepUntil(() => Player().GetComponent<Player>().IsDead(), 10.0f);
		Step(1.0f/60.0f);
		Assert.Contains("-25,000", Popups());
	}

	// Several shots are inside the enemy when it can first be hit: it dies once.
	[Fact]
	public void KilledEnemyScoresOnceDropsCoinAndDespawns()
	{
		StartGame();
		Enemy enemy = InLevel<Enemy>()[0];
		AimAt(enemy.transform.position);
		Input.Press(KeyCode.Mouse0);
		StepUntil(() => InLevel<Coin>().Count > 0, 3.0f);
		Input.Release(KeyCode.Mouse0);
		Assert.Equal("Coin(Clone)", InLevel<Coin>().Single().gameObject.name);
		Assert.Equal(new[] { "+250" }, Popups());
		Assert.Equal(1000250, Score());
		Step(1.6f);
		// The == here is Object's, which treats a destroyed object as null.
		Assert.True(enemy == null);
		Step(8.0f);
		Assert.Empty(InLevel<Coin>());
	}

	[Fact]
	public void EnemyScoredOver700DropsBigCoin()
	{
		StartGame();
		AimAt(new Vector3(0.0f, 0.0f, 12.0f));
		Input.Press(KeyCode.Mouse0);
		StepUntil(() => InLevel<Coin>().Count > 0, 3.0f);
		Assert.Equal("BigCoin(Clone)", InLevel<Coin>().Single().gameObject.name);
		Assert.Equal(1001000, Score());
	}

	[Fact]
	public void LiveEnemiesLowerScoreInStepsOfTen()
	{
		StartGame();
		Step(2.6f);
		int iDrop = 1000000-Score();
		Assert.InRange(iDrop, 10, 1000);
		Assert.Equal(0, iDrop%10);
	}

	// The coin falls beside the player, who collects it only once its bounce ends.
	[Fact]
	public void CoinIsCollectedAfterItsBounce()
	{
		StartGame();
		Input.Press(KeyCode.W);
		Input.Press(KeyCode.A);
		StepUntil(() => Player().transform.position.x < -4.9f, 2.0f);
		Input.Release(KeyCode.W);
		Input.Release(KeyCode.A);
		AimAt(new Vector3(-6.0f, 0.0f, 6.0f));
		Input.Press(KeyCode.Mouse0);
		StepUntil(() => InLevel<Coin>().Count > 0, 2.0f);
		Input.Release(KeyCode.Mouse0);
		Step(0.4f);
		Assert.Single(InLevel<Coin>());
		Assert.DoesNotContain("CoinCollect", AudioSource.s_Played);
		Step(0.2f);
		Assert.Empty(InLevel<Coin>());
		Assert.Contains("CoinCollect", AudioSource.s_Played);
		Assert.Equal(1000500, Score());
	}

	[Fact]
	public void DeathsRespawnThenGameOverRecordsLowScore()
	{
		StartGame();
		HashSet<string> seen = new HashSet<string>();
		// Labels are cleared every frame, so texts from every frame are gathered to catch messages
		// that show only briefly.
		StepUntil(() => { seen.UnionWith(GUI.s_Drawn); return Shows("Start Game"); }, 60.0f);
		Assert.Contains("2 Deaths Left", seen);
		Assert.Contains("One Death Left!", seen);
		Assert.Contains("Game Over!", seen);
		// 16 is the length of the "New Low Score!: " prefix.
		string lowScore = seen.Single(t => t.StartsWith("New Low Score!: ")).Substring(16);
		Assert.Equal(lowScore, After("Low Score:"));
		Assert.True(int.Parse(lowScore, NumberStyles.AllowThousands) < 1000000);
	}

	[Fact]
	public void EscapeWithLiveEnemiesReturnsToMenu()
	{
		StartGame();
		int iFrames = 0;
		// Counts the frames from StartGame's end to the first EnemyFire.
		for(; iFrames < 600 && !AudioSource.s_Played.Contains("EnemyFire"); iFrames++)
		{
			Step(1.0f/60.0f);
		}
		Tap(KeyCode.Escape);
		Assert.True(Shows("Start Game"));

		// Again, in the frame of the first volley.
		StartGame();
		// Rounding gives back iFrames-1 frames, so the Tap's frame is the one in which the volley
		// played in the first run.
		Step((iFrames-1)/60.0f);
		Tap(KeyCode.Escape);
		Assert.True(Shows("Start Game"));
	}

	[Fact]
	public void NewGameAfterEscapeDuringDeathOrGameOverStartsClear()
	{
		// Escape in the last frame of the death timer, counted from the first death's popup.
		StartGame();
		StepUntil(() => Popups().Contains("-25,000"), 60.0f);
		GameObject dead = Player();
		int iFrames = 0;
		// Counts frames from the first -25,000 popup until GetPlayer returns a new object.
		for(; Player() == dead; iFrames++)
		{
			Step(1.0f/60.0f);
		}
		StepUntil(() => Popups().Contains("-25,000"), 60.0f);
		// The Tap then lands in the frame that replaced the player the first time.
		Step((iFrames-1)/60.0f);
		Tap(KeyCode.Escape);
		Assert.True(Shows("Start Game"));

		StartGame();
		StepUntil(() => Shows("Game Over!"), 60.0f);
		Tap(KeyCode.Escape);
		StartGame();
		Step(3.0f);
		Assert.False(Shows("Start Game"));
		Assert.Equal("3", After("Lives"));
	}

	[Fact]
	public void ScorePopupRisesAndVanishes()
	{
		StartGame();
		Step(2.6f);
		TextMesh popup = InLevel<TextMesh>().Single();
		// The popup shows the drop from 1,000,000, with the minus sign and grouping of #,##0.
		Assert.Equal((Score()-1000000).ToString("#,##0"), popup.text);
		float fY = popup.transform.position.y;
		Step(0.3f);
		Assert.True(popup.transform.position.y > fY);
		Step(1.0f);
		// 1.3 s have passed, more than ScorePopup's m_LifeTime of 1 s.
		Assert.True(popup == null);
	}
}
