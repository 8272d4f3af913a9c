/// <summary>
/// Lazily created singleton that records how the player entered the current room; the value starts
/// as NULL until something assigns it.
/// </summary>
public class StateMatch
{
    private static StateMatch instance;
    public enum EnterRoomType
    {   
        NULL = -1,
        CPFROMLLOBBY, //cp创建或者cp点击已创建的房间进入房间
        WJFROMLOBBY,//围剿点击红色正常锁住的房间进入房间
        CPFROMCREATE,//点击创建房间进入房间
        WJFROMINVITE,//拒绝cp邀请进入
        CPFROMROLEINFO,//个人信息界面
    }
    public EnterRoomType _currentEnterRoomType;



    private StateMatch()
    {
        this._currentEnterRoomType = EnterRoomType.NULL;
    }

    public static StateMatch Instance
    {
        get
        {
            // The instance is created on the first read of Instance.
            if (instance == null)
            {
                instance = new StateMatch();
            }
            return instance;
        }
    }
}
