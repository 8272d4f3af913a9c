/*
 * Spawn point component with a zone id hidden from the Inspector and a radius; Awake caches its
 * own transform.
 */
using UnityEngine;

public class Spawn : IDObject
{
	#region 成员
	[HideInInspector]
	public int zone_id = 1;
	public Transform getTransform;
	public float radius = 2.0f;
    #endregion

	void Awake()
	{

        getTransform = this.transform;
        Vector3 pos = getTransform.position;
        getTransform.position = pos;

	}
}
