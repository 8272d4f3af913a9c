/*
 * Runs a second camera that follows one battle target, with all state static, so every caller
 * shares one camera, target and target list. Create builds the camera from a prefab under the
 * battle UI once and reuses it afterwards. SetCameraRoot picks the object the camera is parented
 * to, SetCameraTarget or ChangeTarget pick what it follows and how far back, and SetEnable shows
 * or hides its panel. Update keeps the camera at that distance behind the target along its own
 * forward direction.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnotherCamera : MonoBehaviour
{
    private static AnotherCamera m_instance = null;
    private static Camera m_anotherCamera = null;
    private static GameObject m_objPanel = null;
    private static GameObject m_objRoot = null;
    private static GameObject m_objTarget = null;
    /// <summary>
    /// Public, so callers add entries; Create and SetCameraTarget(null) clear it, the latter first
    /// calling Hide on each non-null entry.
    /// </summary>
    public static List<CellInfo> m_TargetList = new List<CellInfo>();
    public static int m_nTargetID = 0;
    public static float m_fBaseDistance = 25;
    public static float m_fDistance = 25;
    //判断是否用远镜头
    private static bool m_bUseAnotherCamera=false;

    private static string m_sParticleName = string.Empty;

    public static AnotherCamera Instance
    {
        get { return m_instance; }
    }

    public static bool UseAnotherCamera
    {
        get {
            return m_bUseAnotherCamera; }
        set { m_bUseAnotherCamera = value; }
    }

    public static string ParticleName
    {
        get { return m_sParticleName; }
        set { m_sParticleName = value; }
    }

    public static GameObject TargetObject
    {
        get { return m_objTarget; }
    }

    public static AnotherCamera Create()
    {

        // With the flag off, or outside the battle state below, Create returns null, so callers
        // must check the result.
        if (!m_bUseAnotherCamera)
        {
            return null;
        }

        if (m_instance == null)
        {
            if (StateManager.share.current != StateBattleManager.share)
            {
                return null;
            }

            GameObject objPrefab = ResManager.LoadRes<GameObject>("prefabs/AnotherCamera");
            GameObject objAnotherCamera = GameObject.Instantiate(objPrefab) as GameObject;
            GameObject objRoot = GenericHelper.FindChildByName(StateBattleMain.share.uiroot, "anothercamera", false);
            objAnotherCamera.transform.parent = objRoot.transform;
            objAnotherCamera.transform.localPosition = Vector3.zero;
            objAnotherCamera.transform.localScale = new Vector3(1, 1, 1);
            if (objAnotherCamera.GetComponent<AnotherCamera>() == null)
            {
                objAnotherCamera.AddComponent<AnotherCamera>();
            }
            m_instance = objAnotherCamera.GetComponent<AnotherCamera>();
            m_anotherCamera = objAnotherCamera.GetComponentInChildren<Camera>();

            // If SetCameraRoot already ran, the camera moves under that root now with the same
            // offset and angles SetCameraRoot uses.
            if (m_objRoot != null && m_anotherCamera != null)
            {
                m_anotherCamera.transform.parent = m_objRoot.transform;
                m_anotherCamera.transform.localPosition = new Vector3(0, 25, 0);
                m_anotherCamera.transform.localEulerAngles = new Vector3(45, -50, 0);
                m_anotherCamera.transform.localScale = new Vector3(1, 1, 1);
            }

            m_objPanel = GenericHelper.FindChildByName(objAnotherCamera, "CameraPanel", false);

        }
        else if(m_instance.gameObject.activeSelf)
        {
            // An existing active camera is returned as is, keeping its panel state and target
            // list.
            return m_instance;
        }

        // Reached for a new camera or an inactive existing one: it is shown with its panel hidden
        // and an empty target list.
        m_instance.gameObject.SetActive(true);
        m_objPanel.SetActive(false);
        m_TargetList.Clear();
        return m_instance;
    }

    public static bool IsOpenAnotherCamera()
    {
        // True only after SetEnable(true) has shown the panel, not merely when the camera exists.
        if (m_objPanel != null && m_objPanel.gameObject.activeSelf)
        {
            return true;
        }

        return false;
    }

    public static void SetCameraRoot(GameObject objRoot)
    {
        if(objRoot != null && m_anotherCamera != null)
        {
            m_anotherCamera.transform.parent = objRoot.transform;
            m_anotherCamera.transform.localPosition = new Vector3(0, 25, 0);
            m_anotherCamera.transform.localEulerAngles = new Vector3(45, -50, 0);
            m_anotherCamera.transform.localScale = new Vector3(1, 1, 1);
        }
        // The root is stored even when no camera exists yet, so a later Create can parent the
        // camera to it.
        m_objRoot = objRoot;
    }
    
    public static void SetCameraTarget(GameObject objTarget, int nTargetID = 0)
    {
        if(objTarget == null)
        {
            m_objTarget = null;
            m_nTargetID = 0;
            SetEnable(false);
            for( int i = 0; i < m_TargetList.Count; i++ )
            {
                if( m_TargetList[i] != null )
                {
                    m_TargetList[i].Hide();
                }
            }
            m_TargetList.Clear();
        }
        else
        {
            // A second target is ignored while one is set; ChangeTarget or SetCameraTarget(null)
            // is needed to switch.
            if( m_objTarget != null )
            {
                return;
            }
            m_objTarget = objTarget;
            m_nTargetID = nTargetID;
            float fsizex = m_objTarget.transform.localScale.x;
            float fBili = fsizex / 1.3f;
            // Example: x scale 2.6 gives 2.6 / 1.3 = 2, and 25 × (2 + 1) = 75 with the default
            // base distance.
            m_fDistance = m_fBaseDistance * (fBili + 1);
            SetEnable(true);
        }
    }

    /// <summary>
    /// Replaces the target without the one-target check or any panel change; objTarget must not be
    /// null, since its transform is read at once. Here scale 2.6 gives 25 × (2.6 + 1) = 90.
    /// </summary>
    public static void ChangeTarget(GameObject objTarget, int nTargetID = 0)
    {
        m_objTarget = objTarget;
        m_nTargetID = nTargetID;
        float fsizex = m_objTarget.transform.localScale.x;
        float fBili = fsizex / 1.0f;
        m_fDistance = m_fBaseDistance * (fBili + 1);
    }

    public static void SetEnable(bool bEnable)
    {
        if( m_objPanel != null )
        {
            m_objPanel.SetActive(bEnable);
        }
    }

		// Use this for initialization
		void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (m_objRoot != null && m_objTarget != null && m_anotherCamera != null)
        {
            // 靠近目标 从摄像机的forward定义方向，起点指向终点的矢量，乘以distance得到offset
            var slope = m_anotherCamera.transform.forward;
            // Example: forward (0, 0, 1), distance 75 and a target at (0, 0, 100) put the camera
            // at (0, 0, 25), facing the target.
            m_anotherCamera.transform.position = m_objTarget.transform.position- slope * m_fDistance;
        } 
    }
}
