// Stand-in for NGUI's UICamera: marks the camera that sees the UI (currentCamera); events come from the console.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	// One touch or the mouse; clickNotification None cancels the click that would follow.
	public class MouseOrTouch
	{
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	Camera mCamera;

	void Awake()
	{
		mCamera = GetComponent<Camera>();
		if (mCamera != null) currentCamera = mCamera;
	}

	void OnEnable()
	{
		if (mCamera == null) mCamera = GetComponent<Camera>();
		if (mCamera != null) currentCamera = mCamera;
	}

	void OnDestroy()
	{
		if (currentCamera == mCamera) currentCamera = null;
	}
}
