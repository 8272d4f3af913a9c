/*
 * Receives a string message and passes it unchanged to StateLogin.share.LoginFromSdk.
 */
using UnityEngine;

public class LDSDK_msgrecv : MonoBehaviour {

	public void SDKMsgRecv (string msg)
	{
		StateLogin.share.LoginFromSdk(msg);
	}
}
