// Stand-in for NGUI's UIDrawCall: the batch a widget is drawn in (nothing is drawn here, so widgets have none).
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	int mRenderQueue = 3000;

	public int renderQueue
	{
		get { return mRenderQueue; }
		set { mRenderQueue = value; }
	}
}
