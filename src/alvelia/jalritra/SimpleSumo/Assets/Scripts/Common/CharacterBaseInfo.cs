/*
 * Holds one character's profile: identity, currencies, game statistics, records, pet choices, bag
 * items and a table of owned pets keyed by pet ID. The constructor resets most fields to zero or
 * empty and creates empty collections. The two pet methods read that table and return false or
 * null when it is null or lacks the ID.
 */
using System.Collections.Generic;

public class CharacterBaseInfo
{
	public int m_nCharacterID;
	public string m_sCharacterName;
	public int m_nIconID;
	public int m_nBorderID;
	public int m_nCoin;
	public int m_nDiamond;
	public int m_nStar;
	public int m_nTotalGame;
	public int m_nTotalEat;
	public int m_nTotalBeEaten;
	public int m_nTopSinglePoint;
	public string m_nTopSingleMass;
	public string m_nTopTeamMass;
	public int m_nTopTeamPoint;
	public int m_nTopEndlessPoint;
	public int m_nPopularPet;
	public int m_nBattlePet;
	public string m_nLocation;
	public int m_nBattlePetIcon;
	public string m_sDesc;
	public bool m_isBan;
    
    public CharacterBaseInfoType m_type;
   public Dictionary<int, PetInfo> m_PetList;
	public Dictionary<int, int> m_nBagItem = new Dictionary<int,int>();
	/// <summary>
	/// The two mass strings, m_isBan and m_type are not set here and keep their field defaults;
	/// m_nBagItem is created twice, once by its initializer and again below.
	/// </summary>
	public CharacterBaseInfo()
	{


		m_nCharacterID = 0;
		m_sCharacterName = string.Empty;
		m_nIconID = 1000;
		m_nBorderID = 2000;
		m_nCoin = 0;
		m_nDiamond = 0;
		m_nStar = 0;
		m_nTotalGame = 0;
		m_nTotalEat = 0;
		m_nTotalBeEaten = 0;
		m_nTopSinglePoint = 0;
		m_nTopTeamPoint = 0;
		m_nTopEndlessPoint = 0;
		m_nPopularPet = 0;
		m_nBattlePet = 0;
		m_nLocation = string.Empty;
		m_nBattlePetIcon = 0;
		m_sDesc = string.Empty;
		m_nBagItem = new Dictionary<int, int>();
		m_PetList = new Dictionary<int, PetInfo>();


    }

	public bool IsContainsPet(int nPetID)
	{
		// The table is public and can be set to null from outside, so lookups guard against that.
		if(m_PetList == null)
			return false;

		return m_PetList.ContainsKey(nPetID);
	}

	public PetInfo GetPetInfo(int nPetID)
	{
		
		// Because IsContainsPet runs first, TryGetValue is never reached on a null table.
		if(IsContainsPet(nPetID) == true)
		{
			PetInfo TmpPetInfo;
			if(m_PetList.TryGetValue(nPetID, out TmpPetInfo) == true)
				return TmpPetInfo;
		}

		return null;
	}
}
