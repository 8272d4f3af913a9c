/*
 * Spins the object about its Y axis while shrinking it to zero, and scales each child particle
 * system's start size and emitter radius by the same ratio. Start records the initial scale and
 * each system's base values in two lists. Update reads those values back by index into a fresh
 * GetComponentsInChildren array, so the child particle systems must stay the same, and in the same
 * order, after Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotateSelf : MonoBehaviour {
    public float m_fRotateSpeed = 25.0f;
    
    public float m_fScaleSpeed = 3.0f;
    private float m_fStartSize = 1.0f;

    private List<float> m_lParticleStartSize = new List<float>();
    private List<float> m_lParticleRadius = new List<float>();    

	void Start () {
        // Overrides the Inspector value: shrinking by twice the start scale per second takes half
        // a second, e.g. scale 2 loses 4 per second.
        m_fScaleSpeed = gameObject.transform.localScale.x * 2;
        m_lParticleStartSize.Clear();
        m_lParticleRadius.Clear(); 
        m_fStartSize = gameObject.transform.localScale.x;
        ParticleSystem[] pParticles = gameObject.GetComponentsInChildren<ParticleSystem>(true);
		if (pParticles != null)
		{
            for (int i = 0; i < pParticles.Length; i++)
			{
                if (pParticles[i] != null)
				{
                    m_lParticleStartSize.Add(pParticles[i].startSize);
                    ParticleSystem.ShapeModule pSharpModule = pParticles[i].shape;
                    m_lParticleRadius.Add(pSharpModule.radius);
				}
                
			}
		}
       
	}
	
	// Update is called once per frame
	void Update () {

        if (gameObject != null && m_fStartSize > 0.0f)
        {
            // Turns 25 degrees per frame by default, since the speed is not multiplied by
            // deltaTime.
            gameObject.transform.Rotate(new Vector3(0.0f, -1.0f, 0.0f) * m_fRotateSpeed);
            gameObject.transform.localScale -= new Vector3(1.0f, 1.0f, 1.0f) * Time.deltaTime * m_fScaleSpeed;
            if (gameObject.transform.localScale.x < 0.0f || gameObject.transform.localScale.y < 0.0f || gameObject.transform.localScale.z < 0.0f)
            {
                gameObject.transform.localScale = Vector3.zero;
            }

            float fCurSize = gameObject.transform.localScale.x;
            // Example: start scale 2 and current scale 1 give 0.5, which halves every recorded
            // size and radius.
            float fRadioScale = fCurSize / m_fStartSize;

            ParticleSystem[] pParticles = gameObject.GetComponentsInChildren<ParticleSystem>(true);
            if (pParticles != null)
            {
                for (int i = 0; i < pParticles.Length; i++)
                {
                    if (pParticles[i] != null)
                    {
                        pParticles[i].startSize = fRadioScale * m_lParticleStartSize[i];
                        ParticleSystem.ShapeModule pSharpModule = pParticles[i].shape;
                        pSharpModule.radius = fRadioScale * m_lParticleRadius[i];
                    }

                }
            }
		} 
	}
}
