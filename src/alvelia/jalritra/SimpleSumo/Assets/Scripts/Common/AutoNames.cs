/*
 * Exposes one static string array, commonfx, which holds no entries here.
 */
using UnityEngine;

public class AutoNames 
{

	public static string[] commonfx = new string[]{
//#AUTO_CREATE#}
    };
}
