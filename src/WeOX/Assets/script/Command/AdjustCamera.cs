using UnityEngine;

public class AdjustCamera : MonoBehaviour
{
    private Camera m_Camera;
    private float  m_fDefaultScreenWidth = 1280;
    private float  m_fDefaultScreenHeight = 720;

    // Use this for initialization
    void Start()
    {
        m_Camera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
