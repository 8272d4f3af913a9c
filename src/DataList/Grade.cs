/*
 * Holds one grade entry: group ID, group name and order, three rewards each with a type, a
 * description, grade name, required star count, trophy icon and a list of per-rank values. Rank
 * values are appended in order through AddRankingInfo, so rank n is the value added n-th counting
 * from 0. GetRankingInfo and GetRankingCount read them back and return 0 instead of failing when
 * the list is null or the rank is out of range.
 */
using System.Collections.Generic;

public class GradeConfig
{
    private int mGroup;
    private string mGroupName;
    private int mGroupOrder;
    private int mReward1;
    private int mReward2;
    private int mReward3;
    private int mReward1Type;
    private int mReward2Type;
    private int mReward3Type;
    private string mDes;
    private string m_sGradeName;
    private int m_nNeedStarNum;
    private string m_sTrophyIcon;
    /// <summary>
    /// Public, so callers can replace it or set it to null; the methods below check for null before
    /// use.
    /// </summary>
    public List<int> m_lRanking;

    public GradeConfig()
    {
        init();
    }

    /// <summary>
    /// Only the grade name, star count, trophy icon and ranking list are set here; the group,
    /// reward and description fields keep their defaults of 0 and null until assigned.
    /// </summary>
    private void init()
    {
        m_sGradeName = string.Empty;
        m_nNeedStarNum = 0;
        m_sTrophyIcon = string.Empty;
        m_lRanking = new List<int>();
        m_lRanking.Clear();
    }

    public int     Group
    {
        get { return mGroup; }
        set { mGroup = value; }
    }

    public string GroupName
    {
        get { return mGroupName; }
        set { mGroupName = value; }
    }

    public int  GroupOrder
    {
        get { return mGroupOrder; }
        set { mGroupOrder = value; }
    }

    public int  Reward1
    {
        get { return mReward1; }
        set { mReward1 = value; }
    }

    public int  Reward2
    {
        get { return mReward2; }
        set { mReward2 = value; }
    }

    public int  Reward3
    {
        get { return mReward3; }
        set { mReward3 = value; }
    }

    public int Reward1Type
    {
        get { return mReward1Type; }
        set { mReward1Type = value; }
    }

    public int Reward2Type
    {
        get { return mReward2Type; }
        set { mReward2Type = value; }
    }

    public int Reward3Type
    {
        get { return mReward3Type; }
        set { mReward3Type = value; }
    }

    public string des
    {
        get { return mDes; }
        set { mDes = value; }
    }

    public string GradeName
    {
        get
        {
            return m_sGradeName;
        }
        set
        {
            m_sGradeName = value;
        }
    }

    public int NeedStarNum
    {
        get
        {
            return m_nNeedStarNum;
        }
        set
        {
            m_nNeedStarNum = value;
        }
    }

    public string TrophyIcon
    {
        get
        {
            return m_sTrophyIcon;
        }
        set
        {
            m_sTrophyIcon = value;
        }
    }

    public void AddRankingInfo(int nPoint)
    {
        // With a null list the value is dropped without any error.
        if (m_lRanking != null)
        {
            m_lRanking.Add(nPoint);
        }
    }

    /// <summary>
    /// Example: after adding 10 then 20, rank 1 gives 20, while rank 2 or -1 gives 0, the same as a
    /// stored 0.
    /// </summary>
    public int GetRankingInfo(int nRank)
    {
        if (m_lRanking == null || nRank < 0 || nRank >= m_lRanking.Count)
        {
            return 0;
        }
        else
        {
            return m_lRanking[nRank];
        }
    }
    public int GetRankingCount()
    {
        if (m_lRanking == null)
        {
            return 0;
        }
        else
        {
            return m_lRanking.Count;
        }
    }
}
