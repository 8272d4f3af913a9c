/*
 * Enemy spawn marker: Create builds a bare object named EnemySpawn with this component, and in the
 * editor it shows a fight icon and a red facing ray.
 */
using UnityEngine;

public class EnemySpawn : Spawn {
	
	public int group = -1;

	public string model = string.Empty;

	public bool showfx = false;
	
	public static GameObject Create ( )
	{
		GameObject go = new GameObject();
		
		go.name = "EnemySpawn";
		
		go.AddComponent<EnemySpawn>();
		
		return go;
	}
	
	void OnDrawGizmos ( )
	{
		Gizmos.DrawIcon( transform.position, "fight.PNG",true );

		Gizmos.color = new Color(1,0,0);
		
		Gizmos.DrawRay( transform.position, transform.TransformDirection( 0, 0, 1 ) );
	}
}
