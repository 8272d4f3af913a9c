/*
 * Holds one daily task row as private fields behind get/set properties: ID, name, description,
 * image, whether the jump is direct, the star count it needs, two jump parameters, type, money and
 * jewel rewards, plus typeid, day and an items list. The constructor runs init, which resets every
 * field, so strings start empty rather than null and items starts as a fresh empty list. No
 * property checks or changes what it stores.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyTaskConfig
{
    //任务ID，唯一编号
    private int m_nDailyTaskID;
    //任务名称
    private string m_sDailyTaskName;
    //任务说明
    private string m_sDailyTaskDes;
    //任务图片
    private string m_sDailyTaskImg;
    //是否可直接跳转界面（可直接为true，需要时间开启为false）
    private bool m_bDailyTaskCanGo;
    //到达跳转界面所需的星级
    private int m_nDailyTaskOpenStar;
    //到达前往界面的id1
    private int m_nDailyTaskParam1;
    //到达前往界面的id2
    private int m_nDailyTaskParam2;
    //任务类型
    private int m_nDailyTaskType;
    //奖励金币数量
    private int m_nDailyTaskMoney;
    //奖励钻石数量
    private int m_nDailyTaskJewel;

    private int m_typeid;
    private int m_day;

    /// <summary>
    /// The null initializer is replaced by init during construction, so items is null only if a
    /// caller assigns null through the setter.
    /// </summary>
    private List<int> m_items = null;

    public DailyTaskConfig()
    {
        init();
    }

    private void init()
    {
        m_nDailyTaskID = 0;
        // Strings start empty, so callers can read them without null checks until a setter stores
        // null.
        m_sDailyTaskName = string.Empty;
        m_sDailyTaskDes = string.Empty;
        m_sDailyTaskImg = string.Empty;
        m_bDailyTaskCanGo = false;
        m_nDailyTaskOpenStar = 0;
        m_nDailyTaskParam1 = 0;
        m_nDailyTaskParam2 = 0;
        m_nDailyTaskType = 0;
        m_nDailyTaskMoney = 0;
        m_nDailyTaskJewel = 0;
        m_typeid = 0;
        m_day = 0;
        m_items = new List<int>();
    }

    //Property ： m_nDailyTaskID
    public int DailyTaskID
    {
        get { return m_nDailyTaskID; }
        set { m_nDailyTaskID = value; }
    }

    //Property ： m_sDailyTaskName
    public string DailyTaskName
    {
        get { return m_sDailyTaskName; }
        set { m_sDailyTaskName = value; }
    }

    //Property ： m_sDailyTaskDes
    public string DailyTaskDes
    {
        get { return m_sDailyTaskDes; }
        set { m_sDailyTaskDes = value; }
    }

    //Property ： m_sDailyTaskImg
    public string DailyTaskImg
    {
        get { return m_sDailyTaskImg; }
        set { m_sDailyTaskImg = value; }
    }

    //Property ： m_bDailyTaskCanGo
    public bool DailyTaskCanGo
    {
        get { return m_bDailyTaskCanGo; }
        set { m_bDailyTaskCanGo = value; }
    }

    //Property ： m_nDailyTaskOpenStar
    public int DailyTaskOpenStar
    {
        get { return m_nDailyTaskOpenStar; }
        set { m_nDailyTaskOpenStar = value; }
    }

    //Property ： m_nDailyTaskParam1
    public int DailyTaskParam1
    {
        get { return m_nDailyTaskParam1; }
        set { m_nDailyTaskParam1 = value; }
    }

    //Property ： m_nDailyTaskParam2
    public int DailyTaskParam2
    {
        get { return m_nDailyTaskParam2; }
        set { m_nDailyTaskParam2 = value; }
    }

    //Property ： m_nDailyTaskType
    public int DailyTaskType
    {
        get { return m_nDailyTaskType; }
        set { m_nDailyTaskType = value; }
    }

    //Property ： m_nDailyTaskMoney
    public int DailyTaskMoney
    {
        get { return m_nDailyTaskMoney; }
        set { m_nDailyTaskMoney = value; }
    }

    //Property ： m_nDailyTaskJewel
    public int DailyTaskJewel
    {
        get { return m_nDailyTaskJewel; }
        set { m_nDailyTaskJewel = value; }
    }

    public int typeid
    {
        get { return m_typeid; }
        set { m_typeid = value; }
    }

    public int day
    {
        get { return m_day; }
        set { m_day = value; }
    }

    /// <summary>
    /// The getter hands out the stored list itself, so adding to it changes this config; the setter
    /// replaces the reference.
    /// </summary>
    public List<int> items
    {
        get { return m_items; }
        set { m_items = value; }
    }
}
