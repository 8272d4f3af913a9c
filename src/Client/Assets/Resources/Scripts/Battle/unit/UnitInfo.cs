/*
 * Groups the cells of one battle unit and fans unit-wide orders out to each CellInfo in mCelllist:
 * facing, speed, destruction and the assist arrows. Facing calls pass degrees to the bodies and
 * store radians in each cell's direction.
 */
using System.Collections.Generic;

public class UnitInfo
{
    public UnitType type;
    public int id;
    public string mName;
    public string petname;
    public int modid;
    public string modname;
    public int skinid;
    public int teamid;
    public int weight;
    public int halo;
    public int trail;
    public int bullet;

    public float timeleft;
    public bool update = true;

    public int deadcount;
    public List<CellInfo> mCelllist = new List<CellInfo>();

    public string sModName;

    //玩家被控的时候标记
    public bool ServerControl = true;

    public float m_fWaterStartTime;
    public int m_nWaterTriggerID;
    public int m_nWaterItemID;
    public float m_fWaterLeftTime;//道具剩余时间

    public bool m_bFreeze = false;

    /// <summary>
    /// Setting name also overwrites petname with the same value.
    /// </summary>
    public string name
    {
        get
        {
            return mName;
        }
        set
        {
            mName = value;
            petname = mName;
        }
    }

    public void FaceTo(float deg)
    {
        foreach (CellInfo cellInfo in mCelllist)
        {
            if (cellInfo.body != null)
            {
                cellInfo.body.FaceTo(deg);
            }
            cellInfo.direction = (3.1415926f / 180.0f) * deg;
        }
    }
    public void ImmFaceTo(float deg)
    {
        foreach (CellInfo cellInfo in mCelllist)
        {
            if (cellInfo.body != null)
            {
                cellInfo.body.ImmFaceTo(deg);
            }
            cellInfo.direction = (3.1415926f / 180.0f) * deg;
        }
    }
    /// <summary>
    /// Each cell's speed is speedrate × its own maxspeed × fSpeedRate, so cells of one unit can
    /// move at different speeds; e.g. 0.5 × 8 × 1.2 = 4.8.
    /// </summary>
    public void Move(float speedrate)
    {
        foreach (CellInfo cellInfo in mCelllist)
        {
            cellInfo.SetSpeed(speedrate * cellInfo.maxspeed * cellInfo.fSpeedRate);
        }
    }
    public void Stop()
    {
        foreach (CellInfo cellInfo in mCelllist)
        {
            cellInfo.SetSpeed(0f);
        }
    }
    /// <summary>
    /// Cells with a body are destroyed now. Cells without one are flagged and queued on
    /// BattleManager's delete list. The list is then emptied, so this unit no longer reaches any of
    /// them.
    /// </summary>
    public void Destroy()
    {
        foreach (CellInfo cellInfo in mCelllist)
        {
            if (cellInfo.body != null)
            {
                cellInfo.Destroy();
            }else{
                cellInfo.m_bDestroy = true;
                BattleManager.share.m_BattleDeleteCellInfoList.Add(cellInfo);
            }
            
        }
        mCelllist.Clear();
    }

    /// <summary>
    /// Does nothing when the assist-arrow setting is off, whereas HideArrow hides regardless of the
    /// setting.
    /// </summary>
    public void ShowArrow()
    {
        if (!StateSettings.isAssistArrowOn)
            return;
        foreach (CellInfo cellInfo in mCelllist)
        {
            if (cellInfo.mArrow != null)
            {
                cellInfo.mArrow.SetActive(true);
            }
        }
    }
    public void HideArrow()
    {
        foreach (CellInfo cellInfo in mCelllist)
        {
            if (cellInfo.mArrow != null)
            {
                cellInfo.mArrow.SetActive(false);
            }
        }
    }

}
