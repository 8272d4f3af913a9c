/*
 * Extends NGUI's UISprite so a sprite can switch to a grey shader and back. SetGrey builds one
 * grey material on first use and points m_matGrey at it, SetNormal clears it, and the material
 * override returns m_matGrey whenever it is set. Each switch then turns the owning UIPanel off and
 * on so it rebuilds with the new material.
 */
using UnityEngine;

/// <summary>
/// 支持变灰、换色的UISprite 版本依赖：NGUI integration 1.9.2
/// </summary>
public class UISpriteShader : UISprite
{
    protected UIPanel m_uiPanel;
    protected Material m_matGrey;      //变灰，方便再改变。但之后所有通过NGUI制作的变灰对象都不能赋给它

    public override Material material
    {
        get
        {
            Material _mat = base.material;
            if (_mat == null)
            {
                // Without a base material the atlas's sprite material is used, or null when there
                // is no atlas.
                _mat = atlas != null ? atlas.spriteMaterial : null;
            }

            if (m_matGrey != null)
            {
                return m_matGrey;
            }
            else
            {
                return _mat;
            }
        }
    }

    private Material m_matGreyStatic;  //变灰，方便再改变
    /// <summary>
    /// 精灰
    /// </summary>
    public void SetGrey()
    {
        if (m_matGreyStatic == null)
        {
            m_matGreyStatic = new Material(Shader.Find("Ngui/Transparent EnableGrey"));
            // The texture is copied only when the grey material is first built; later calls reuse
            // it unchanged.
            m_matGreyStatic.mainTexture = material.mainTexture;
        }

        m_matGrey = m_matGreyStatic;

        refreshPanel(gameObject);
    }

    /// <summary>
    /// 设置为常规材料
    /// </summary>
    public void SetNormal()
    {
        m_matGrey = null;

        refreshPanel(gameObject);
    }

    private void refreshPanel(GameObject obj)
    {
        if (panel == null)
        {
            panel = NGUITools.FindInParents<UIPanel>(obj);
        } 

        if (panel!= null)
        {
            // Disabling and re-enabling the panel makes it rebuild its draw calls with the current
            // material.
            panel.enabled = false;
            panel.enabled = true;
        }
    }

}
