using UnityEngine;

/// <summary>
/// 场景中带编号的物体
/// </summary>
public class IDObject : MonoBehaviour
{
    public int id = 0;
}
