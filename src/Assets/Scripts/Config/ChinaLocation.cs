/*
 * Builds a tree of named locations, where each node keeps its child nodes in a list along with a
 * city flag and lookups between a child's position and its name. Children are appended in call
 * order, so indexes follow insertion order.
 */
using System;
using System.Collections.Generic;

public class ChinaLocation
{
    private string m_sLocationName;
    public string LocationName
    {
        get { return this.m_sLocationName; }
        set { this.m_sLocationName = value; }
    }

    private List<ChinaLocation> m_lChildLocationName;
    public List<ChinaLocation> LChildLocationName
    {
        get { return this.m_lChildLocationName; }
        set { this.m_lChildLocationName = value; }
    }

    private bool m_bCity;
    public bool IsCity
    {
        get { return this.m_bCity; }
        set { this.m_bCity = value; }
    }


    public ChinaLocation()
    {
        init();
    }

    private void init()
    {
        this.m_sLocationName = string.Empty;
        this.m_lChildLocationName = new List<ChinaLocation>();
        this.m_lChildLocationName.Clear();
        this.m_bCity = false;
    }

    public bool AddChildLocation(ChinaLocation childLocation)
    {
        if (m_lChildLocationName == null || childLocation == null)
            return false;

        this.m_lChildLocationName.Add(childLocation);
        return true;
    }

    /// <summary>
    /// A node with no children counts as a leaf; a null list also returns true.
    /// </summary>
    public bool IsLastChild()
    {
        if (m_lChildLocationName == null || m_lChildLocationName.Count == 0)
            return true;

        return false;
    }

    public string GetChildName(int nIndex)
    {
        // Negative or out-of-range indexes give an empty string instead of throwing.
        if (m_lChildLocationName == null || nIndex < 0 || nIndex >= m_lChildLocationName.Count)
            return string.Empty;

        return m_lChildLocationName[nIndex].LocationName;
    }

    /// <summary>
    /// Returns the first matching index. An unknown name also yields 0, so it cannot be told apart
    /// from a match on the first child.
    /// </summary>
    public int GetChildIndexByName(string sName)
    {
        if (m_lChildLocationName == null)
            return 0;

        for (int i = 0; i < m_lChildLocationName.Count; i++)
        {
            if (m_lChildLocationName[i].LocationName == sName)
                return i;
        }

        return 0;
    }
}
