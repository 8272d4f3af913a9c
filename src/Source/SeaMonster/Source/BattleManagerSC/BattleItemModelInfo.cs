/*
 * Wraps a model's UnitInfo with a delete flag, starting null and false.
 */
using UnityEngine;

public class BattleItemModelInfo {
    public UnitInfo  m_UnitInfo;      //模型信息
    public bool m_bDelete;

    public BattleItemModelInfo()
    {
        m_UnitInfo = null;
        m_bDelete = false;
    }
}
