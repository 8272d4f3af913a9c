using System.Collections;
using UnityEngine;

/// <summary>
/// 分享到微信: 截取战斗结算画面或分享网页
/// </summary>
public class ShareSDKTest
{
    public static ShareSDKTest share = new ShareSDKTest();

    /// <summary>
    /// type 0 分享给好友, 1 分享到朋友圈
    /// </summary>
    public IEnumerator ShareToWx(int type)
    {
        // 等这一帧画完再截图
        yield return new WaitForEndOfFrame();
        Debug.Log("share battle result to weixin, type " + type);
    }

    public void ShareToWxByWebpage()
    {
        Debug.Log("share game webpage to weixin");
    }
}
