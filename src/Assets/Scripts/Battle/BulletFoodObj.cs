/*
 * Moves a food unit's model from a player cell to a target point along a parabolic arc, and plays
 * a hit effect on that cell when the flight begins. The first Update that can find the food model
 * binds it, places it on the cell whose id is m_nCellID, and works out the direction, speed and
 * arc. Later Updates advance it in S_FLYING until it reaches m_vLastPosition, then move to S_OVER,
 * where IsOver turns true. End can be called at any time to snap the model to the target and mark
 * it finished.
 */
using UnityEngine;

public class BulletFoodObj
{
    public int m_nCellID = 0;
    public int m_nFoodID = 0;

    /// <summary>
    /// Target point of the flight; only its x and z guide the movement and the landing check.
    /// </summary>
    public Vector3 m_vLastPosition = Vector3.zero;

    GameObject m_objBulletFood = null;
    GameObject m_objShadow = null;

    Vector3 m_vDir = Vector3.zero;
    /// <summary>
    /// Horizontal speed in units per second, set so the straight-line ground distance is covered in
    /// m_fTotleTime seconds.
    /// </summary>
    float m_fXSpeed = 0;

    /// <summary>
    /// Launch position and ground distance, kept so each frame's height can be taken from how far
    /// the model has travelled from here.
    /// </summary>
    Vector3 m_vOriPosition = Vector3.zero;
    float m_fOriDistance = 0;
    float m_fTime = 0;
    float m_fTotleTime = 1;

    /// <summary>
    /// Coefficients of the height curve y = A*x*x + B*x + C, filled by countFuncVar.
    /// </summary>
    float m_fFuncA = 0;
    float m_fFuncB = 0;
    float m_fFuncC = 0;

    /// <summary>
    /// Read by IsOver. It is set one Update after the state changes to S_OVER, or at once by End.
    /// </summary>
    bool m_bOver = false;

    STATE m_nState = STATE.S_FLYING;
    public enum STATE
    {
        S_FLYING,
        S_OVER,//=1
        S_MAX,
    }

    public BulletFoodObj()
    {
        m_nCellID = 0;
        m_nFoodID = 0;
        m_vLastPosition = Vector3.zero;

        m_objBulletFood = null;
        m_objShadow = null;
        m_bOver = false;
        m_nState = STATE.S_FLYING;

        m_fTotleTime = 1;
        m_fXSpeed = 0;

        m_vDir = Vector3.zero;
        m_vOriPosition = Vector3.zero;
        m_fOriDistance = 0;
        m_fTime = 0;

        m_fFuncA = 0;
        m_fFuncB = 0;
        m_fFuncC = 0;
    }

    public void Update()
    {
        // While no model is bound, each Update retries this setup. Once the food model is found it
        // stays bound even if no cell matches m_nCellID. In that case direction and speed stay
        // zero, and the next flying step ends at once because the travelled distance 0 is not less
        // than m_fOriDistance 0.
        if (m_objBulletFood == null)
        {
            UnitInfo unitNode = BattleManager.share.m_Foodlist.Find(x => x.id == m_nFoodID);
            if (unitNode != null && unitNode.mCelllist.Count > 0 && unitNode.mCelllist[0] != null && unitNode.mCelllist[0].body != null && unitNode.mCelllist[0].body.modelMain != null)
            {
                m_objBulletFood = unitNode.mCelllist[0].body.modelMain.gameObject;

                foreach(UnitInfo unitIter in BattleManager.share.m_playerlist)
                {
                    if(unitIter != null)
                    {
                        foreach(CellInfo cellIter in unitIter.mCelllist)
                        {
                            if(cellIter != null && cellIter.id == m_nCellID && cellIter.body != null && cellIter.body.modelMain != null)
                            {
                                m_objBulletFood.transform.position = cellIter.body.modelMain.position;

                                // Distance is measured on the ground plane with y dropped, so the
                                // height of the cell or target does not change the speed or the
                                // arc width.
                                float fDistance = Vector3.Distance(new Vector3(cellIter.body.modelMain.position.x, 0, cellIter.body.modelMain.position.z), new Vector3(m_vLastPosition.x, 0, m_vLastPosition.z));
                                m_fXSpeed = fDistance / m_fTotleTime;

                                //子弹发射方向
                                m_vDir = new Vector3(m_vLastPosition.x, 0, m_vLastPosition.z) - new Vector3(cellIter.body.modelMain.position.x, 0, cellIter.body.modelMain.position.z);
                                m_vDir = m_vDir.normalized;

                                m_fOriDistance = fDistance;
                                m_vOriPosition = m_objBulletFood.transform.position;

                                countFuncVar(fDistance);

                                // The shadow is looked up by the food body's GameObject. During
                                // flight it follows only x and z.
                                if (BattlePlayer.m_EnergyFoodList.ContainsKey(unitNode.mCelllist[0].body.gameObject))
                                {
                                    m_objShadow = BattlePlayer.m_EnergyFoodList[unitNode.mCelllist[0].body.gameObject];
                                }

                                Transform transHitParent = cellIter.body.modelMain.Find("hit");
                                // An existing hit effect on this cell is reused and restarted
                                // rather than created again.
                                Transform trans = cellIter.body.modelMain.Find("hit/BulletParticleHit");
                                if(trans == null)
                                {
                                    GameObject objCacheModel = null;
                                    // The effect prefab is loaded once and kept in the shared
                                    // model cache. A failed load is not cached, so the next launch
                                    // tries again.
                                    if (!BattleManager.m_ModelDictionary.TryGetValue("Effects/ball_hit", out objCacheModel))
                                    {
                                        objCacheModel = ResManager.LoadNGUIRes("Effects/ball_hit");
                                        if (objCacheModel != null)
                                        {
                                            BattleManager.AddModCache("Effects/ball_hit", objCacheModel);
                                        }
                                    }

                                    GameObject pb = NGUITools.AddChild(transHitParent != null ? transHitParent.gameObject : cellIter.body.modelMain.gameObject, objCacheModel);
                                    pb.name = "BulletParticleHit";

                                    pb.transform.localPosition = Vector3.zero;
                                    pb.transform.localEulerAngles = Vector3.zero;
                                    pb.transform.localScale = new Vector3(1, 1, 1);

                                    pb.SetActive(true);

                                    BallParicleObject ballparicle = new BallParicleObject();
                                    // The cell id is left at 0 on this record.
                                    ballparicle.m_nCellID = 0;
                                    ballparicle.m_objBallParticle = pb;

                                    float fParentScale = cellIter.body.modelMain.localScale.x;

                                    //对特效进行缩放
                                    float fScaleXZ = Mathf.Max(1.0f, fParentScale / 1.3f / 1.5f);
                                    fScaleXZ = Mathf.Min(5.0f, fScaleXZ);
                                    ParticleSystem[] arrPS = pb.GetComponentsInChildren<ParticleSystem>(true);
                                    if (arrPS != null)
                                    {
                                        for (int Index = 0; Index < arrPS.Length; ++Index)
                                        {
                                            if (arrPS[Index] != null)
                                            {
                                                arrPS[Index].startSize *= fScaleXZ;
                                                ParticleSystem.ShapeModule shapeModule = arrPS[Index].shape;
                                                shapeModule.radius *= fScaleXZ;
                                            }
                                        }
                                    }

                                    if (BattleManager.share.m_BallParticleList != null)
                                    {
                                        BattleManager.share.m_BallParticleList.Add(ballparicle);
                                    }
                                }
                                else
                                {
                                    //激活特效
                                    trans.gameObject.SetActive(false);
                                    trans.gameObject.SetActive(true);
                                    ParticleSystem[] arrPS = trans.GetComponentsInChildren<ParticleSystem>(true);
                                    if (arrPS != null)
                                    {
                                        for (int Index = 0; Index < arrPS.Length; ++Index)
                                        {
                                            if (arrPS[Index] != null)
                                            {
                                                arrPS[Index].Stop();
                                                arrPS[Index].Play();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            switch(m_nState)
            {
                case STATE.S_FLYING:
                    {
                        bool bOver = false;

                        Vector3 oldPosition = m_objBulletFood.transform.position;

                        Vector3 moveOffset = m_vDir * Time.deltaTime * m_fXSpeed;
                        m_objBulletFood.transform.position += moveOffset;

                        // Flight ends when the model is within 0.5 of the target on the ground, or
                        // has travelled at least the launch distance. The second test stops an
                        // overshoot when a large deltaTime carries it past the target.
                        if (Vector3.Distance(new Vector3(m_objBulletFood.transform.position.x, 0, m_objBulletFood.transform.position.z), new Vector3(m_vLastPosition.x, 0, m_vLastPosition.z)) < 0.5f
                            || Vector3.Distance(new Vector3(m_vOriPosition.x, 0, m_vOriPosition.z), new Vector3(m_objBulletFood.transform.position.x, 0, m_objBulletFood.transform.position.z)) >= m_fOriDistance)
                        {
                            // The snap puts y at 0, and getPositionY then gives about 0 here
                            // because the travelled distance equals m_fOriDistance.
                            m_objBulletFood.transform.position = new Vector3(m_vLastPosition.x, 0, m_vLastPosition.z);
                            bOver = true;
                        }

                        float fPosY = getPositionY(m_objBulletFood.transform.position);
                        m_objBulletFood.transform.position = new Vector3(m_objBulletFood.transform.position.x, fPosY, m_objBulletFood.transform.position.z);

                        // Rounding can leave the curve slightly below zero at the ends, so the
                        // height is clamped to the ground.
                        if (m_objBulletFood.transform.position.y < 0)
                        {
                            m_objBulletFood.transform.position = new Vector3(m_objBulletFood.transform.position.x, 0, m_objBulletFood.transform.position.z);
                        }

                        if (m_objShadow != null)
                        {
                            m_objShadow.transform.position = new Vector3(m_objBulletFood.transform.position.x, m_objShadow.transform.position.y, m_objBulletFood.transform.position.z);
                        }

                        if (bOver)
                        {
                            // The state change happens here, but IsOver only turns true on the
                            // next Update, when the S_OVER case runs.
                            m_nState = STATE.S_OVER;
                            m_fTime = 0;
                        }
                    }
                    break;

                case STATE.S_OVER:
                    {
                        m_bOver = true;
                    }
                    break;
            }
        }
    }

    public bool IsOver()
    {
        return m_bOver;
    }

    /// <summary>
    /// Binds the food model the same way Update does, if needed, so a flight ended before its first
    /// step still moves the food. Unlike the flight's own landing, it uses the target's full
    /// position, y included.
    /// </summary>
    public void End()
    {
        if(m_objBulletFood == null)
        {
            UnitInfo unitNode = BattleManager.share.m_Foodlist.Find(x => x.id == m_nFoodID);
            if (unitNode != null && unitNode.mCelllist.Count > 0 && unitNode.mCelllist[0] != null && unitNode.mCelllist[0].body != null && unitNode.mCelllist[0].body.modelMain != null)
            {
                m_objBulletFood = unitNode.mCelllist[0].body.modelMain.gameObject;
            }
        }

        if (m_objBulletFood != null)
        {
            m_objBulletFood.transform.position = m_vLastPosition;

            if (m_objShadow != null)
            {
                m_objShadow.transform.position = new Vector3(m_objBulletFood.transform.position.x, m_objShadow.transform.position.y, m_objBulletFood.transform.position.z);
            }
        }
        m_bOver = true;
    }

    /// <summary>
    /// Fits a downward parabola through (-d/2, 0) and (d/2, 0) with its peak at the configured
    /// height. Because B is 0, A = -C/(d/2)^2. Example: d = 4, peak 2 gives A = -2/4 = -0.5. A zero
    /// distance returns early, which leaves A, B and C as they were and avoids dividing by zero.
    /// </summary>
    void countFuncVar(float fDistance)
    {
        if(fDistance == 0)
        {
            return;
        }

        Vector2 vStartPos = new Vector2(-fDistance/2, 0);
        Vector2 vEndPos = new Vector2(fDistance / 2, 0);
        Vector3 vHeightPos = new Vector3(0, ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("FoodHighestpoint"));

        m_fFuncC = vHeightPos.y;
        m_fFuncB = 0;

        m_fFuncA = -m_fFuncC / (vStartPos.x * vStartPos.x);
    }

    /// <summary>
    /// Maps the travelled ground distance t to x = t - d/2, so the launch point is at x = -d/2 and
    /// the target at x = d/2. With d = 4 and peak 2, t = 1 gives x = -1 and y = -0.5 + 2 = 1.5, and
    /// t = 2 gives the peak of 2.
    /// </summary>
    float getPositionY(Vector3 vPos)
    {
        float fDistance = Vector3.Distance(new Vector3(m_vOriPosition.x, 0, m_vOriPosition.z), new Vector3(vPos.x, 0, vPos.z));
        float VarX = -(m_fOriDistance / 2) + fDistance;
        float PosY = m_fFuncA * VarX * VarX + m_fFuncB * VarX + m_fFuncC;

       return PosY;
    }
}
