/*
 * Marks the player's spawn point: Create builds it as a new named GameObject, and in the editor it
 * draws gizmos for its position, its facing and its inherited radius.
 */
using UnityEngine;

public class PlayerSpawn : Spawn 
{

    #region 成员
    public static GameObject Create()
    {
        GameObject SpawnPlayer = new GameObject();
        SpawnPlayer.name = "PlayerSpawn";
        SpawnPlayer.AddComponent<PlayerSpawn>();
        return SpawnPlayer;
    }
    #endregion


    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "start.PNG", true);
        Gizmos.color = new Color(0.0f, 0.0f, 1.0f);
        Gizmos.DrawRay(transform.position, transform.TransformDirection(new Vector3(0,0,10.0f)));
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
