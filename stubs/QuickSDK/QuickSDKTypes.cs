// Stand-in for the QuickSDK data types (quicksdk namespace): user, error, role, order and payment records.
namespace quicksdk
{
    public enum FuncType
    {
        HIDE_FLOAT_BALL,
        SHOW_FLOAT_BALL,
    }

    public class ErrorMsg
    {
        public string errMsg;

        public override string ToString()
        {
            return errMsg;
        }
    }

    public class UserInfo
    {
        public string uid;
        public string userName;
        public string token;
    }

    public class GameRoleInfo
    {
        public string serverName;
        public string serverID;
        public string gameRoleName;
        public string gameRoleID;
        public string gameRoleBalance;
        public string vipLevel;
        public string gameRoleLevel;
        public string partyName;
        public string roleCreateTime;
        public string partyId;
        public string gameRoleGender;
        public string gameRolePower;
        public string partyRoleId;
        public string partyRoleName;
        public string professionId;
        public string profession;
        public string friendlist;
    }

    public class OrderInfo
    {
        public string goodsID;
        public string goodsName;
        public string goodsDesc;
        public string quantifier;
        public string cpOrderID;
        public string extrasParams;
        public int count;
        public int amount;
        public int price;
    }

    public class PayResult
    {
        public string cpOrderId;
        public string extraParam;
    }
}
