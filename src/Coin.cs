/*
 * Spins a dropped coin and bounces its mesh once, then shrinks it over its last half second of
 * life. Once the bounce is over, it awards its score and plays the pickup sound when the player
 * comes within two units.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
	public int m_ScoreValue = 250;
	public float m_LifeTime = 8.0f;
	public GameObject m_CoinMesh;
	private Vector3 m_vBaseScale;
	private Vector3 m_vBasePos;
	private float m_fLifeTime;
	private float m_fBounceAnim;

	void Start()
	{
		m_fLifeTime = m_LifeTime;
		m_vBaseScale = transform.localScale;
		m_vBasePos = m_CoinMesh.transform.localPosition;
		m_fBounceAnim = 1.0f;
	}
	
	void Update()
	{
		m_fLifeTime -= Time.deltaTime;
		transform.Rotate(0, Time.deltaTime*360, 0);

		if(m_fBounceAnim > 0.0f)
		{
			m_fBounceAnim = Mathf.Max(m_fBounceAnim-Time.deltaTime*2.0f, 0.0f);
			// The bounce counter falls from 1 to 0 in half a second, so the mesh peaks 15 units up
			// after 0.25 seconds and lands back on its base position.
			float bounce = Mathf.Sin(m_fBounceAnim*Mathf.PI)*15;
			Vector3 newPos = m_vBasePos;
			newPos.y += bounce;
			m_CoinMesh.transform.localPosition = newPos;
		}

		if(m_fLifeTime < 0.5f)
		{
			if(m_fLifeTime <= 0)
			{
				GameObject.Destroy(gameObject);
			}
			else
			{
				Vector3 newScale = m_vBaseScale*(m_fLifeTime*2.0f);
				transform.localScale = newScale;
			}
		}

		if(m_fBounceAnim <= 0.0f)
		{
			GameController gc = GameController.GetInstance();
			if(gc)
			{
				GameObject vGOPlayer = gc.GetPlayer();
				if(vGOPlayer != null)
				{
					if((vGOPlayer.transform.position-transform.position).sqrMagnitude < 4.0f)
					{
						GameObject.Destroy(gameObject);
						gc.AddScore(m_ScoreValue, true, transform.position);
						gc.CollectCoin();
					}
				}
			}
		}
	}
}
