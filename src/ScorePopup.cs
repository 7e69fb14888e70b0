using UnityEngine;

/// <summary>
/// Shows a score change above where it happened, rises and is destroyed after its lifetime.
/// </summary>
public class ScorePopup : MonoBehaviour {
	public float m_LifeTime = 1.0f;
	public float m_RiseSpeed = 3.0f;
	private float m_fTimer = 0.0f;

	public void Init(int iScore)
	{
		// Signed and grouped like the HUD, e.g. +250 or -25,000.
		GetComponent<TextMesh>().text = (iScore > 0 ? "+" : "")+iScore.ToString("#,##0");
	}

	void Update()
	{
		transform.localPosition += new Vector3(0.0f, m_RiseSpeed*Time.deltaTime, 0.0f);
		m_fTimer += Time.deltaTime;
		if(m_fTimer >= m_LifeTime)
		{
			GameObject.Destroy(gameObject);
		}
	}
}
