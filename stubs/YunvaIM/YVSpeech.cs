// Stand-in for the game's Yunva voice wrapper (YVSpeech) and its state (YVSpeechForUnity): records nothing, keeps what was asked.
using UnityEngine;

namespace YVSpeechForUnity
{
    public static class YVSpeechState
    {
        public static bool inited { get; internal set; }
        public static bool loggedIn { get; internal set; }
        public static bool recording { get; internal set; }
    }
}

public class YVSpeech
{
    public static void YVInit()
    {
        YVSpeechForUnity.YVSpeechState.inited = true;
        Debug.Log("[YVSpeech] init (no voice on this machine)");
    }

    public static void YVLogin()
    {
        YVSpeechForUnity.YVSpeechState.loggedIn = YVSpeechForUnity.YVSpeechState.inited;
    }

    public static void StartRecordSpeech()
    {
        YVSpeechForUnity.YVSpeechState.recording = true;
    }

    public static void StopRecordSpeech()
    {
        YVSpeechForUnity.YVSpeechState.recording = false;
    }

    public static void StopSpeech()
    {
    }
}
