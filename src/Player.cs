using UnityEngine;

/// <summary>
/// The player moves on the ground with WASD, faces the ground point under the mouse and fires while
/// mouse button 0 is held, until it is dead.
/// </summary>
public class Player : MonoBehaviour {
	public float m_Speed = 8.0f;
	public float m_FireInterval = 0.05f;
	private GameController m_GC;
	private float m_fFireTimer = 0.0f;
	private bool m_bDead = false;

	public void Init(GameController gc)
	{
		m_GC = gc;
	}

	void Update()
	{
		if(m_bDead)
		{
			return;
		}

		// W is +z and D is +x.
		Vector3 vMove = new Vector3();
		vMove.x = (Input.GetKey(KeyCode.D)?1.0f:0.0f)-(Input.GetKey(KeyCode.A)?1.0f:0.0f);
		vMove.z = (Input.GetKey(KeyCode.W)?1.0f:0.0f)-(Input.GetKey(KeyCode.S)?1.0f:0.0f);
		vMove.Normalize();
		rigidbody.velocity = vMove*m_Speed;

		// Face the point where the mouse ray meets the ground at the player's height.
		Ray r = m_GC.GetCamera().camera.ScreenPointToRay(Input.mousePosition);
		Plane ground = new Plane(Vector3.up, transform.position);
		float fDist;
		if(ground.Raycast(r, out fDist))
		{
			transform.LookAt(r.GetPoint(fDist));
		}

		m_fFireTimer = Mathf.Max(0.0f, m_fFireTimer-Time.deltaTime);
		if(Input.GetMouseButton(0) && m_fFireTimer <= 0.0f)
		{
			m_fFireTimer = m_FireInterval;
			GameObject newBullet = MonoBehaviour.Instantiate(m_GC.GetBullet()) as GameObject;
			newBullet.transform.parent = m_GC.GetActiveLevel().transform;
			newBullet.transform.localPosition = transform.localPosition;
			newBullet.transform.localRotation = transform.localRotation;
		}
	}

	public void Dead()
	{
		m_bDead = true;
		rigidbody.velocity = new Vector3();
	}

	public bool IsDead()
	{
		return m_bDead;
	}
}
