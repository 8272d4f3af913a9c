/*
 * Draws an editor icon gizmo at this object's position.
 */
using UnityEngine;

public class ScenePoint : MonoBehaviour {

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "guanbi");
    }
}
