// Stand-in for the Yunva IM voice SDK (YunvaIM, Yunva.Imsdk): no voice here; the SDK keeps its state and answers playback requests as not played.
using System;
using UnityEngine;

namespace YunvaIM
{
    public enum CmdChannel
    {
    }

    public class ImRecordFinishPlayResp
    {
        public int result;
    }
}

namespace Yunva.Imsdk
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T s_instance;

        public static T instance
        {
            get
            {
                if (s_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<T>();
                }
                return s_instance;
            }
        }
    }

    public class YunVaImSDK : MonoSingleton<YunVaImSDK>
    {
        // the url of the voice message last asked for
        public string playingUrl { get; private set; }

        public void RecordStartPlayRequest(string filePath, string url, string ext, Action<YunvaIM.ImRecordFinishPlayResp> callback)
        {
            playingUrl = url;
            Player.Post(() =>
            {
                playingUrl = null;
                if (callback != null)
                {
                    YunvaIM.ImRecordFinishPlayResp resp = new YunvaIM.ImRecordFinishPlayResp();
                    resp.result = 1;
                    callback(resp);
                }
            });
        }
    }
}
