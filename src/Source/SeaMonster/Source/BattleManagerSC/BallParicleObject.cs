/*
 * Ties a cell ID to its ball particle object; starts at zero and null.
 */
using UnityEngine;

public class BallParicleObject
{
    public int m_nCellID;
    public GameObject m_objBallParticle;

    public BallParicleObject()
    {
        m_nCellID = 0;
        m_objBallParticle = null;
    }
}
