/*
 * The first LevelRoot to wake holds share until it is destroyed, and later ones never replace it.
 */
using UnityEngine;

/// <summary>
/// 挂在战斗场景的根物体上, 先加载的场景为主场景
/// </summary>
public class LevelRoot : MonoBehaviour
{
	public static LevelRoot share = null;

	void Awake()
	{
		if (share == null)
		{
			share = this;
		}
	}

	void OnDestroy()
	{
		if (share == this)
		{
			share = null;
		}
	}
}
