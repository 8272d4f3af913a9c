// Stand-in for NGUI's UIPlaySound: the clip and volume a button sounds with (no audio device here).
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;
}
