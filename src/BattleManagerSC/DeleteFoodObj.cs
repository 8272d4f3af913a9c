/*
 * Pairs a food cell with a player cell; both start null.
 */
using UnityEngine;

public class DeleteFoodObj
{
    public CellInfo m_foodInfo;
    public CellInfo m_playerInfo;

    public DeleteFoodObj()
    {
        m_foodInfo = null;
        m_playerInfo = null;
    }
}
