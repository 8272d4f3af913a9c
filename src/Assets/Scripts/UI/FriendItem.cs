/*
 * Component that only holds public fields for one friend list entry.
 */
using UnityEngine;

public class FriendItem : MonoBehaviour {
	public int id = 0;
	public string name = string.Empty;
	public int HeadIcon = 0;
	public int Border = 0;
	public int state = 0;
}
