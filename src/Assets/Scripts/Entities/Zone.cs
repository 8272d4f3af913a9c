/*
 * Component holding a zone's camera angle, offset, distance, field of view and transporter id;
 * Create makes a "zone" GameObject carrying it.
 */
using UnityEngine;

public class Zone : IDObject
{
	
	public Vector3 cameraAngle = new Vector3(37, -50, 0);
	public Vector3 cameraOffset = new Vector3(0, 0, 0);
	public float dist = 22;
	public float FOV = 30;
	public bool configged = false;
	public int transporter_id = 0;
	
	public static GameObject Create ()
	{
		GameObject go = new GameObject ();
		go.name = "zone";
		go.AddComponent<Zone> ();
		return go;
	}
}
