/// <summary>
/// 玩家拥有的一只召唤兽: 当前皮肤和已拥有的皮肤(按位标记, 第 i 位对应 m_lSkins[i])
/// </summary>
public class PetInfo
{
	public PetBaseInfo m_PetBaseInfo;
	public int m_nPetID;
	public int m_nPetCurrentSkin;
	public int m_nPetMaxSkin;
	/// <summary>
	/// One bit per skin, so only indices 0 to 31 can be owned; outside that range GetFlag gives
	/// false and SetFlag does nothing.
	/// </summary>
	private int m_nSkinFlags;

	public PetInfo()
	{
		m_PetBaseInfo = new PetBaseInfo();
		m_nPetID = 0;
		m_nPetCurrentSkin = 0;
		m_nPetMaxSkin = 0;
		m_nSkinFlags = 0;
	}

	public void Init(int nPetID, int nSkinChoice, int nAllSkins)
	{
		m_nPetID = nPetID;
		m_nPetCurrentSkin = nSkinChoice;
		m_nSkinFlags = nAllSkins;

		// When the config has no entry for nPetID, the earlier base info stays, and the skin count
		// below is taken from it.
		PetBaseInfo baseInfo = ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByID(nPetID);
		if (baseInfo != null)
		{
			m_PetBaseInfo = baseInfo;
		}
		m_nPetMaxSkin = m_PetBaseInfo.m_lSkins.Count;
	}

	public bool GetFlag(int index)
	{
		if (index < 0 || index >= 32)
		{
			return false;
		}
		return ((m_nSkinFlags >> index) & 0x01) == 0x01;
	}

	public void SetFlag(int index, bool value)
	{
		if (index < 0 || index >= 32)
		{
			return;
		}
		if (value)
		{
			m_nSkinFlags |= (1 << index);
		}
		else
		{
			m_nSkinFlags &= ~(1 << index);
		}
	}

	/// <summary>
	/// 第 index 个已拥有的皮肤在 m_lSkins 中的位置, 没有时返回 -1
	/// </summary>
	public int GetRealIndex(int index)
	{
		// Scans only the first m_nPetMaxSkin skins, so before Init it returns -1; e.g. flags 1010
		// in binary with 4 skins: index 0 gives 1, index 1 gives 3, index 2 gives -1.
		int count = 0;
		for (int i = 0; i < m_nPetMaxSkin; ++i)
		{
			if (GetFlag(i))
			{
				if (count == index)
				{
					return i;
				}
				++count;
			}
		}
		return -1;
	}
}
