/*
 * Holds the movement state of one cell of a battle unit and moves its BattlePlayer body. There are
 * two paths. On the server-driven path, SyncPos aims curdirvec from realpos toward the target x/y,
 * pushed off sibling cells by SelfCellBlock, and UpdateMove advances along it each frame. On the
 * local path, LocalMove or LocalAutoMove set the direction and LocalUpdateMove steps, clamped by
 * LocalBlock against scene blocks and map edges. Position writes go through SetRealpos or
 * SetRealposImmediate, which also ask BattleManager to adjust the parent unit, and OnUpdate ties
 * these together.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CellInfo
{
    public UnitInfo parent;
    public int id;

    public int gridid = -1;

    /// <summary>
    /// Target position on the ground plane: y here is the world z coordinate, as SyncPos and
    /// OnUpdate build Vector3(x, 0, y).
    /// </summary>
    public float x;
    public float y;
    //当前位置
    public Vector3 mRealpos;
    //旧半径
    public float oldradius;
    //当前半径
    public float radius;
    //旧朝向
    public float olddirection;
    //当前朝向
    public float direction;
    //当前速度
    private float speed;
    //上一个速度
    private float lastspeed;
    //速度率
    public float fSpeedRate = 1f;
    //最大速度
    public float maxspeed;
    //体重
    public float mass;
	public BattlePlayer body;
    public GameObject DebugObj;
    public GameObject fx_ring;
    public GameObject fx_smoke;
    public GameObject fx_eat;
	public GameObject fx_birth;
	public GameObject fx_playerDivide;
	public bool bodyCreated = false;
	public GameObject mArrow;

    public GameObject fx_appear;
    public GameObject fx_disappear;

    public string ring_name;
    public string eat_name;
    public string smoke_name;

    public List<float> fx_ringstartsize = new List<float>();
    public List<float> fx_ringradiussize = new List<float>();
    public List<float> fx_ringspeedsize = new List<float>();

    public List<float> fx_eatstartsize = new List<float>();
    public List<float> fx_eatradiussize = new List<float>();
    public List<float> fx_eatspeedsize = new List<float>();

    public List<float> fx_smokestartsize = new List<float>();
    public List<float> fx_smokeradiussize = new List<float>();
    public List<float> fx_smokespeedsize = new List<float>();

    public string wing_name = string.Empty;
    public List<float> fx_wingstartsize = new List<float>();
    public List<float> fx_wingradiussize = new List<float>();
    public List<float> fx_wingspeedsize = new List<float>();

    public Vector3 startpos;
    public Vector3 curdirvec;

    //附加移动距离(技能)
    private float fixDis = 0;
    private float curfixdis = 0;
    //附加移动方向(技能)
    private Vector3 fixDir = Vector3.zero;
    //附加移动速度(技能)
    private float fixspeed = 0;

    //被分裂控制
    public bool SpliteControl = false;
    /// <summary>
    /// Set by UnitInfo.Destroy when the cell had no body yet; OnUpdate then destroys the body once
    /// one exists instead of updating it.
    /// </summary>
    public bool m_bDestroy = false;

    /// <summary>
    /// parent and body are still unset here, so SetRealposImmediate only records mRealpos and moves
    /// no body.
    /// </summary>
    public CellInfo(float x, float z)
    {
        SetRealposImmediate(x, z);
        m_bDestroy = false;
    }
    public Vector3 realpos
    {
        get
        {
            return mRealpos;
        }
    }
    /// <summary>
    /// Ignores repeats; otherwise the previous non-zero speed is kept in lastspeed. E.g. 4 then 0
    /// then 4 leaves lastspeed at 4 through the stop, while 3 then 5 sets it to 3.
    /// </summary>
    public void SetSpeed(float newspeed)
    {
        if (newspeed == speed)
            return;

        if (speed != 0)
            lastspeed = speed;
        speed = newspeed;
    }
    /// <summary>
    /// Updates only the logical position and leaves the body transform where it is, unlike
    /// SetRealposImmediate.
    /// </summary>
    public void SetRealpos(float x, float z)
    {
        mRealpos = new Vector3(x, 0, z);

        BattleManager.share.AdjustCellRealPosition(parent);
    }
    /// <summary>
    /// Snaps the body to the new x/z but keeps its current height (y).
    /// </summary>
    public void SetRealposImmediate(float x, float z)
    {
        mRealpos = new Vector3(x, 0, z);
        BattleManager.share.AdjustCellRealPosition(parent);
        if (body != null)
        {
            Vector3 oldpos = body.transform.position;
            body.transform.position = new Vector3(realpos.x, oldpos.y, realpos.z);
        }

    }
    public float GetSpeed()
    {
        return speed;
    }

    public float lastSpeed
    {
        get
        {
            return lastspeed;
        }
    }

    /// <summary>
    /// Does nothing when there is no body, so DebugObj is only destroyed together with a body;
    /// bodyCreated is cleared after the body is destroyed.
    /// </summary>
    public void Destroy()
    {
		if (body == null)
		{
			return;
		}

		body.DestroyMe(true);
        bodyCreated = false;

        if (DebugObj != null)
        {
            GameObject.DestroyObject(DebugObj);
            DebugObj = null;
        }
    }
    public void Hide()
    {
        if (body != null)
        {
            body.Hide();
        }
        if (DebugObj != null)
        {
            DebugObj.SetActive(false);
        }
    }
    public void Show()
    {
        if (body != null)
        {
            body.Show();
        }
        if (DebugObj != null)
        {
            DebugObj.SetActive(true);
        }
    }
    /// <summary>
    /// Hidden means the body's GameObject is inactive; a cell with no body counts as visible.
    /// </summary>
    public bool IsHide()
    {
        if (body != null)
        {
            return !body.gameObject.activeSelf;
        }
        return false;
    }
    /// <summary>
    /// With canController false the cell snaps straight to its target x/y and the body gets
    /// PlayAnimationStop(true). Otherwise it steps along curdirvec when updatemove is set. Either
    /// way the body is then updated, or destroyed if m_bDestroy was set.
    /// </summary>
    public void OnUpdate(bool updatemove = true, bool canController = true)
    {
        if (canController == false)
        {
            Vector3 DestPos = new Vector3(this.x, 0, this.y);
            SetRealposImmediate(DestPos.x, DestPos.z);
            if (body != null)
            {
                body.PlayAnimationStop(true);
            }
        }
        else
        {
            if (updatemove)
            {
                UpdateMove();
            }
        }
        if (body != null)
        {
            if (m_bDestroy)
            {
                Destroy();
            }else{
                body.OnUpdate();
            }
        }
    }
    /// <summary>
    /// Eases the body toward realpos. While more than 0.1 away, it moves at min(0.5, speed) units
    /// per second, and it snaps once within 0.1. E.g. speed 4 and 2 units away: the step is 0.5 ×
    /// deltaTime.
    /// </summary>
    private void updatePosition()
    {
        if (body != null)
        {
            Vector3 oldpos = body.transform.position;
            Vector3 newpos = new Vector3(realpos.x, oldpos.y, realpos.z);

            Vector3 dir = (newpos - oldpos).normalized;

            bool flag = Vector3.Distance(newpos, oldpos) > .1f;

            Vector3 tempNewPos = oldpos + dir * Time.deltaTime * (flag ? Mathf.Min(.5f, speed) : speed);
            if (Vector3.Distance(tempNewPos, newpos) < .1f)
            {
                body.transform.position = newpos;
            }
            else
            {
                body.transform.position = tempNewPos;
            }
        }
    }
    /// <summary>
    /// Server-path step. At zero speed, idle is played only when a smoke object exists and is
    /// active, and then the smoke is hidden. Otherwise player units play walk, smoke is shown, and
    /// realpos advances speed × deltaTime along curdirvec with no block or map clamping. E.g. speed
    /// 5 and deltaTime 0.02 move 0.1 units.
    /// </summary>
    public void UpdateMove()
    {
        if (speed == 0)
        {
            if (fx_smoke != null)
            {
                if (fx_smoke.activeSelf)
                {
                    if (body != null)
                    {
                        body.PlayIdle();
					}
                    fx_smoke.SetActive(false);
                }
            }
            return;
        }
		if (body != null && parent.type == UnitType.Player)
        {
			body.PlayWalk();
        }
        if (fx_smoke != null)
        {
            if (!fx_smoke.activeSelf)
            {
                fx_smoke.SetActive(true);
            }
        }

        float calctime = Time.deltaTime * speed;
        Vector3 oldpos = new Vector3(realpos.x, realpos.y, realpos.z);
        oldpos += curdirvec * calctime;

        SetRealposImmediate(oldpos.x, oldpos.z);
    }
    /// <summary>
    /// Run after x/y or direction change. Turns the body when direction changed, converting radians
    /// to degrees, and records startpos. Then it points curdirvec at the target after SelfCellBlock
    /// pushes that target off sibling cells. If the target equals realpos, the normalized vector is
    /// zero and UpdateMove stays in place.
    /// </summary>
    public void SyncPos()
    {
        if (body != null)
        {
            if (this.olddirection != this.direction)
            {
                float deg = direction * (180.0f / 3.1415926f);
                body.FaceTo(deg);
                this.olddirection = this.direction;
            }
        }
        startpos = new Vector3(realpos.x, 0, realpos.z);
        Vector3 endpos = new Vector3(this.x, 0, this.y);
        endpos = SelfCellBlock(startpos, endpos);
        curdirvec = endpos - startpos;
        curdirvec = Vector3.Normalize(curdirvec);
    }
    /// <summary>
    /// Predicts a target 0.2 seconds ahead of the body's current position along the given heading:
    /// 0° points to +z and 90° to +x, as sin drives x and cos drives z. E.g. maxspeed 10, both
    /// rates 1, heading 90°: speed 10, target 2 units along +x.
    /// </summary>
    public void StartMove(float LastMoveDegangle, float lastMoveSpeedrate)
    {
        if (body == null)
            return;

        float curspeed = this.maxspeed * lastMoveSpeedrate * fSpeedRate;
        SetSpeed(curspeed);
        float movedis = 0.2f * speed;
        Vector3 oldpos = body.transform.position;
        Vector3 startpos = new Vector3(oldpos.x, 0, oldpos.z);
        this.direction = LastMoveDegangle * (3.1415926f / 180.0f);

        startpos.x += (float)(movedis * Math.Sin(direction));
        startpos.z += (float)(movedis * Math.Cos(direction));

        x = startpos.x;
        y = startpos.z;
        SyncPos();
    }

    /// <summary>
    /// While SpliteControl is set, speed and direction are left as they are and only the step runs.
    /// </summary>
    public void LocalMove(float targetx, float targety, float speedrate)
    {
        if (!SpliteControl)
        {
            float curspeed = this.maxspeed * speedrate * fSpeedRate;
            SetSpeed(curspeed);
            Vector3 startpos = new Vector3(realpos.x, 0, realpos.z);
            Vector3 endpos = new Vector3(targetx, 0, targety);
            curdirvec = endpos - startpos;
            curdirvec = Vector3.Normalize(curdirvec);
        }
        LocalUpdateMove();
    }
    /// <summary>
    /// Rebuilds curdirvec from direction alone, with the same sin-for-x, cos-for-z convention as
    /// StartMove; the body only turns when not under split control.
    /// </summary>
    public void LocalAutoMove()
    {
        if (body != null)
        {
            if (SpliteControl == false)
            {
                body.FaceTo(direction * (180 / 3.1415926f));
            }
        }
        curdirvec = new Vector3((float)Math.Sin(direction), 0, (float)Math.Cos(direction));
        curdirvec = Vector3.Normalize(curdirvec);
    }
    /// <summary>
    /// Ignored under split control; otherwise zeroes speed (so lastSpeed keeps the old one),
    /// returns player bodies to idle and hides smoke.
    /// </summary>
    public void LocalStop()
    {
        if (SpliteControl)
            return;

        SetSpeed(0);
        if (body != null)
        {
            if (parent.type == UnitType.Player)
            {
				body.PlayIdle();
            }
        }
        if (fx_smoke != null)
        {
            if (fx_smoke.activeSelf)
            {
                fx_smoke.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Local step: moves speed × deltaTime along curdirvec, then LocalBlock pushes the result out
    /// of blocks and inside the map before it is written.
    /// </summary>
    public void LocalUpdateMove()
    {
        if (speed == 0)
        {
            return;
        }

        float calctime = Time.deltaTime * speed;
        Vector3 oldpos = new Vector3(realpos.x, realpos.y, realpos.z);
        Vector3 newpos = oldpos + curdirvec * calctime;
        newpos = LocalBlock(oldpos, newpos);
        SetRealposImmediate(newpos.x, newpos.z);

        if (body != null)
        {
            if (parent.type == UnitType.Player)
            {
				body.PlayWalk();
            }
        }
        if (fx_smoke != null)
        {
            if (!fx_smoke.activeSelf)
            {
                fx_smoke.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Pushes newpos out of any other cell of the same unit it would overlap: it compares squared
    /// distance with the squared sum of radii. On overlap, it places newpos at that summed distance
    /// along the same angle, with the angle taken from the other cell's realpos and the offset
    /// added to its x/y. The cell itself is skipped by matching id.
    /// </summary>
    public Vector3 SelfCellBlock(Vector3 oldpos, Vector3 newpos)
    {
        bool Ifound = false;
        if (this.parent == null)
        {
            return newpos;
        }
        for (int i = 0; i < parent.mCelllist.Count; i++)
        {
            CellInfo p = parent.mCelllist[i];
            if (p.id == this.id)
            {
                Ifound = true;
                continue;
            }
            // E.g. radii 1 and 2 with centres 2 apart: 4 < 9, so newpos is moved out to a distance
            // of 3.
            if ((newpos.x - p.realpos.x) * (newpos.x - p.realpos.x) + (newpos.z - p.realpos.z) * (newpos.z - p.realpos.z) <
                (p.radius + this.radius) * (p.radius + this.radius))
            {
                double angle = (double)Math.Atan2((double)(newpos.z - p.realpos.z),
                                                    (double)(newpos.x - p.realpos.x));
                newpos.x = p.x + (float)((p.radius + this.radius) * (Math.Cos(angle)));
                newpos.z = p.y + (float)((p.radius + this.radius) * (Math.Sin(angle)));
            }
        }
        return newpos;
    }

    /// <summary>
    /// Resolves newpos against scene blocks, then map edges. Type 0 is an axis-aligned rectangle at
    /// Postion with Size, where Postion.y and Size.y are z extents. On a rectangle, newpos is
    /// pushed back only on axes where oldpos was fully outside, 0.01 past the edge, and the loop
    /// stops at the first overlapping rectangle. Type 1 is a circle of radius R that pushes newpos
    /// onto its rim, and the loop continues after it.
    /// </summary>
    public Vector3 LocalBlock(Vector3 oldpos, Vector3 newpos)
    {
        foreach (BlockInfo b in StateBattleManager.share.scene.BlockInfos)
        {
            if (b.Type == 0)
            {
                if (newpos.x + radius > b.Postion.x && newpos.x - radius < b.Postion.x + b.Size.x &&
                    newpos.z + radius > b.Postion.y && newpos.z - radius < b.Postion.y + b.Size.y)
                {
                    // E.g. a block starting at x 10, radius 1, oldpos.x 8.5, newpos.x 9.5: 8.5 + 1
                    // ≤ 10, so newpos.x becomes 8.99.
                    if (oldpos.x + radius <= b.Postion.x)
                    {
                        newpos.x = b.Postion.x - radius - 0.01f;
                    }
                    else if (oldpos.x - radius >= b.Postion.x + b.Size.x)
                    {
                        newpos.x = b.Postion.x + b.Size.x + radius + 0.01f;
                    }

                    if (oldpos.z + radius <= b.Postion.y)
                    {
                        newpos.z = b.Postion.y - radius - 0.01f;
                    }
                    else if (oldpos.z - radius >= b.Postion.y + b.Size.y)
                    {
                        newpos.z = b.Postion.y + b.Size.y + radius + 0.01f;
                    }

                    break;
                }
            }
            else if (b.Type == 1)
            {
                if ((newpos.x - b.Postion.x) * (newpos.x - b.Postion.x) + (newpos.z - b.Postion.y) * (newpos.z - b.Postion.y) < (b.R + this.radius) * (b.R + this.radius))
                {
                    double angle = (double)Math.Atan2(newpos.z - b.Postion.y, newpos.x - b.Postion.x);
                    newpos.x = b.Postion.x + (float)((b.R + this.radius) * (Math.Cos(angle)));
                    newpos.z = b.Postion.y + (float)((b.R + this.radius) * (Math.Sin(angle)));
                }
            }
        }

        // Keeps the whole cell inside a map centred at the origin: with halfmapWidth 50 and radius
        // 2, x is held within -48 to 48.
        if (newpos.x > BattleManager.share.halfmapWidth - this.radius)
        {
            newpos.x = BattleManager.share.halfmapWidth - this.radius;
        }
        else if (newpos.x < -BattleManager.share.halfmapWidth + this.radius)
        {
            newpos.x = -BattleManager.share.halfmapWidth + this.radius;
        }
        if (newpos.z > BattleManager.share.halfmapHeight - this.radius)
        {
            newpos.z = BattleManager.share.halfmapHeight - this.radius;
        }
        else if (newpos.z < -BattleManager.share.halfmapHeight + this.radius)
        {
            newpos.z = -BattleManager.share.halfmapHeight + this.radius;
        }

        return newpos;
    }
}
