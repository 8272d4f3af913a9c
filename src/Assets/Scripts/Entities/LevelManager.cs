/*
 * Keeps one shared map from zone id to Zone. AddZone overwrites any zone already stored under the
 * same id, and Init drops entries whose Zone now compares equal to null. FindZone returns null for
 * unknown ids and for those entries.
 */
using System.Collections.Generic;

/// <summary>
/// 战斗场景中的区域, 场景加载时登记, 按编号查找
/// </summary>
public class LevelManager
{
	public static LevelManager share = new LevelManager();

	private Dictionary<int, Zone> m_Zones = new Dictionary<int, Zone>();

	/// <summary>
	/// 清掉已随旧场景销毁的区域
	/// </summary>
	public void Init()
	{
		List<int> removed = new List<int>();
		foreach (KeyValuePair<int, Zone> kv in m_Zones)
		{
			if (kv.Value == null)
			{
				removed.Add(kv.Key);
			}
		}
		foreach (int id in removed)
		{
			m_Zones.Remove(id);
		}
	}

	public void AddZone(Zone zone)
	{
		if (zone == null)
		{
			return;
		}
		m_Zones[zone.id] = zone;
	}

	public Zone FindZone(int id)
	{
		Zone zone = null;
		if (m_Zones.TryGetValue(id, out zone) && zone != null)
		{
			return zone;
		}
		return null;
	}
}
