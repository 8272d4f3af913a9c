/*
 * Flies one rocket plane toward a target, one step per Update call. InitRocketObj picks the
 * starting state. From there the plane climbs while pitching up to 90 degrees, cruises at a height
 * of at least 5, and then dives, pitching toward 180 degrees and steering across the ground toward
 * m_objTarget. Each step moves m_objRocket's transform and writes the pitch into its
 * BattlePlayer.DegInX. When the plane lands, the camera is handed to the target, a ground effect
 * is started through BattleManager, and m_bNeedDelete is raised if m_bBomp is set.
 */
using UnityEngine;

/// <summary>
/// 火箭飞机信息
/// </summary>
public class RocketObj
{
    /// <summary>
    /// The order matters: Update uses "less than S_DOWN" to mean climbing or cruising.
    /// </summary>
    public enum STATE
    {
        S_UP,
        S_FLY,
        S_DOWN,
        S_OVER,
        S_MAX
    };

    public int m_nPlayerID;              //玩家ID
    public int m_nRocketID;              //对应飞机ID
    public int m_nRocketTarget;           //目标ID
    public STATE m_nRocketState;         //飞机当前状态,0向上飞行,1平行飞,2俯冲,3结束飞行
    public GameObject m_objRocket;       //飞机模型
    public GameObject m_objTarget;       //目标模型
    public bool m_bBomp;             //不打开地图置为true
    public bool m_bNeedDelete;

    /// <summary>
    /// Pitch in degrees, written to DegInX: 0 at launch, 90 when level, 180 at the end of the dive.
    /// </summary>
    float m_fRotateAngle;              //旋转角度
    /// <summary>
    /// Seconds spent in the current state. It is reset on each state change and adds an
    /// accelerating vertical term.
    /// </summary>
    float m_fTime;                     //帧时间
    public RocketObj()
    {
        m_nPlayerID = 0;
        m_nRocketID = 0;
        m_nRocketTarget = 0;
        m_nRocketState = STATE.S_UP;

        m_objRocket = null;
        m_objTarget = null;

        m_fRotateAngle = 0;
        m_fTime = 0;

        m_bBomp = false;
        m_bNeedDelete = false;

    }

    /// <summary>
    /// Starting in S_FLY presets the pitch to 90, so no climb rotation is needed. Any other
    /// starting state begins at pitch 0 with the timer and flags cleared.
    /// </summary>
    public void InitRocketObj(STATE nState = STATE.S_UP)
    {
        if (nState == STATE.S_FLY)
        {
            m_fRotateAngle = 90.0f;
            m_fTime = 0;

            m_bBomp = false;
            m_bNeedDelete = false;
        }
        else
        {

            m_fRotateAngle = 0;

            m_fTime = 0;

            m_bBomp = false;
            m_bNeedDelete = false;
        }
        
        
        m_nRocketState = nState;
    }

    public void Update()
    {
        //非法性判断
        if (m_objRocket == null)
        {
            return;
        }

        switch (m_nRocketState)
        {
            //向上飞
            case STATE.S_UP:
                {
                    bool bUpfinish = false;
                    bool bRotatefinish = false;
                    Vector3 tempFromPosition = m_objRocket.transform.position;
                    //先是上升
                    Vector3 vec3Alphafall = new Vector3(0.0f, -1.0f * m_fTime, 0.0f);
                    //飞行器上升速度=飞行器升空加速度+飞行器掉落加速度             
                    Vector3 vec3Velocity = new Vector3(0, Time.deltaTime * 25.0f, 0) + vec3Alphafall;
                    // The vertical step is 25*dt minus the time already spent climbing, because
                    // m_fTime is added after the step is built. At 60 fps the step is about 0.42
                    // minus m_fTime, so it turns negative after roughly 0.42 s.
                    m_fTime += Time.deltaTime;

                    m_objRocket.transform.position += vec3Velocity;

                    // The climb ends on the first frame whose step would lower the plane, and the
                    // height is put back to the previous frame's y so the peak is kept.
                    if (m_objRocket.transform.position.y < tempFromPosition.y)
                    {
                        m_objRocket.transform.position = new Vector3(m_objRocket.transform.position.x, tempFromPosition.y, m_objRocket.transform.position.z);
                        bUpfinish = true;
                    }
                    //其次是旋转
                    if (m_fRotateAngle < 90.0f)
                    {
                        // At 480 degrees per second, 90 degrees is reached in about 0.19 s,
                        // usually before the climb peaks.
                        float _temp = Time.deltaTime * 480.0f;
                        m_fRotateAngle += _temp;

                        if (m_fRotateAngle > 90.0f)
                        {
                            m_fRotateAngle = 90.0f;
                        }

                        m_objRocket.GetComponent<BattlePlayer>().DegInX = m_fRotateAngle;
                    }
                    else
                    {
                        bRotatefinish = true;
                    }


                    // Both the rise and the rotation must be finished before cruising starts.
                    if (bUpfinish && bRotatefinish)
                    {
                        //进入STATE_SKY状态
                        m_nRocketState = STATE.S_FLY;
                        m_fTime = 0;
                    }
                }
                break;
            case STATE.S_DOWN:
                {

                    bool bDownFinishiFlag = false;
                    bool bDownRotateFinishiFlag = false;

                    float _velocity = 5.0f;

                    UnitInfo target = BattleManager.share.m_playerlist.Find(x => x.id == this.m_nRocketTarget);
                    if (target != null && target.mCelllist.Count > 0)
                    {
                        // The dive speed is at least 5. A target whose first cell is faster than 5
                        // sets it to that speed plus one: speed 7 gives 8, while speed 5 or 4
                        // keeps 5.
                        _velocity = target.mCelllist[0].GetSpeed() > _velocity ? (target.mCelllist[0].GetSpeed()+1) : _velocity;
                    }
                    //飞机往下走了
                    Vector3 source = m_objRocket.transform.position;

                    Vector3 vec3Alpfall = new Vector3(0.0f, 1.0f * m_fTime, 0.0f);
                    //飞行器加速度=飞行器向下加速度moveUp+飞行器降落加速度           
                    Vector3 vec3Velocity = new Vector3(0, Time.deltaTime * _velocity, 0) + vec3Alpfall;
                    //飞行器加速度=飞行器2英里以外直飞目的地加速度

					Vector3 v3Target = m_objTarget != null ? new Vector3(m_objTarget.transform.position.x, 0, m_objTarget.transform.position.z) : new Vector3(m_objRocket.transform.position.x, 0, m_objRocket.transform.position.z);
					// Only x and z are used, so steering ignores height. With no target, the
					// difference is zero and normalizing it gives zero, so the plane drops
					// straight down.
					Vector3 v3Rocket = new Vector3(m_objRocket.transform.position.x, 0, m_objRocket.transform.position.z);
					Vector3 v3Distance = (v3Target - v3Rocket) ;
					
					Vector3 dir = v3Distance.normalized;

                    // The ground speed is twice the dive speed. The drop per frame is _velocity*dt
                    // plus m_fTime, so the descent speeds up each frame.
                    Vector3 vec3Velocity2 = dir * Time.deltaTime * _velocity * 2;

                    m_fTime += Time.deltaTime;
                    m_objRocket.transform.position -= vec3Velocity;
                    m_objRocket.transform.position += vec3Velocity2;

                    // Touching the ground also counts the rotation as done, so the dive ends even
                    // if the pitch is below 180.
                    if (m_objRocket.transform.position.y <= 0.0f)
                    {
                        m_objRocket.transform.position = new Vector3(m_objRocket.transform.position.x, 0.0f, m_objRocket.transform.position.z);

                        bDownFinishiFlag = true;
                        bDownRotateFinishiFlag = true;
                    }

                    if (m_fRotateAngle < 180.0f)
                    {
                        // At 240 degrees per second, going from 90 to 180 takes 0.375 s.
                        float _temp = Time.deltaTime * 240.0f;
                        m_fRotateAngle += _temp;

                        if (m_fRotateAngle > 180.0f)
                        {
                            m_fRotateAngle = 180.0f;
                        }

                        m_objRocket.GetComponent<BattlePlayer>().DegInX = m_fRotateAngle;
                    }
                    else
                    {
                        bDownRotateFinishiFlag = true;
                    }

                    if (bDownFinishiFlag && bDownRotateFinishiFlag)
                    {
                        //进入飞机飞行结束状态
                        m_nRocketState = STATE.S_OVER;

                        m_fRotateAngle = 0;

                        m_fTime = 0;

                        // The camera switches to the target only once the plane has landed and the
                        // state is S_OVER.
                        AnotherCamera.ChangeTarget(m_objTarget, m_nRocketTarget);

                        //释放飞机光效
                        if (m_objRocket != null)
                        {
                            // The effect is placed at the landing point, just above the ground,
                            // and its returned name is stored on AnotherCamera.
                            AnotherCamera.ParticleName = BattleManager.share.StartSceneItemEffect(new Vector3(m_objRocket.transform.position.x, 0.1f, m_objRocket.transform.position.z), 40102, m_nRocketID, 1);

                            if (m_bBomp)
                            {
                                m_bNeedDelete = true;
                            }
                        }
                    }

                }
                break;
            case STATE.S_OVER:
                break;
            case STATE.S_FLY:
            default:
                // S_OVER does nothing. S_FLY, and any other value such as S_MAX, only keeps the
                // height at 5 or above and reapplies the pitch.
                if (m_objRocket.transform.position.y < 5.0f)
                {
                    m_objRocket.transform.position = new Vector3(m_objRocket.transform.position.x, 5.0f, m_objRocket.transform.position.z);
                }
                m_objRocket.GetComponent<BattlePlayer>().DegInX = m_fRotateAngle;
                break;
        }

        // This check runs only while climbing or cruising. It uses the distance across the ground,
        // ignoring height.
        if ( m_nRocketState < STATE.S_DOWN  && m_objTarget != null)
        {
			float distance =  Vector3.Distance(new Vector3(m_objRocket.transform.position.x, 0, m_objRocket.transform.position.z),
                         new Vector3(m_objTarget.transform.position.x, 0 ,m_objTarget.transform.position.z));
            if (distance <= 6.0f)
            {
                // A dive can begin during the climb. The pitch is raised to 90 so the dive
                // rotation starts from level, and the timer is cleared for the dive's acceleration
                // term.
                m_nRocketState = STATE.S_DOWN;

                if (m_fRotateAngle< 90.0f)
                {
                    m_fRotateAngle = 90.0f;
                    m_objRocket.GetComponent<BattlePlayer>().DegInX = m_fRotateAngle;
                }

                m_fTime = 0;
            }

            // Within 30 units, the follow camera is set again each frame, but only for the rocket
            // owned by the controlled player.
            if (distance <= 30.0f && BattleManager.share.controllerPlayer != null && m_nPlayerID == BattleManager.share.controllerPlayer.id)
            {
                AnotherCamera.SetCameraTarget(m_objRocket, m_nRocketTarget);
            }
        }
        else if (m_nRocketState < STATE.S_DOWN && m_bBomp)
        {
            // A rocket with no target that has m_bBomp set is flagged for deletion before it ever
            // dives.
            m_bNeedDelete = true;
        }

        //玩家死亡后取消飞机的镜头
        if (m_objTarget == null && AnotherCamera.IsOpenAnotherCamera())
        {

            // When the target is gone, the extra camera is cleared as long as it is open.
            AnotherCamera.SetCameraTarget(null, 0);
        }
       
    }
}
