/*
 * On Start, turns every Collider on this object and its children into a DataInfo describing its
 * bounds on the X–Z plane, then logs the whole array as JSON via LitJson.
 */
using UnityEngine;
using LitJson;

public class PositionInfo
{
	public float x;
	public float y;
	
	public PositionInfo()
	{
		x = 0;
		y = 0;
	}
}

public class DataInfo
{
	public PositionInfo Postion;
	public PositionInfo Size;
	public int Type;
	public float R;
	
	public DataInfo()
	{
		Postion = new PositionInfo();
		Size = new PositionInfo();
		Type = 0;
		R = 0;
	}
}

public class GetColliderInfo : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Collider[] boundArray = transform.GetComponentsInChildren<Collider>();
		
		
		DataInfo[] info = new DataInfo[boundArray.Length];
		for (int i = 0; i < boundArray.Length; i++)
		{
			info[i] = new DataInfo();
			
			info[i].Postion.x = boundArray[i].bounds.center.x;
			// Y takes bounds.z, so the output is a top-down map.
			info[i].Postion.y = boundArray[i].bounds.center.z;
			info[i].Size.x = boundArray[i].bounds.size.x;
			info[i].Size.y = boundArray[i].bounds.size.z;
			
			// Shifts the center to the minimum corner: center x 3 with size 2 gives 2.
			info[i].Postion.x = info[i].Postion.x - info[i].Size.x / 2.0f;
			info[i].Postion.y = info[i].Postion.y - info[i].Size.y / 2.0f;

			// Formatting with "F2" and parsing back rounds to two decimals, e.g. 1.2345 becomes
			// 1.23.
			info[i].Postion.x = float.Parse (info[i].Postion.x.ToString("F2"));
			info[i].Postion.y = float.Parse (info[i].Postion.y.ToString("F2"));
			info[i].Size.x = float.Parse (info[i].Size.x.ToString("F2"));
			info[i].Size.y = float.Parse (info[i].Size.y.ToString("F2"));

			if (boundArray[i].GetComponent<CapsuleCollider>() != null)
			{
				// Capsules replace all of the above with the raw center, unit size, Type 1 and R =
				// radius times bounds width (radius 0.5, width 2 gives 1).
				info[i].Postion.x = boundArray[i].bounds.center.x;
				info[i].Postion.y = boundArray[i].bounds.center.z;
				info[i].Size.x = 1.0f;
				info[i].Size.y = 1.0f;
				info[i].Type = 1;
				info[i].R = boundArray[i].GetComponent<CapsuleCollider>().radius * boundArray[i].bounds.size.x;
			}
		}
		
		string jsonString = JsonMapper.ToJson(info);
		Debug.Log(jsonString);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
