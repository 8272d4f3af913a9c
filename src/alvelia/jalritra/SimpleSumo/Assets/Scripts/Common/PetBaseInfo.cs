/*
 * Holds one pet's static data: an ID, name and description strings, a move speed, several
 * asset-name strings and a list of skin IDs. The constructor sets every field to zero or empty and
 * gives the pet a new, empty skin list.
 */
using System.Collections.Generic;

public class PetBaseInfo
{
	public int m_nPetID;
	public string m_sPetName;
	public string m_sModelName;
	public string m_sIconName;
	public string m_sDesc;
	public float m_fMoveSpeed;
	public string m_sRing;
	public string m_sBullet;
	public string m_sSound;
	public string m_sTrajectory;
	public string m_sGetWay;
	public List<int> m_lSkins; 	
	
	public PetBaseInfo()
	{

		m_nPetID = 0;
		m_sPetName = string.Empty;
		m_sModelName = string.Empty;
		m_sIconName = string.Empty;
		m_sDesc = string.Empty;
		m_fMoveSpeed = 0;
		m_sRing = string.Empty;
		m_sBullet = string.Empty;
		m_sSound = string.Empty;
		m_sTrajectory = string.Empty;
		m_sGetWay = string.Empty;
		m_lSkins = new List<int>();
		m_lSkins.Clear();
	}


}
