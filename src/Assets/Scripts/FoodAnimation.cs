/*
 * Bobs the object along local Y between the bottom and top limits at m_fSpeed units per second,
 * and reverses direction on reaching either limit.
 */
using UnityEngine;

public class FoodAnimation : MonoBehaviour {
	private Transform 	m_transFood;
	public float		m_fFoodTopPositionY = 0.2f;
	public float 		m_fFoodBottomPositionY = -0.2f;
	public float 		m_fSpeed = 1.0f;
	private bool		m_bUp = true;

	// Use this for initialization
	void Start () {
		m_bUp 		= true;
		m_transFood = gameObject.transform;
	}
	
	// Update is called once per frame
	void Update () {
		if (m_transFood != null)
		{
			if (m_bUp)
			{
				if ( m_transFood.localPosition.y < m_fFoodTopPositionY)
				{
					// A step can overshoot a limit by up to one frame's movement. With the
					// defaults, each 0.4-unit leg takes about 0.4 s.
					m_transFood.localPosition += Vector3.up *Time.deltaTime * m_fSpeed;
				}
				if (m_transFood.localPosition.y >= m_fFoodTopPositionY)
				{
					m_bUp = false;
				}
			}
			else
			{
				if ( m_transFood.localPosition.y > m_fFoodBottomPositionY)
				{
					m_transFood.localPosition += Vector3.down *Time.deltaTime *m_fSpeed;
				}
				if (m_transFood.localPosition.y <= m_fFoodBottomPositionY)
				{
					m_bUp = true;
				}
			}
		}
	}


}
