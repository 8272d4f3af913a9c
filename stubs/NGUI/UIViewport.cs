// Stand-in for NGUI's UIViewport: the UI camera a 3D camera's view is fitted into (nothing is drawn).
using UnityEngine;

public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
}
