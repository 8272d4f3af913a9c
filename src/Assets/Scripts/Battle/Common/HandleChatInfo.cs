/*
 * Fills one chat row's widgets from a ChatInfo. Get finds or adds this component on a GameObject,
 * and Init must then be called: it stores the message, looks up the ChatItem on the same object
 * and runs UpdateData. UpdateData sets the text and icons, sizes the bubble from the label's
 * measured width and places the text according to the sender type. A click on the head icon runs
 * ShowPlayerInfo, which reads the message stored by Init.
 */
using UnityEngine;

public class HandleChatInfo : MonoBehaviour
{

    private const int kChineseWidth = 20;
    private const int kSymbolWidth = 5;
    private const int kLetterWidth = 10;
    private const int kNumberWidth = 11;
    private const int kBackgroundWidth = 435;

    private ChatInfo chatInfo;
    private ChatItem chatItem;
    private int spriteWidth;

    //换行后别人的坐标
    private Vector3 otherPostion1 = new Vector3(80, 3, 0);
    private Vector3 otherPostion2 = new Vector3(80, 13, 0);
    //换行后自己的坐标
    private Vector3 myPostion1 = new Vector3(10, 13, 0);
    private Vector3 myPostion2 = new Vector3(10, 23, 0);
    /// <summary>
    /// Returns the existing component when there is one, so repeated calls on one object do not add
    /// a second copy.
    /// </summary>
    public static HandleChatInfo Get(GameObject go)
    {
        HandleChatInfo handle = go.GetComponent<HandleChatInfo>();
        if (handle == null)
        {
            handle = go.AddComponent<HandleChatInfo>();
        }
        return handle;
    }


    public void Init(ChatInfo info)
    {
        this.chatInfo = info;
        // UpdateData and ShowPlayerInfo both read chatItem and chatInfo, so Init has to run before
        // either of them.
        this.chatItem = GetComponent<ChatItem>();

        UpdateData(this.chatInfo);
    }


    private void UpdateData(ChatInfo info)
    {
        this.chatItem.label_chatContent.text = info.content;

        // Type 0 is the local player's own message, so its head icon and border come from
        // BattleStatus rather than from the message.
        int iconid = info.Type == 0 ? BattleStatus.mSelfCharacterBaseInfo.m_nIconID : info.headSprite;
        int iconBorderID = info.Type == 0 ? BattleStatus.mSelfCharacterBaseInfo.m_nBorderID : info.frameSprite;
        
        this.chatItem.sprite_head.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName(iconid);
        this.chatItem.sprite_Frame.spriteName = StateRoleInfo.ConfigInfo.GetFrameIconName(iconBorderID);
        GenericHelper.NGUIOnClick(chatItem.sprite_head.gameObject, ShowPlayerInfo);

        //根据文字长度动态显示图片大小
        spriteWidth = (int)this.chatItem.label_chatContent.mCalculatedSize.x + 50;
        bool isMulitLine = false;
        // The bubble width is the label's measured text width plus 50. For example, 300 gives 350
        // and fits, while 420 gives 470, which is over 435, so the width is clamped and the
        // message counts as multi-line.
        if (spriteWidth > kBackgroundWidth)
        {
            isMulitLine = true;
            spriteWidth = kBackgroundWidth;
            this.chatItem.background.transform.localScale =
                new Vector3(this.chatItem.background.transform.localScale.x, 1);
        }

        this.chatItem.background.width = spriteWidth;

        // Own messages are right-aligned and others left-aligned. Multi-line text uses the second
        // position, which sits 10 units higher in y.
        if (info.Type == 0)
        {
            //换行后文字右对齐 自己的坐标
            this.chatItem.label_chatContent.alignment = NGUIText.Alignment.Right;
            if (isMulitLine)
            {
                this.chatItem.label_chatContent.transform.localPosition = myPostion2;
            }
            else
            {
                this.chatItem.label_chatContent.transform.localPosition = myPostion1;
            }
        }
        else
        {
            //换行后文字左对齐 别人的坐标
            this.chatItem.label_chatContent.alignment = NGUIText.Alignment.Left;
            if (isMulitLine)
            {
                this.chatItem.label_chatContent.transform.localPosition = otherPostion2;
            }
            else
            {
                this.chatItem.label_chatContent.transform.localPosition = otherPostion1;
            }
        }
    }


    /// <summary>
    /// Own messages look up the local character, and others use the sender ID from the message. The
    /// optional parameter lets this method serve as the click handler.
    /// </summary>
    private void ShowPlayerInfo(GameObject go = null)
    {
        int ID = chatInfo.Type == 0 ? BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID : chatInfo.ID;
        StatePrivateChat.share.GetPlayerInfo(ID);
    }

}
