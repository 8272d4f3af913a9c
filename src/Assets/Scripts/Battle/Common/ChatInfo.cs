/*
 * Holds one chat message: its text, time, sender ID, type and icon IDs.
 */
using UnityEngine;

public class ChatInfo
{
    public enum ChatType { SELF, OTHER }

    public string content;
    public long time;
    public int ID;
    public int Type;
    public int headSprite;
    public int frameSprite;
}
