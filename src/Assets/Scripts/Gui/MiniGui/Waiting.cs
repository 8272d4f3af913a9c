/*
 * Shows a loading overlay through one static instance. Create builds a host object and puts the
 * loading prefab under the 2D GUI root, and the static helpers then act on that instance. ShowBg,
 * HideBg and Destroy do nothing until Create has run, and Destroy clears the instance so Create
 * can run again.
 */
using UnityEngine;

public class Waiting : MonoBehaviour
{
    public static Waiting share = null;
    public static Waiting Create()
    {
        share = new GameObject("Waiting", typeof(Waiting)).GetComponent<Waiting>();
        share.transform.parent = StateManager.share.gui_2d_root.transform;
        share.Init();

        return share;
    }

    public static void Destroy()
    {
        if (share == null)
            return;

        // The prefab is parented to the GUI root rather than to this host, so destroying the host
        // alone would leave it behind.
        share.DestroyUI();
        GameObject.Destroy(share.gameObject);
        share = null;
    }

    public static void ShowBg()
    {
        if (share == null)
            return;
        GameObject tmpBg = GenericHelper.FindChildByName(share.mUIRoot, "bg", true);
        if(tmpBg != null)
        {
            tmpBg.SetActive(true);
        }
    }

    public static void HideBg()
    {
        if (share == null)
            return;
        GameObject tmpBg = GenericHelper.FindChildByName(share.mUIRoot, "bg", true);
        if (tmpBg != null)
        {
            tmpBg.SetActive(false);
        }
    }

    void Update() { }

    void Init()
    {
        CreateUi();
    }
    public void DestroyUI()
    {
        Destroy(mUIRoot); 
    }
    public GameObject mUIRoot;

    private void CreateUi()
    {
        CreateUIRoot("UI/ui_fx_loading");
    }
    protected virtual void CreateUIRoot(string name)
    {
        GameObject prefab = ResManager.LoadRes<GameObject>(name);
        mUIRoot = NGUITools.AddChild(StateManager.share.gui_2d_root, prefab);

        //camera
        UIAnchor[] anchs = mUIRoot.transform.GetComponentsInChildren<UIAnchor>(true);
        // Each anchor is pointed at the 2D GUI camera so the overlay lays out against it.
        foreach (UIAnchor anch in anchs)
        {
            anch.uiCamera = StateManager.share.gui_2d_camera;
        }
    }

}
