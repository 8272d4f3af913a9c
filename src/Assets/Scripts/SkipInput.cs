/*
 * Lazily instantiates a single SkipInput overlay from the "ui_SkipInput" prefab on the top GUI
 * panel and keeps it in a static field; Create shows it and sets
 * BattleStatus.SDKSkipTouchInMainCity, while Clear destroys it, frees unused assets and resets
 * that flag.
 */
using UnityEngine;

public class SkipInput : MonoBehaviour
{
	
	/// <summary>
	/// 构建唯一实例
	/// </summary>
	private static SkipInput m_instance;
	
	public static SkipInput Instance
	{
		get
		{
			return m_instance;
		}
	}

	public static SkipInput Create() 
	{
		// The flag is set on every call, even when the overlay already exists and is shown.
		BattleStatus.SDKSkipTouchInMainCity = true;
		if (m_instance == null)
		{
			GameObject prefab = ResManager.LoadNGUIRes("ui_SkipInput");
			GameObject obj = (GameObject)GameObject.Instantiate (prefab);
			Transform t = obj.transform;
			t.parent = StateManager.share.gui_top_panel.transform;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			obj.layer = StateManager.share.gui_top_panel.layer;
			obj.transform.localPosition = new Vector3 (0.0f, 0.0f, -400.0f);
			m_instance = obj.AddComponent (typeof(SkipInput)) as SkipInput;
			m_instance.Init();
		}
		else 
		{
			if (m_instance.gameObject.activeSelf == true)
			{
				return m_instance;
			}
		}
		
		// Reached after first creation or when the existing overlay was inactive, so it is
		// reactivated.
		m_instance.gameObject.SetActive(true);
		return m_instance;
	}
	
	private void Init()
	{
	}
	
	public static void Clear() 
	{
		if (m_instance)
		{
			{
				GameObject.DestroyImmediate (m_instance.gameObject);
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				m_instance = null;
			}
		}
		BattleStatus.SDKSkipTouchInMainCity = false;
	}  

	private void Update()
	{

	}
}
