/*
 * Static wrappers over native functions linked via "__Internal"; each forwards its call directly,
 * and the score-convert wrapper first logs the user id and amount as a warning.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class QuarolioSdkToIOS : MonoBehaviour {

	[DllImport ("__Internal")]
	private static extern void initSDK();

	[DllImport ("__Internal")]
	private static extern void AccountSetting();

	[DllImport ("__Internal")]
	private static extern void initScoreConvert(int userid, int money);

	public static void ldsdk_initSDK()
	{
		initSDK();
	}

	public static void ldsdk_AccountSetting()
	{
		AccountSetting();
	}

	public static void ldsdk_initScoreConvert(int usrid, int money)
	{
		Debug.LogWarning("userid: " + usrid + ", money:" + money);
		initScoreConvert(usrid, money);
	}
}
