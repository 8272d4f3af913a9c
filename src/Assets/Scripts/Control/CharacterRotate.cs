/*
 * Turns a model group around its vertical axis when the player drags on this object.
 */
using UnityEngine;

public class CharacterRotate : MonoBehaviour
{
    public Transform rotateGroup;
    
	/*
	 * 根据按钮旋转人物
	 */
	void OnDrag(Vector2 delta)
	{
        // Cancels the click for this touch, so a drag is not also read as a tap.
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
        if (rotateGroup)
			rotateGroup.transform.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * 2,0f) * rotateGroup.transform.localRotation;
	}

	void TurnRole(bool leftToRight)
	{
		float value = rotateGroup.rotation.y;
		if(leftToRight)
		{
			value += 15f;
		}else
		{
			value -= 15f;
		}
		rotateGroup.transform.Rotate(new Vector3(0, value, 0));
	}

}
