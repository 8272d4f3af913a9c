using UnityEngine;

/// <summary>
/// 挂在商店物品格子上, 记录物品ID和到期时间
/// </summary>
public class AttachShopItem : MonoBehaviour {
	public int id = 0;
	public int remaintime = 0;	// 到期时间(毫秒), 0 为永久
}
