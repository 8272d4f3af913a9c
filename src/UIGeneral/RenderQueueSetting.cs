/*
 * Writes renderQueue into the material of each Renderer under this object, inactive ones included,
 * on Start and again on every later enable.
 */
using UnityEngine;

/// <summary>
/// 修改物体及其子物体材质的渲染顺序, 使3D模型和特效显示在界面之上
/// </summary>
public class RenderQueueSetting : MonoBehaviour
{
    public int renderQueue = 3000;

    void Start()
    {
        Apply();
    }

    void OnEnable()
    {
        Apply();
    }

    void Apply()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        foreach (Renderer r in renderers)
        {
            if (r != null && r.material != null)
            {
                // Reading Renderer.material gives this renderer its own material copy, so the
                // shared material's queue stays unchanged.
                r.material.renderQueue = renderQueue;
            }
        }
    }
}
