/*
 * Counts the match-start countdown down by each frame's elapsed milliseconds, mirrors the
 * remaining whole seconds into StateCommon's match timer label, and on reaching zero hides the
 * label and sets BattleStatus to match time.
 */
using UnityEngine;

/// <summary>
/// 比赛开始倒计时, 显示在主界面的比赛按钮上
/// </summary>
public class TimerManager : MonoBehaviour
{
    public long timerange = 0;      // 距离比赛开始的毫秒数

    void Update()
    {
        if (timerange <= 0)
        {
            return;
        }

        timerange -= (long)(Time.deltaTime * 1000);
        // Clamping to exactly zero lets the start branch below run in this same frame; after that,
        // the early return above skips every later frame until timerange is set again.
        if (timerange < 0)
        {
            timerange = 0;
        }

        StateCommon common = StateCommon.share;
        if (common != null && common._blnShowTimer && common._matchTimer != null)
        {
            if (timerange > 0)
            {
                common._matchTimer.text = CountdownTimer.TransformSecToTime((int)(timerange / 1000));
            }
            else
            {
                common._matchTimer.text = string.Empty;
                common._matchTimer.gameObject.SetActive(false);
            }
        }

        if (timerange == 0)
        {
            // 比赛开始
            if (common != null)
            {
                common._blnShowTimer = false;
            }
            BattleStatus.IsShowTimer = false;
            BattleStatus.IsMatchTime = true;
        }
    }
}
