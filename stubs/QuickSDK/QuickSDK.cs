// Stand-in for the QuickSDK sign-in/payment SDK: signs in the player's "sdk_user" setting; payments answer unpaid.
using System;
using UnityEngine;

namespace quicksdk
{
    public class QuickSDK
    {
        private static QuickSDK s_instance;

        // Set only by a test's own call: makes pay() answer paid. Nothing else sets it.
        public static bool PayAllowedForTest = false;

        private QuickSDKListener m_listener;
        private UserInfo m_user;
        private GameRoleInfo m_role;

        public static QuickSDK getInstance()
        {
            if (s_instance == null)
                s_instance = new QuickSDK();
            return s_instance;
        }

        public void setListener(QuickSDKListener listener)
        {
            m_listener = listener;
            Answer(l => l.onInitSuccess());
        }

        public void login()
        {
            string name = null;
            if (Player.Settings != null)
                Player.Settings.TryGetValue("sdk_user", out name);
            if (string.IsNullOrEmpty(name))
            {
                m_user = null;
                ErrorMsg err = new ErrorMsg();
                err.errMsg = "no sdk_user in the player's settings";
                Answer(l => l.onLoginFailed(err));
                return;
            }
            UserInfo user = new UserInfo();
            user.uid = name;
            user.userName = name;
            user.token = name;
            m_user = user;
            Answer(l => l.onLoginSuccess(user));
        }

        public void logout()
        {
            m_user = null;
            Answer(l => l.onLogoutSuccess());
        }

        public void exit()
        {
            Answer(l => l.onExitSuccess());
        }

        public void exitGame()
        {
            Application.Quit();
        }

        public bool isChannelHasExitDialog()
        {
            return false;
        }

        public int channelType()
        {
            return 0;
        }

        public string userId()
        {
            return m_user != null ? m_user.uid : string.Empty;
        }

        public void createRole(GameRoleInfo gameRoleInfo)
        {
            m_role = gameRoleInfo;
        }

        public void enterGame(GameRoleInfo gameRoleInfo)
        {
            m_role = gameRoleInfo;
        }

        public void updateRole(GameRoleInfo gameRoleInfo)
        {
            m_role = gameRoleInfo;
        }

        public void pay(OrderInfo orderInfo, GameRoleInfo gameRoleInfo)
        {
            m_role = gameRoleInfo;
            PayResult result = new PayResult();
            result.cpOrderId = orderInfo.cpOrderID;
            result.extraParam = orderInfo.extrasParams;
            // The real SDK opens the channel's payment screen and answers when the player is done.
            // Here the answer is posted at once: paid only when PayAllowedForTest is set and a
            // user is signed in, unpaid otherwise.
            if (PayAllowedForTest && m_user != null)
                Answer(l => l.onPaySuccess(result));
            else
                Answer(l => l.onPayFailed(result));
        }

        /// <summary>
        /// This always returns false, and callFunction below does nothing. The real SDK reports and
        /// runs whatever the channel offers.
        /// </summary>
        public bool isFunctionSupported(FuncType type)
        {
            return false;
        }

        public void callFunction(FuncType type)
        {
        }

        // The SDK answers later, on the main thread, to the listener set at that time.
        private void Answer(Action<QuickSDKListener> call)
        {
            Player.Post(() =>
            {
                QuickSDKListener listener = m_listener;
                if (listener != null)
                    call(listener);
            });
        }
    }
}
