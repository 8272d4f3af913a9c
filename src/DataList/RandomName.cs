/*
 * Picks random first and last names from two lists that callers fill through the public list
 * fields. Each list has its own System.Random, seeded from the current time, so separate runs pick
 * differently.
 */
using System.Collections.Generic;

public class RandomNameConfig
{
    public List<string> m_listFirstName;    // 随机名字列表 - 姓氏
    public List<string> m_listLastName;    // 随机名字列表名字
    public System.Random m_randFirstName;    // 姓氏随机器
    public System.Random m_randLastName;    // 随机名字随机器

    public RandomNameConfig()
    {
        init();
    }

    private void init()
    {
        m_listFirstName = new List<string>();
        m_listFirstName.Clear();
        m_listLastName = new List<string>();
        m_listLastName.Clear();

        int nSeedFirstName = 100;
        m_randFirstName = new System.Random(nSeedFirstName);
        long llSeedFirstName = System.DateTime.Now.Ticks * nSeedFirstName;//取得时间种子
        // The 64-bit tick product is folded to an int by OR-ing its low and high halves; a product
        // of 0x0000000100000002 gives 2 | 1 = 3.
        m_randFirstName = new System.Random((int)(llSeedFirstName & 0xffffffffL) | (int)(llSeedFirstName >> 32));

        int nSeedLastName = 200;
        long llSeedLastName = System.DateTime.Now.Ticks * nSeedLastName;//取得时间种子
        m_randLastName = new System.Random((int)(llSeedLastName & 0xffffffffL) | (int)(llSeedLastName >> 32));
    }

    public string GetRandFirstName()
    {
        // With an empty list Next returns 0 and the index throws ArgumentOutOfRangeException, so
        // the list must be filled first.
        int nFirstNameIndex = m_randFirstName.Next(0, m_listFirstName.Count);
        return m_listFirstName[nFirstNameIndex];
    }

    public string GetRandLastName()
    {
        int nFirstNameIndex = m_randLastName.Next(0, m_listLastName.Count);
        return m_listLastName[nFirstNameIndex];
    }

}
