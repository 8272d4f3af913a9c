/*
 * Keeps this UI object over a world transform each frame by projecting the root's position through
 * the main camera into the UI camera.
 */
using UnityEngine;

public class PlayerDamage : MonoBehaviour {
	Transform mRoot;
	public void SetRoot(Transform root)
	{
		mRoot = root;	
	}	
	public void SetRootPosition(Vector3 vPos)
	{
		if(mRoot)
		{
			mRoot.transform.localPosition = vPos;
		}
	}
	
	void Update () 
	{
		if(mRoot)
		{
			Vector3 tempV = Camera.main.WorldToScreenPoint(mRoot.position);
	        tempV.z = 0;
			transform.position = UICamera.currentCamera.ScreenToWorldPoint(tempV);	
		}		
	}
}
