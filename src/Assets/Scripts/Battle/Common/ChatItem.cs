/*
 * Holds references to the NGUI widgets that make up one chat row.
 */
using UnityEngine;

public class ChatItem : MonoBehaviour {
    //头像
    public UISprite sprite_head;
    //内容
    public UILabel label_chatContent;
    //头像边框
    public UISprite sprite_Frame;
    //背景
    public UISprite background;
}
