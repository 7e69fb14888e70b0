/*
 * Builds the game's objects by hand after emptying the engine. It makes a controller carrying the
 * GUI skin, sound clips, prefabs and level list, a camera, prefab templates under one holder, and
 * one level with a spawn point, a camera marker, four walls and three enemies. Small helpers each
 * make a named child and fill in one kind of object.
 */
using UnityEngine;

/// <summary>
/// The objects the engine would load from the game's scene; the art is a blank placeholder.
/// </summary>
static public class Scene
{
	// Empties the engine and builds the scene, GameController first so that its Start runs first.
	static public void Build()
	{
		// Without this, objects, held keys and recorded sounds from an earlier scene would stay,
		// since the engine keeps them in statics.
		Engine.Reset();
		GameObject controller = new GameObject("GameController");
		GameController gc = controller.AddComponent<GameController>();
		controller.AddComponent<AudioSource>();
		gc.m_GUISkin = new GUISkin();
		gc.m_PressStart = new AudioClip { name = "PressStart" };
		gc.m_CoinCollect = new AudioClip { name = "CoinCollect" };
		new GameObject("Main Camera").AddComponent<Camera>();

		GameObject prefabs = new GameObject("[Prefabs]");
		gc.m_PlayerPrefab = Make("Player", prefabs);
		gc.m_PlayerPrefab.AddComponent<Player>();
		gc.m_PlayerPrefab.AddComponent<Rigidbody>();
		// Both shot prefabs have the same shape and differ only in m_PlayerShot.
		gc.m_Bullet = MakeBullet("Bullet", prefabs, true);
		gc.m_EnemyBullet = MakeBullet("EnemyBullet", prefabs, false);
		gc.m_ScorePopup = Make("ScorePopup", prefabs);
		gc.m_ScorePopup.AddComponent<ScorePopup>();
		gc.m_ScorePopup.AddComponent<TextMesh>();
		gc.m_Coin = MakeCoin("Coin", prefabs, 250);
		gc.m_BigCoin = MakeCoin("BigCoin", prefabs, 1000);

		GameObject level = new GameObject("Level");
		gc.m_Levels = new GameObject[] { level };
		Make("PlayerSpawn", level);
		Make("Camera", level).transform.localPosition = new Vector3(0.0f, 50.0f, -25.0f);
		// Collider boxes take the object's scale as their size, so this wall spans x -20 to 20 and
		// z 19.5 to 20.5.
		MakeWall(level, new Vector3(0.0f, 0.0f, 20.0f), new Vector3(40.0f, 4.0f, 1.0f));
		MakeWall(level, new Vector3(0.0f, 0.0f, -20.0f), new Vector3(40.0f, 4.0f, 1.0f));
		MakeWall(level, new Vector3(20.0f, 0.0f, 0.0f), new Vector3(1.0f, 4.0f, 40.0f));
		MakeWall(level, new Vector3(-20.0f, 0.0f, 0.0f), new Vector3(1.0f, 4.0f, 40.0f));
		MakeEnemy(level, new Vector3(-6.0f, 0.0f, 6.0f), 250, 2, 3.0f);
		MakeEnemy(level, new Vector3(6.0f, 0.0f, 6.0f), 250, 2, 4.0f);
		MakeEnemy(level, new Vector3(0.0f, 0.0f, 12.0f), 1000, 4, 3.5f);
	}

	static private GameObject Make(string name, GameObject parent)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g;
	}

	// One child shows in flight, the other, inactive, on impact.
	static private GameObject MakeBullet(string name, GameObject parent, bool bPlayerShot)
	{
		GameObject g = Make(name, parent);
		g.AddComponent<Bullet>().m_PlayerShot = bPlayerShot;
		Make("Flight", g);
		Make("Impact", g).SetActive(false);
		return g;
	}

	static private GameObject MakeCoin(string name, GameObject parent, int iScore)
	{
		GameObject g = Make(name, parent);
		Coin coin = g.AddComponent<Coin>();
		coin.m_ScoreValue = iScore;
		coin.m_CoinMesh = Make("CoinMesh", g);
		return g;
	}

	static private void MakeWall(GameObject level, Vector3 vPos, Vector3 vScale)
	{
		GameObject g = Make("Wall", level);
		// Physics.Raycast tests 1 << layer against its mask, so walls are hit only by casts whose
		// mask has bit 8 set (value 256).
		g.layer = 8;
		g.AddComponent<Collider>();
		g.transform.localPosition = vPos;
		g.transform.localScale = vScale;
	}

	static private void MakeEnemy(GameObject level, Vector3 vPos, int iScore, int iHP, float fShootInterval)
	{
		// The score picks the name: 1000 is over 700 and gives BigEnemy, while 250 gives Enemy.
		GameObject g = Make(iScore > 700 ? "BigEnemy" : "Enemy", level);
		g.transform.localPosition = vPos;
		Enemy enemy = g.AddComponent<Enemy>();
		enemy.m_Score = iScore;
		enemy.m_HP = iHP;
		enemy.m_ShootInterval = fShootInterval;
		g.AddComponent<Collider>();
		g.AddComponent<Rigidbody>();
		g.AddComponent<AudioSource>().clip = new AudioClip { name = "EnemyFire" };
		// Renderer.material starts null, so a Material is given for colours to be set on.
		Make("SpawnWarning", g).AddComponent<Renderer>().material = new Material();
		Make("MainMesh", g);
		Make("Kaboom", g);
	}
}
