/*
 * Static wrappers that pass each call, and the product id for purchases, straight to native
 * functions statically linked into the iOS build via "__Internal"; no other work is done on the C#
 * side.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class IOSInterface: MonoBehaviour {
	
	[DllImport ("__Internal")]
	private static extern void buy(string sProductId);
	
	[DllImport ("__Internal")]
	private static extern void loadStore();

	[DllImport ("__Internal")]
	private static extern void gotoAppleStore();

	[DllImport ("__Internal")]
	private static extern void shareToWechat();
	
	public static void LoadStoreInfo()
	{
        loadStore();
    }
	
	public static void BuyStore(string sProductID)
	{
        buy(sProductID);
	}

	public static void GotoAppleStore()
	{		
		gotoAppleStore();
	}

	public static void ShareToWeChat()
	{		
        shareToWechat();
	}
}
