/*
 * Pins this label over a world transform each frame by the same main-camera to UI-camera
 * projection; SetRootPosition shifts the anchor 2 units sideways when isOver is false.
 */
using UnityEngine;

public class PlayerName : MonoBehaviour {
	Transform mRoot;
	public void SetRoot(Transform root)
	{
		mRoot = root;	
	}
	public void SetRootPosition(bool isOver)
	{
		if(mRoot)
		{
			mRoot.transform.localPosition = isOver ? Vector3.zero : new Vector3(2f,0,0);
		}
	}
	
	void Update () 
	{
		if(mRoot!=null && Camera.main!=null && UICamera.currentCamera!=null)
		{
			Vector3 tempV = Camera.main.WorldToScreenPoint(mRoot.position);
	        tempV.z = 0;
			transform.position = UICamera.currentCamera.ScreenToWorldPoint(tempV);	
		}
	}
}
