/*
 * Runs the game as a two-state machine, menu or play, and serves as the shared instance other
 * scripts reach through GetInstance for the player, level, prefabs and score. A new game copies
 * the first level template, spawns the player and sets the score to one million, which the player
 * tries to drive down. Enemy hit points kept alive lower it each second, kills and coins raise it,
 * and each death costs 25,000. Get-ready, death and game-over timers pause the score logic and
 * step the flow from respawn to game over and back to the menu.
 */
using UnityEngine;

public class GameController : MonoBehaviour {
	private enum GameState
	{
		Menu,
		InGame
	}
	
	static private GameController s_Instance;
	
	public GameObject[] m_Levels;
	public GameObject m_PlayerPrefab;
	public GameObject m_Bullet;
	public GameObject m_EnemyBullet;
	public GameObject m_ScorePopup;

	public GameObject m_Coin;
	public GameObject m_BigCoin;

	public GUISkin m_GUISkin;

	public AudioClip m_PressStart;
	public AudioClip m_CoinCollect;

	private int m_iCurrentLevel;
	private GameObject m_ActiveLevel;
	private GameObject m_Player;
	private GameObject m_Camera;
	private GameObject m_LevelCamera;
	private GameObject m_SpawnPoint;
	private int m_iScore;
	private int m_iLowestScore;
	private int m_iDefaultScore = 1000000;
	private int m_iDeathScore = 25000;
	private int m_iDefaultLives = 3;
	private int m_iLives;
	private float m_fScoreFlash = 0.0f;
	private float m_fHPSAccum;
	private float m_fHPSTickLength = 1.0f; // Update HPS every second
	private float m_fHPSTick; // Used to calculate HPS
	private GameState m_eState;
	private float m_fGetReadyTimer = 0.0f;
	private float m_fDeadTimer = 0.0f;
	private float m_fGameOverTimer = 0.0f;
	private Vector3 m_vCamPos = new Vector3();
	private Vector3 m_vCamAtPos = new Vector3();
	private string m_strGetReady = string.Empty;
	#region Unity Callbacks

	private AudioSource m_AudioSrc;
	/// <summary>
	/// Returns null until Start has run, so callers that may run earlier must check the result.
	/// </summary>
	static public GameController GetInstance()
	{
		return GameController.s_Instance;
	}

	void Start()
	{
		GameController.s_Instance = this;
		m_iLowestScore = m_iDefaultScore;

		// The prefab holder and all level templates are disabled so only instantiated copies take
		// part in play; InitLevel activates its copy after cloning.
		GameObject.Find("[Prefabs]").SetActive(false);
		foreach(GameObject l in m_Levels)
		{
			l.SetActive(false);
		}

		m_Camera = GameObject.Find("Main Camera");

		m_AudioSrc = GetComponent<AudioSource>();
		InitMenu();
	}

	void InitGame()
	{
		m_iScore = m_iDefaultScore;
		m_iLives = m_iDefaultLives;
		m_iCurrentLevel = 0;
		m_fScoreFlash = 0.0f;
		m_fHPSAccum = m_fHPSTick = 0.0f;

		// The level must exist before SpawnPlayer, which parents the player to it and looks up its
		// spawn point and camera. Both must be set before the state switches, since UpdateCamera
		// reads them on every in-game frame.
		InitLevel();
		SpawnPlayer(true);

		m_eState = GameState.InGame;
	}

	void InitMenu()
	{
		FlushLevel();
		m_fDeadTimer = m_fGameOverTimer = 0.0f;
		m_eState = GameState.Menu;
	}
	
	void Update ()
	{
		float deltaTime = Time.deltaTime;

		if(m_eState == GameState.InGame)
		{
			UpdateCamera(deltaTime, false);
			// Game Logic
			if(m_fDeadTimer <= 0.0f && m_fGetReadyTimer <= 0.0f && m_fGameOverTimer <= 0.0f)
			{
				// Runs only while no get-ready, death or game-over timer is counting. This way a
				// death is charged once before m_fDeadTimer is set, and the once-a-second tick
				// waits through the pauses.
				m_fHPSTick -= deltaTime;
				if(m_fHPSTick <= 0)
				{
					m_fHPSTick += m_fHPSTickLength;
					float hpscoremultipler = 50.0f;
					// Accumulated enemy hit-point seconds are worth 50 points each and rounded
					// down to tens: 3.7 gives 185, then 180 off the score. An amount under ten
					// stays in the accumulator for the next tick.
					int hpscore = (int)(m_fHPSAccum*hpscoremultipler);
					hpscore /= 10;
					hpscore *= 10;
					if(hpscore > 0)
					{
						AddScore(-hpscore, true, m_Player.transform.position);
						m_fHPSAccum = 0.0f;
					}
				}


				if(m_Player.GetComponent<Player>().IsDead())
				{
					AddScore(-m_iDeathScore, true, m_Player.transform.position);
					m_fDeadTimer = 1.5f;
				}
			}

			// Check for exit
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				InitMenu();
			}

			if(m_fDeadTimer > 0.0f)
			{
				m_fDeadTimer = Mathf.Max(0, m_fDeadTimer-Time.deltaTime);
				if(m_fDeadTimer <= 0.0f)
				{
					// Lives include the current one, so with one left a death ends the game; the
					// lowest score is recorded as the game-over timer starts.
					if(m_iLives > 1)
					{
						m_iLives--;
						SpawnPlayer();
					}
					else
					{
						m_fGameOverTimer = 2.5f;
						if(m_iScore < m_iLowestScore)
						{
							m_iLowestScore = m_iScore;
						}
					}
				}
			}

			if(m_fGameOverTimer > 0.0f)
			{
				m_fGameOverTimer = Mathf.Max(0, m_fGameOverTimer-Time.deltaTime);
				if(m_fGameOverTimer <= 0.0f)
				{
					InitMenu();
				}
			}
		}
		else
		{
			float rotspeed = Time.timeScale*0.1f;
			m_Camera.transform.Rotate(rotspeed*0.1f, rotspeed*0.5f, rotspeed*0.05f);
		}

		m_fGetReadyTimer = Mathf.Max(0.0f, m_fGetReadyTimer-Time.deltaTime);
		// The score flash falls from 1 to 0 in a quarter second.
		m_fScoreFlash = Mathf.Max(0.0f, m_fScoreFlash-Time.deltaTime*4.0f);
	}
	#endregion

	private void FlushLevel()
	{
		// Clear bullets
		
		if(m_ActiveLevel != null)
		{
			// The static bullet list is cleared with the level, otherwise it would keep entries
			// for bullets destroyed along with it. The player is nulled because it is a child of
			// the level.
			Bullet.Flush();
			GameObject.Destroy(m_ActiveLevel);
			m_ActiveLevel = null;
			m_Player = null;
		}
	}

	private void InitLevel()
	{
		FlushLevel();
		m_ActiveLevel = MonoBehaviour.Instantiate(m_Levels[m_iCurrentLevel]) as GameObject;
		m_ActiveLevel.name = "[Current Level]";
		m_ActiveLevel.SetActive(true);
	}

	private void SpawnPlayer(bool bFirstTime = false)
	{
		if(m_Player)
		{
			GameObject.Destroy(m_Player);
		}

		m_Player = MonoBehaviour.Instantiate(m_PlayerPrefab) as GameObject;
		m_Player.GetComponent<Player>().Init(this);
		m_Player.transform.parent = m_ActiveLevel.transform;
		m_SpawnPoint = Util.FindChild(m_ActiveLevel, "PlayerSpawn");
		m_Player.transform.localPosition = m_SpawnPoint.transform.localPosition;
		m_Player.transform.localRotation = m_SpawnPoint.transform.localRotation;

		m_LevelCamera = Util.FindChild(m_ActiveLevel, "Camera");

		UpdateCamera(0.0f, bFirstTime);
		m_fGetReadyTimer = 2.5f;
		// The message reflects lives after the decrement in Update: three shows the plain prompt,
		// one warns of the last death, and two reads "2 Deaths Left".
		if(m_iLives == m_iDefaultLives)
		{
			m_strGetReady = "Get Ready!";
		}
		else if(m_iLives == 1)
		{
			m_strGetReady = "One Death Left!";
		}
		else
		{
			m_strGetReady = m_iLives.ToString()+" Deaths Left";
		}
		
	}

	void UpdateCamera(float fTimeStep, bool bFirstTime)
	{
		float camfollow = 0.35f;
		float lookfollow = 0.35f;
		float overview = 0.8f;


		// The camera sits at 80 percent of the level camera's position plus 35 percent of the
		// player's. It looks at 35 percent of the player's position lowered by 8, so it drifts
		// only partly toward the player.
		Vector3 v3LevelCam = overview*m_LevelCamera.transform.position;
		Vector3 v3PlayerCamAt = m_Player.transform.position*lookfollow;
		Vector3 v3PlayerCam = v3LevelCam+(m_Player.transform.position*camfollow);

		v3PlayerCamAt.y -= 8.0f;

		if(bFirstTime)
		{
			m_vCamPos = v3PlayerCam;
			m_vCamAtPos = v3PlayerCamAt;
		}
		else
		{
			// A Lerp factor of four times the step eases toward the targets, about 0.067 per frame
			// at 60 frames per second. The first spawn snaps instead of easing from wherever the
			// last game left the camera.
			m_vCamAtPos = Vector3.Lerp(m_vCamAtPos, v3PlayerCamAt, fTimeStep*4.0f);
			m_vCamPos = Vector3.Lerp(m_vCamPos, v3PlayerCam, fTimeStep*4.0f);
		}

		m_Camera.transform.position = m_vCamPos;

		m_Camera.transform.LookAt(m_vCamAtPos);

	}
	#region Getters
	public GameObject GetCamera()
	{
		return m_Camera;
	}

	public GameObject GetPlayer()
	{
		return m_Player;
	}

	public GameObject GetBullet()
	{
		return m_Bullet;
	}

	public GameObject GetEnemyBullet()
	{
		return m_EnemyBullet;
	}

	public GameObject GetActiveLevel()
	{
		return m_ActiveLevel;
	}

	public GameObject GetCoin(bool bBig)
	{
		return (bBig?m_BigCoin:m_Coin);
	}
	#endregion
	#region Mutate State

	public void AddScore(int iScore, bool bPopup, Vector3 vPos)
	{
		// Negative amounts lower the score. Every call spawns a popup 2.5 units above vPos under
		// the active level, so a level must exist; only gains flash the HUD score.
		m_iScore += iScore;
		GameObject newPopup = MonoBehaviour.Instantiate(m_ScorePopup) as GameObject;
		vPos.y += 2.5f;
		newPopup.GetComponent<ScorePopup>().Init(iScore);
		newPopup.transform.parent = m_ActiveLevel.transform;
		newPopup.transform.localPosition = vPos;

		if(iScore > 0)
		{
			m_fScoreFlash = 1.0f; // Flash Score
		}
	}

	public void AddActiveHPS(float fHPS)
	{
		m_fHPSAccum += fHPS;
	}

	public void CollectCoin()
	{
		m_AudioSrc.PlayOneShot(m_CoinCollect);
	}
	#endregion

	#region GUI
	public void OnGUI()
	{
		GUI.skin = m_GUISkin;
		Util.BeginGUI();

		if(m_eState == GameState.Menu)
		{
			OnGUIMainMenu();
		}
		else
		{		
			Color cAccent = new Color(1.0f, 0.8f, 0.8f, 1.0f);
			Color cText = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			Color cFlash = new Color(1.0f, 0.0f, 0.0f, 1.0f);

			float Left = Util.GetLeft();

			GUI.color = cAccent;
			GUI.Label(new Rect(Left, 10.0f, 250.0f, 30.0f), "Score", "SmallLabel");
			GUI.color = Color.Lerp(cText, cFlash, m_fScoreFlash);
			GUI.Label(new Rect(Left, 30.0f, 250.0f, 60.0f), m_iScore.ToString("#,##0"));

			float Right = Util.GetRight();

			GUI.color = cAccent;
			GUI.Label(new Rect(Right-150, 10.0f, 150.0f, 30.0f), "Lives", "SmallLabel");
			GUI.color = cText;
			GUI.Label(new Rect(Right-150, 30.0f, 150.0f, 60.0f), m_iLives.ToString());

			if(m_fGetReadyTimer > 0.0f)
			{
				// Labels 1000 wide starting 500 left of 480 are centred on x 480. The get-ready
				// text fades out over its last second by using the timer as alpha.
				float midpoint = 480.0f;
				GUI.color = cText;
				if(m_fGetReadyTimer < 1.0f)
				{
					// Fade out
					Color c = GUI.color;
					c.a = m_fGetReadyTimer;
					GUI.color = c;
				}
				GUI.Label(new Rect(midpoint-500, 370, 1000, 60), m_strGetReady);
			}
			if(m_fGameOverTimer > 0)
			{
				float midpoint = 480.0f;
				GUI.color = cAccent;
				GUI.Label(new Rect(midpoint-500, 230, 1000, 60), "Game Over!");

				// m_iLowestScore was already lowered to this score when the game-over timer
				// started, so <= is what lets a new record show.
				if(m_iScore <= m_iLowestScore)
				{
					GUI.color = cText;
					GUI.Label(new Rect(midpoint-500, 280, 1000, 60), "New Low Score!: "+m_iScore.ToString("#,##0"));
				}
			}
		}

		Util.EndGUI();
	}

	public void OnGUIMainMenu()
	{
		
		Color cAccent = new Color(1.0f, 0.8f, 0.8f, 1.0f);
		Color cText = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		
		float midpoint = 480.0f;

		GUI.color = cText;
		GUI.Label(new Rect(midpoint-500, 110.0f, 1000, 50.0f), "Weapons of Minimal Destruction");
		
		GUI.color = cAccent;
		GUI.Label(new Rect(midpoint-500, 150.0f, 1000, 30.0f), "Made by alronia for Ludum Dare #26", "SmallLabel");
		GUI.color = cAccent;
		GUI.Label(new Rect(midpoint-500, 200.0f, 1000, 30.0f), "Low Score:", "SmallLabel");
		GUI.color = cText;
		GUI.Label(new Rect(midpoint-500, 222.0f, 1000, 50.0f), m_iLowestScore.ToString("#,##0"));

		GUI.color = cText;
		GUI.Label(new Rect(midpoint-500, 300.0f, 1000, 30.0f), "Aim for a minimal score - Kill only the biggest threats!", "SmallLabel");
		GUI.Label(new Rect(midpoint-500, 320.0f, 1000, 30.0f), "Decrease your score by keeping lots of enemies alive!", "SmallLabel");
		GUI.Label(new Rect(midpoint-500, 360.0f, 1000, 30.0f), "Avoid nasty score-giving coin pickups!", "SmallLabel");
		GUI.Label(new Rect(midpoint-500, 380.0f, 1000, 30.0f), "Can you achieve a negative score?", "SmallLabel");

		if(GUI.Button(new Rect(midpoint-200, 425, 400, 60), "Start Game"))
		{
			InitGame();
			m_AudioSrc.PlayOneShot(m_PressStart);
		}
		GUI.color = cAccent;
		GUI.Label(new Rect(midpoint-500, 500, 1000, 30.0f), "Controls: WASD to move, Mouse to aim/fire", "SmallLabel");
	}
	#endregion
}
