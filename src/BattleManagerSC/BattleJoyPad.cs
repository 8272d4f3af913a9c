/*
 * Drives the on-screen battle joystick. Create builds one instance from the "ui_joypad" prefab
 * under the 2D GUI root and keeps it in a static field. SetPosition places the pad where the
 * pointer hits ground and records the pad's screen centre. OnUpdate must be called from outside
 * each frame: it drags the "Circle" knob after the pointer, clamps it to a 60-unit radius, and
 * passes an angle and a 0-to-1 strength to BattleManager.PlayerMove.
 */
using UnityEngine;
using PVPWorld;

public class BattleJoyPad : MonoBehaviour
{
    #region members
    static BattleJoyPad mshare = null;
    protected Vector3           originPosition;
    protected GameObject        circle;
    protected Ray               ray;
    protected LayerMask         mask;
    protected RaycastHit        hitinfo;
    #endregion members
    #region Attribute
    static public float    FixedDegree = -50.0f;
    public bool            m_bReverse = false;
    public bool            m_bCanController = true;
    static public BattleJoyPad share
    {
        get
        {
            return mshare;
        }
    }
    #endregion Attribute
    static public void Create()
    {
        GameObject obj = ResManager.LoadRes<GameObject>("ui_joypad");
        GameObject panel = GameObject.Instantiate(obj) as GameObject;
        panel.transform.parent = StateManager.share.gui_2d_root.transform;

        mshare = panel.AddComponent<BattleJoyPad>();
        mshare.Init();
    }
    public void Init()
    {
        circle = GenericHelper.FindChildByName(this.gameObject, "Circle", false);
        // Resets scale to 1 after parenting, because reparenting keeps world scale and can leave a
        // different local scale.
        this.gameObject.transform.localScale = new Vector3(1, 1, 1);
    }
    public void SetPosition(Vector3 position)
    {
        // Builds a one-bit mask for the "ground" layer (layer 8 would give 2^8 = 256). OnUpdate
        // reuses this mask, so before this runs its raycast uses a zero mask and falls back to the
        // raw pointer position.
        mask = (int)Mathf.Pow(2, LayerMask.NameToLayer("ground"));
        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hitinfo, 1000, mask))
        {
            Vector3 temp = Camera.main.WorldToScreenPoint(hitinfo.point);
            temp.z = 0;

            // The pad keeps its offset from the knob: the knob jumps to the hit point and the pad
            // shifts by the same amount.
            Vector3 offsetPosition = this.transform.position - circle.transform.position;

            Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(temp);
            circle.transform.position = pos;

            Vector3 worldpos = pos + offsetPosition;
            this.transform.position = worldpos;
            // Stores the pad centre in UI-camera screen space with depth dropped; OnUpdate
            // measures direction from it.
            this.originPosition = UICamera.currentCamera.WorldToScreenPoint(worldpos);
            this.originPosition.z = 0;
        }


    }
    public virtual void Hide()
    {
        gameObject.SetActive(false);

		if (BattleManager.share.controllerPlayer != null) {
			BattleManager.share.controllerPlayer.HideArrow();
		}
    }
    public virtual void Show()
    {
        gameObject.SetActive(true);

		if (BattleManager.share.controllerPlayer != null) {
			BattleManager.share.controllerPlayer.ShowArrow();
		}
    }
    public bool IsHide()
    {
        return !this.gameObject.activeSelf;
    }
    public virtual void DestroyMyself()
    {
        mshare = null;
        GameObject.Destroy(this.gameObject);
    }
	/// <summary>
    /// //update
    /// </summary>
    public void OnUpdate()
    {
        if (IsHide()) return;

        if (Camera.main == null)
        {
			return;
        }

		if (!m_bCanController) {
			return;
		}

        Vector3 mousePosition = Input.mousePosition;
        // With two or more touches, the first touch steers instead of the mouse position.
        if (Input.touches.Length >= 2)
        {
            mousePosition = new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0);
        }

        ray = Camera.main.ScreenPointToRay(mousePosition);
        if (Physics.Raycast(ray, out hitinfo, 1000, mask))
        {
            Vector3 temp = Camera.main.WorldToScreenPoint(hitinfo.point);
            temp.z = 0;
            mousePosition = temp;
        }
        Vector3 pos    = UICamera.currentCamera.ScreenToWorldPoint(mousePosition);
        circle.transform.position = pos;

        float k = 0.0f;
        // Distance of the knob from the pad centre in local units, measured before any clamping.
        float dist = Vector3.Distance(circle.transform.localPosition, Vector3.zero);
        if (dist < 60.0f)
        {
            // For example, a distance of 30 gives k = 0.5. At 60 or more the knob is pinned to the
            // rim and k is 1.
            k = dist / 60.0f;
        }
        else
        {
            Vector3 v = mousePosition - originPosition;
            v = v.normalized;
            circle.transform.localPosition = v * 60.0f;
            k = 1.0f;
        }

        if (dist > 0.0f)
        {
            float degree = MoveHelper.CalacAngleOfCenterInXY(originPosition, mousePosition);
            degree += FixedDegree;
            // Wraps the angle into 0..360; for example, a raw 20 plus -50 gives -30, which becomes
            // 330.
            if (degree < 0.0f)
            {
                degree += 360.0f;
            }

            if(m_bReverse)
            {
                // Reverse flips the direction: 330 becomes 150, and 50 becomes -130, which becomes
                // 230.
                degree -= 180.0f;
                if(degree < 0)
                {
                    degree += 360.0f;
                }
            }

            BattleManager.share.PlayerMove(degree, k);
        }
    }

}
