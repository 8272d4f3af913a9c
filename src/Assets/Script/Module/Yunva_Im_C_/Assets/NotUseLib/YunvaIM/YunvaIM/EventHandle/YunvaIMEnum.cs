/*
 * Declares the YunvaIM enums for log level, network state, speech form and speech languages, plus
 * its callback delegate types.
 */
using UnityEngine;


namespace YunvaIM
{
    /// <summary>
    /// Levels run from off (0) to error (3); INFO and ERROR have no explicit value, so they take 2
    /// and 3 from implicit numbering.
    /// </summary>
    public enum YvlogLevel
    {
        /// <summary>
        /// 关闭
        /// </summary>
        LOG_LEVEL_OFF = 0,
        /// <summary>
        /// 调试日志
        /// </summary>
        LOG_LEVEL_DEBUG = 1,
        /// <summary>
        /// 输出日志
        /// </summary>
        LOG_LEVEL_INFO,
        /// <summary>
        /// 错误日志
        /// </summary>
        LOG_LEVEL_ERROR,
    };

    public enum YvNet
    {
        /// <summary>
        /// 网络断开
        /// </summary>
        YvNetDisconnect = 0,
        /// <summary>
        /// 网络连接
        /// </summary>
        YvNetConnect = 1,
    };

    /// <summary>
    /// Callback signature taking a command channel and command id, with parser and context passed
    /// as uint values.
    /// </summary>
    public delegate void YvCallBack(CmdChannel type,uint cmdid, uint parser, uint context);

    public enum yvspeech
    {
        //! 文件（云娃说话语音）
	    speech_file = 0,			

	    //! 文件和url（云娃说话语音和URL）
	    speech_file_and_url = 1,	

	    //! url（语音url）
	    speech_url = 2,			

	    //! 实时录音音频
	    speech_live = 3,			
    };


    //! 云娃支持的语言类型
    public enum Yvimspeech_language
    {
        //! 中文（如果语音出不来，这里可能是由于相应sdk不支持该类型，请检查自己的SDK）
        im_speech_zn = 1,	
        
        //! 繁体中文（如果语音出不来，这里可能是由于相应sdk不支持该类型，请检查自己的SDK）
        im_speech_ct = 2,	
        
        //! 英语（如果语音出不来，这里可能是由于相应sdk不支持该类型，请检查自己的SDK）
        im_speech_en = 3	
    };


    /// <summary>
    /// im_speechout_traditional has no explicit value, so it takes 1.
    /// </summary>
    public enum yvimspeech_outlanguage
    {
        //! 中文简体（如果语音出不来，这里可能是由于相应sdk不支持该类型，请检查自己的SDK）
        im_speechout_simplified = 0,	

        //! 中文繁体（如果语音出不来，这里可能是由于相应sdk不支持该类型，请检查自己的SDK）
        im_speechout_traditional	
    };

    /// <summary>
    /// Generic callback that takes a single argument and returns nothing.
    /// </summary>
    public delegate void Callback<T>(T arg1);

}
