/*
 * Offline joystick that sends movement to TutorialManager instead of BattleManager and manages its
 * own arrow markers. Create stores the instance in its own static field and leaves the base
 * singleton untouched. Update repeats the base steering logic but pauses while the tutorial UI
 * shows and has no reverse option. SetPlayer collects player objects and their "arrow" children,
 * which Show and Hide toggle.
 */
using UnityEngine;
using System.Collections.Generic;


public class BattleJoyPadOffLine : BattleJoyPad 
{
  
    
    private List<GameObject> m_objPlayerList;
    private List<GameObject> m_objArrowList;
    

    public BattleJoyPadOffLine()
    {
    }

    protected static BattleJoyPadOffLine m_Share =  null;
    static public BattleJoyPadOffLine share
    {
        get
        {
            return m_Share;
        }
    }

    static public void Create()
    {
        GameObject obj = ResManager.LoadRes<GameObject>("ui_joypad");
        GameObject panel = GameObject.Instantiate(obj) as GameObject;
        
        panel.transform.parent = StateManager.share.gui_2d_root.transform;
        m_Share = panel.AddComponent<BattleJoyPadOffLine>();
        m_Share.Init();
    }

    /// <summary>
    /// Declared virtual without override, so it hides the base method; a call through a
    /// BattleJoyPad reference runs only the base version. The base call also clears BattleJoyPad's
    /// singleton field.
    /// </summary>
    public virtual void DestroyMyself()
    {
        base.DestroyMyself();
        m_Share = null;
        GameObject.Destroy(this.gameObject);
    }
    /// <summary>
    /// This also hides the base method. Through a BattleJoyPad reference, the base version runs and
    /// toggles the BattleManager player's arrow instead of this list.
    /// </summary>
    public virtual void Hide()
    {
		gameObject.SetActive(false);
		
		HideArrow();
    }
    public virtual void Show()
    {
		gameObject.SetActive(true);
		
		ShowArrow();
    }

    /// <summary>
    /// Unity calls this each frame, unlike the base OnUpdate, which must be called by hand. It
    /// reads the inherited mask, and only SetPosition sets that mask.
    /// </summary>
    public virtual void Update()
    {
        if (IsHide()) return;

        if (Camera.main == null){
			return;
        }

		if(TutorialManager.TutorialMgr.m_bTutorialUIDispaly)
		{	
			return;
		}
        
        Vector3 mousePosition = Input.mousePosition;
        if (Input.touches.Length >= 2)
        {
			// With several touches, skips the frame unless the pointer position matches the first
			// touch.
			if(mousePosition.x != Input.touches[0].position.x || mousePosition.y != Input.touches[0].position.y)
			{	
            	return;
            }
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
        // Uses the same 60-unit clamp as the base class; for example, a distance of 45 gives k =
        // 0.75.
        float dist = Vector3.Distance(circle.transform.localPosition, Vector3.zero);
        if (dist < 60.0f)
        {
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
            // Subtracts a fixed 50 rather than using FixedDegree, so changing that static has no
            // effect here. For example, a raw 30 becomes -20, which wraps to 340.
            degree -= 50.0f;
            if (degree < 0.0f)
            {
                degree += 360.0f;
            }
            
			TutorialManager.TutorialMgr.PlayerMove(degree, k);
        }
    }



	public void ShowArrow()
	{
		// Arrows appear only when the assist-arrow setting is on; HideArrow ignores the setting.
		if (!StateSettings.isAssistArrowOn) {
            return ;
        }

        // Before any SetPlayer call the list is null, so nothing happens.
        if (m_objArrowList == null)
        {
            return ;
        }

        for (int i = 0; i < m_objArrowList.Count; i++ )
        {
            if (m_objArrowList[i] != null)
            {
                m_objArrowList[i].SetActive(true);
            }
        }
	}

	public void HideArrow()
	{
        if (m_objArrowList == null)
        {
            return;
        }

        for (int i = 0; i < m_objArrowList.Count; i++)
        {
            if (m_objArrowList[i] != null)
            {
                m_objArrowList[i].SetActive(false);
            }
        }
	}

    /// <summary>
    /// Appends each non-null player and its "arrow" child at the same index in two parallel lists.
    /// Repeat calls add to earlier entries rather than replace them. ShowArrow and HideArrow skip
    /// null arrow entries.
    /// </summary>
    public void SetPlayer(GameObject objPlayer1, GameObject objPlayer2 = null, GameObject objPlayer3 = null, GameObject objPlayer4 = null, GameObject objPlayer5 = null, GameObject objPlayer6 = null)
    {
        if (m_objPlayerList == null)
        {
            m_objPlayerList = new List<GameObject>();
        }

        if (m_objArrowList == null)
        {
            m_objArrowList = new List<GameObject>();
        }

        if (objPlayer1 != null)
        {
            m_objPlayerList.Add(objPlayer1);

            GameObject objArrow = GenericHelper.FindChildByName(objPlayer1, "arrow");

            m_objArrowList.Add(objArrow);
        }

        if (objPlayer2 != null)
        {
            m_objPlayerList.Add(objPlayer2);

            GameObject objArrow = GenericHelper.FindChildByName(objPlayer2, "arrow");

            m_objArrowList.Add(objArrow);
        }

        if (objPlayer3 != null)
        {
            m_objPlayerList.Add(objPlayer3);

            GameObject objArrow = GenericHelper.FindChildByName(objPlayer3, "arrow");

            m_objArrowList.Add(objArrow);
        }

        if (objPlayer4 != null)
        {
            m_objPlayerList.Add(objPlayer4);

            GameObject objArrow = GenericHelper.FindChildByName(objPlayer4, "arrow");

            m_objArrowList.Add(objArrow);
        }

        if (objPlayer5 != null)
        {
            m_objPlayerList.Add(objPlayer5);

            GameObject objArrow = GenericHelper.FindChildByName(objPlayer5, "arrow");

            m_objArrowList.Add(objArrow);
        }

        if (objPlayer6 != null)
        {
            m_objPlayerList.Add(objPlayer6);

            GameObject objArrow = GenericHelper.FindChildByName(objPlayer6, "arrow");

            m_objArrowList.Add(objArrow);
        }
    }
}
