/*
 * Moves a projectile straight along its forward axis each frame and keeps every live bullet in a
 * shared static list that Enemy scans for player shots. A raycast over the frame's step stops it
 * on layer 8; it then toggles its impact effects, leaves the list and is destroyed 0.7 seconds
 * later. Enemy shots also kill the player within one unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bullet : MonoBehaviour {
	static public List<Bullet> s_AllBullets = new List<Bullet>();
	public float Speed=10.0f;
	private float m_fDestroytimer = 0.7f;
	public bool m_PlayerShot = false;
	private bool m_bDead = false;
	private bool m_bRemove = false;

	void Start () {
		Bullet.Add(this);
	}

	/// <summary>
	/// Removal asked for by OnHitTarget is done here, on the bullet's next frame, because
	/// OnHitTarget is called from inside Enemy's foreach over s_AllBullets, where changing the list
	/// would throw.
	/// </summary>
	void Update () {
		if(m_bRemove)
		{
			m_bRemove = false;
			Bullet.Remove(this);
		}

		float deltaTime = Time.deltaTime;
		
		if(m_bDead)
		{
			// Boom time
			m_fDestroytimer -= deltaTime;
			if(m_fDestroytimer <= 0.0f)
			{
				GameObject.Destroy(gameObject);
			}
		}
		else
		{
			Vector3 v3FromPos = transform.position;
			Vector3 v3ToPos = v3FromPos + (transform.forward*Speed*deltaTime);

			int layerMask = 1 << 8; // Hit walls

			Vector3 relPos = v3ToPos-v3FromPos;
			float dist = relPos.magnitude;
			relPos.Normalize();
			Ray r = new Ray(v3FromPos, relPos);

			if(Physics.Raycast(r, dist, layerMask))
			{
				m_bDead = true;
				Bullet.Remove(this);
				TriggerImpactFX();
			}
			else
			{
				transform.position = v3ToPos;
			}

			if(!m_PlayerShot)
			{
				GameController gc = GameController.GetInstance();
				GameObject vGOPlayer = gc.GetPlayer();
				if(vGOPlayer != null)
				{
					if((vGOPlayer.transform.localPosition-transform.position).sqrMagnitude < 1.0f)
					{
						vGOPlayer.GetComponent<Player>().Dead();
					}
				}
			}
		}
	}

	void TriggerImpactFX()
	{
		// Toggle Impact effects
		int numchildren = transform.GetChildCount();
		for(int i = 0; i < numchildren; i++)
		{
			GameObject effect = transform.GetChild(i).gameObject;
			effect.SetActive(!effect.activeInHierarchy);
		}
	}

	public void OnHitTarget()
	{
		m_bDead = true;
		m_bRemove = true;
		TriggerImpactFX();
	}

	static public void Add(Bullet b)
	{
		Bullet.s_AllBullets.Add(b);
	}
	
	static public void Remove(Bullet b)
	{
		if(Bullet.s_AllBullets.Contains(b))
		{
			Bullet.s_AllBullets.Remove(b);
		}
	}

	static public void Flush()
	{
		Bullet.s_AllBullets.Clear();
	}
}
