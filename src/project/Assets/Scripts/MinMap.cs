/*
 * Manages one minimap UI object, and the camera that renders it, entirely through static state.
 * Create builds the minimap from a prefab under the battle UI's minimap node the first time it is
 * requested while UseMinMap is on and the battle state is current; after that it only reactivates
 * it. SetCameraRoot may be called before or after Create: the root is stored, and the camera is
 * placed under it once both exist.
 */
using UnityEngine;

public class MinMap : MonoBehaviour {

    #region Entity
    private static Camera m_minMapCamera = null;
    private static GameObject m_objRoot = null;
    private static GameObject m_mapmask = null;
    private static Vector3 orgrot;
    #endregion

    #region method
    private static MinMap m_instance = null;
    private static bool m_bUseMinMap = false;

    public static MinMap Instance { get { return m_instance;}}

    public static bool UseMinMap
    {
        get { return m_bUseMinMap; }
        set { m_bUseMinMap = value; }
    }

    public static MinMap Create()
    {
        if (!m_bUseMinMap)
        {
            return null;
        }

        // A destroyed instance also compares equal to null under Unity's equality, so a new one is
        // built.
        if (m_instance == null)
        {
            // The state check applies only to a first build; an existing hidden instance is
            // reactivated in any state.
            if (StateManager.share.current != StateBattleManager.share)
            {
                return null;
            }

            GameObject obj = ResManager.LoadRes<GameObject>("prefabs/MinMap");
            GameObject ggg = GameObject.Instantiate(obj);

            GameObject pParent = GenericHelper.FindChildByName(StateBattleMain.share.uiroot, "minimap", false);
            ggg.transform.parent = pParent.transform;
            ggg.transform.localPosition = Vector3.zero;
            ggg.transform.localScale = new Vector3(1, 1, 1);
            m_mapmask = GenericHelper.FindChildByName(ggg, "MapMask", true);
            // Saved so that rotOftop and rotRestore turn the mask relative to the prefab's own
            // angle.
            orgrot = m_mapmask.transform.localEulerAngles;
            if (ggg.GetComponent<MinMap>() == null)
                ggg.AddComponent<MinMap>();
            m_instance = ggg.GetComponent<MinMap>();
            m_minMapCamera = ggg.GetComponentInChildren<Camera>();

            if (m_objRoot != null && m_minMapCamera != null)
            {
                m_minMapCamera.transform.parent = m_objRoot.transform;
                // Places the camera 10 units above the root, pitched 90 degrees to look straight
                // down.
                m_minMapCamera.transform.localPosition = new Vector3(0, 10, 0);
                m_minMapCamera.transform.localEulerAngles = new Vector3(90, 0f, 0f);
                m_minMapCamera.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else
        {
            if(m_instance.gameObject.activeSelf)
            {
                return m_instance;
            }
        }
            
        m_instance.gameObject.SetActive(true);
        return m_instance;
    }

    public static bool IsOpenMinMap()
    {
        // Uses activeSelf, so an instance hidden only by a parent still counts as open.
        if (m_instance != null && m_instance.gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }

    public static void SetCameraRoot(GameObject objRoot)
    {
        if (objRoot != null && m_minMapCamera != null)
        {
            m_minMapCamera.transform.parent = objRoot.transform;
            m_minMapCamera.transform.localPosition = new Vector3(0, 10, 0);
            m_minMapCamera.transform.localEulerAngles = new Vector3(90, 0f, 0f);
            m_minMapCamera.transform.localScale = new Vector3(1, 1, 1);
        }

        m_objRoot = objRoot;
    }

    void Start() {
       
    }

    void Update() {
    }

    /// <summary>
    /// Adds 45 degrees about z to the saved angle; Create must have run first so that the mask is
    /// set.
    /// </summary>
    public void rotOftop()
    {
        m_mapmask.transform.localEulerAngles = new Vector3(orgrot.x, orgrot.y, orgrot.z + 45f);
    }
    public void rotRestore()
    {
        m_mapmask.transform.localEulerAngles = new Vector3(orgrot.x, orgrot.y, orgrot.z);
    }
    #endregion
}
