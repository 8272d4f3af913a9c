using UnityEngine;

public class SaveAndGetInfo : MonoBehaviour {
	public int nItemID = 0;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
