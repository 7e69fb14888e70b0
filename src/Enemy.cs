/*
 * Drives one enemy through a two-second spawn-in, chasing and shooting at the player, and finally
 * death with a delayed self-destroy. Awake hides the child objects and rolls this enemy's speed
 * and spin. Update then fades the spawn warning in and out, pops the mesh in, steers the rigidbody
 * toward the player and fires evenly spread volleys. It also tests player bullets from the shared
 * list against a squared radius. Each live frame it reports its hit points to GameController,
 * which lowers the score for enemies kept alive, while DoDeath raises the score and drops a coin.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {
	public float m_SpeedVariance = 0.65f;
	public float m_TopSpeed = 10.0f;
	public float m_Accel = 1.0f;
	public float m_Drag = 1.0f;
	public float m_CollisionRadius = 1.0f;
	public int m_HP = 2;
	public int m_Score = 250;
	public bool m_Spin = true;
	public float m_ShootInterval;
	public int m_NumShots = 5;
	private float m_fSpawnDuration = 2.0f;
	private float m_fDespawnTimer = 1.5f;

	private GameObject m_SpawnWarning;
	private GameObject m_MainMesh;
	private GameObject m_Kaboom;

	private Vector3 m_vInitialScale;
	private float m_fSpeedScale;
	private float m_fTopSpeed;
	private float m_fCollisionRadiusSquared;
	private float m_fSpinSpeed;
	private int m_iHitPoints;
	private bool m_bDead = false;
	private float m_fNextVolley;

	private void Awake()
	{
		m_iHitPoints = m_HP;

		m_SpawnWarning = Util.FindChild(gameObject, "SpawnWarning");
		m_SpawnWarning.SetActive(false);

		m_MainMesh = Util.FindChild(gameObject, "MainMesh");
		m_MainMesh.SetActive(false);

		m_Kaboom = Util.FindChild(gameObject, "Kaboom");
		m_Kaboom.SetActive(false);
		
		m_vInitialScale = m_MainMesh.transform.localScale;

		collider.enabled = false;

		// With the default variance of 0.65 the speed scale lies between 0.35 and 1.65, so a top
		// speed of 10 becomes 3.5 to 16.5; the same scale also sets the acceleration.
		m_fSpeedScale = Random.Range(1.0f-m_SpeedVariance, 1.0f+m_SpeedVariance);
		m_fTopSpeed = m_TopSpeed*m_fSpeedScale;

		m_fSpinSpeed = Random.Range(30.0f, 80.0f);
		// The integer overload excludes its upper bound, so this yields 0 or 1 and flips the spin
		// direction half the time.
		if(Random.Range(0,2) == 1)
		{
			m_fSpinSpeed = -m_fSpinSpeed;
		}

		m_fCollisionRadiusSquared = m_CollisionRadius*m_CollisionRadius;

		m_fNextVolley = m_ShootInterval;
	}
	
	void Update()
	{
		GameController gc = GameController.GetInstance();
		float deltaTime = Time.deltaTime;

		GameObject vGCPlayer = null;
		Player vPlayer = null;
		if(gc != null)
		{
			vGCPlayer = gc.GetPlayer();
			if(vGCPlayer != null)
			{
				vPlayer = vGCPlayer.GetComponent<Player>();
			}
		}
		
		if(m_bDead)
		{
			m_fDespawnTimer -= Time.deltaTime;
			if(m_fDespawnTimer < 0.0f)
			{
				GameObject.Destroy(gameObject);
			}
		}
		else
		{
			if(m_Spin)
			{
				m_MainMesh.transform.Rotate(0.0f, m_fSpinSpeed*deltaTime, 0.0f);
			}

			
			if(m_fSpawnDuration > 0.0f)
			{
				// The warning's alpha ramps up over the first half second (a duration of 2.0 gives
				// 0, 1.5 gives 1), holds in the middle and ramps down over the last half second.
				float scale = 1.0f;
				if(m_fSpawnDuration > 1.5f)
				{
					scale = (2.0f-m_fSpawnDuration)*2.0f;
				}
				if(m_fSpawnDuration < 0.5f)
				{
					scale = m_fSpawnDuration*2.0f;
				}

				Material m = m_SpawnWarning.renderer.material;
				Color c = new Color(1.0f, 0.3f, 0.3f, scale*0.7f);
				m.SetColor("_Color", c);
				m_SpawnWarning.renderer.material = m;

				m_fSpawnDuration -= Time.deltaTime;
				Quaternion q = Quaternion.Euler(0.0f, m_fSpawnDuration*180, 0.0f);
				m_SpawnWarning.transform.localRotation = q;
				m_SpawnWarning.SetActive(true);

				// Clamping to zero stops the spawn branch from running again, so the destroyed
				// warning is not touched on later frames.
				if(m_fSpawnDuration < 0.0f)
				{
					m_fSpawnDuration = 0.0f;
					GameObject.Destroy(m_SpawnWarning);
				}

				if(m_fSpawnDuration > 1.0f)
				{
					m_MainMesh.SetActive(false);
				}
				else
				{
					collider.enabled = true;
					m_MainMesh.SetActive(true);

					float spawnanim = 1.0f-m_fSpawnDuration;
					// The sine term overshoots to 1.5 times scale midway (0.5+1) and lands at
					// exactly 1.0 when spawning ends.
					spawnanim += Mathf.Sin(spawnanim*Mathf.PI)*1.0f;
					m_MainMesh.transform.localScale = m_vInitialScale*spawnanim;
				}
				
			}
			else
			{
				if(vPlayer != null)
				{
					Vector3 dirToPlayer = vGCPlayer.transform.localPosition-transform.localPosition;
					dirToPlayer.Normalize();

					float accel = 0.25f*m_Accel*m_fSpeedScale;
					Vector3 oldv3Vel = rigidbody.velocity;
					// Drag shrinks the velocity by half the drag per second, and acceleration is
					// added only while the player lives. The force applies just the difference, so
					// after the physics step the body moves at newVel, capped at the rolled top
					// speed.
					Vector3 newVel = oldv3Vel*(1.0f-deltaTime*0.5f*m_Drag);

					if(!vPlayer.IsDead())
					{
						newVel += accel*dirToPlayer;
					}

					if(newVel.magnitude > m_fTopSpeed)
					{
						newVel.Normalize();
						newVel *= m_fTopSpeed;
					}

					Vector3 finalVelAdd = (newVel-oldv3Vel);
					
					rigidbody.AddForce(finalVelAdd, ForceMode.VelocityChange);

					// Player gets credits for keeping us alive!!
					gc.AddActiveHPS(deltaTime*m_iHitPoints);
				}
				if(m_ShootInterval > 0 && vPlayer != null)
				{
					m_fNextVolley -= deltaTime;
					if(m_fNextVolley <= 0.0f)
					{
						// Play Fire sound
						AudioSource auds = GetComponent<AudioSource>();
						if(auds != null)
						{
							auds.Play();
						}
						float bulletAngle = 0.0f;
						// Shots are spaced evenly around a full circle relative to the mesh's
						// current spin; for example, five shots leave at 0, 72, 144, 216 and 288
						// degrees.
						float spreadAngle = 360.0f/m_NumShots;
						for(int i = 0; i < m_NumShots; i++)
						{
							// Firin mahlasor!!!
							GameObject vBullet = gc.GetEnemyBullet();
							GameObject newBullet = MonoBehaviour.Instantiate(vBullet) as GameObject;
							newBullet.transform.parent = gc.GetActiveLevel().transform;
							newBullet.transform.localPosition = transform.localPosition;
							newBullet.transform.localRotation = m_MainMesh.transform.localRotation;
							newBullet.transform.Rotate(0.0f, bulletAngle, 0.0f);
							bulletAngle += spreadAngle;
						}

						// One last thing before we leave
						m_fNextVolley = m_ShootInterval;
					}
				}
			}
			// Then there is TIME :D
			if(m_fSpawnDuration <= 0.5f)
			{
				// Hits are tested from the last half second of spawning on. Once DoDeath sets
				// m_bDead, the remaining bullets in the list are skipped.
				foreach(Bullet b in Bullet.s_AllBullets)
				{
					if(b.m_PlayerShot && !m_bDead)
					{
						Vector3 relPos = b.transform.localPosition-transform.localPosition;
						if(relPos.sqrMagnitude < m_fCollisionRadiusSquared)
						{
							b.OnHitTarget();
							m_iHitPoints--;
							if(m_iHitPoints <= 0)
							{
								DoDeath();
							}
						}
					}
				}

				if(vPlayer != null)
				{
					if(((vGCPlayer.transform.localPosition-transform.localPosition).sqrMagnitude) < m_fCollisionRadiusSquared)
					{
						vPlayer.Dead();
					}
				}
			}
		}
	}

	void DoDeath()
	{
		m_bDead = true;
		collider.enabled = false;
		rigidbody.velocity = new Vector3(0,0,0);
		GameController.GetInstance().AddScore(m_Score, true, transform.localPosition);
		m_MainMesh.SetActive(false);
		if(m_Kaboom != null)
		{
			m_Kaboom.SetActive(true);
		}
		
		// Spawn a coin
		GameObject vCoin = GameController.GetInstance().GetCoin(m_Score > 700);
		// Enemies worth more than 700 points drop the big coin prefab. The copy is parented to the
		// active level, so destroying the level in FlushLevel removes it too.
		GameObject newCoin = MonoBehaviour.Instantiate(vCoin) as GameObject;
		newCoin.transform.parent = GameController.GetInstance().GetActiveLevel().transform;
		newCoin.transform.localPosition = transform.localPosition;
		newCoin.transform.localRotation = Quaternion.identity;
	}
}
