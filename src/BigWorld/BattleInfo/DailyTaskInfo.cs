/// <summary>
/// Tracks one daily task: its DailyTaskConfig, its state and its progress count, all behind plain
/// get/set properties. A new instance starts with a fresh empty config, state DTS_DOING and
/// progress 0. The DAILY_TASK_STATE values start at 1, so no state has the value 0.
/// </summary>
public class DailyTaskInfo
{
    //每日任务配置
    private DailyTaskConfig m_DailyConfig;
    // 每日任务状态
    private DAILY_TASK_STATE m_nDailyTaskState;
    // 当前每日任务进度
    private int m_nDailyTaskSchedule;

    public DailyTaskInfo()
    {
        init();
    }

    private void init()
    {
        m_DailyConfig = new DailyTaskConfig();
        m_nDailyTaskState = DAILY_TASK_STATE.DTS_DOING;
        m_nDailyTaskSchedule = 0;
    }

    // Property ：DailyTaskConfig
    public DailyTaskConfig DailyConfig
    {
        get { return m_DailyConfig; }
        set { m_DailyConfig = value; }
    }

    // Property ：DailyTaskState
    public DAILY_TASK_STATE DailyTaskState
    {
        get { return m_nDailyTaskState; }
        set { m_nDailyTaskState = value; }
    }

    // Property ：DailyTaskSchedule
    public int DailyTaskSchedule
    {
        get { return m_nDailyTaskSchedule; }
        set { m_nDailyTaskSchedule = value; }
    }

    // 每日任务的状态 m_nDailyTaskState
    public enum DAILY_TASK_STATE
    {
        // 进行中
        DTS_DOING = 1,
        // 已完成
        DTS_COMPLETED = 2,
        // 已领取
        DTS_GETREWARD = 3,
        DTS_MAX = 4,
    }

}
