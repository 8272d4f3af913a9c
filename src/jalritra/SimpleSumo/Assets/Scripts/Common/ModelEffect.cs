using UnityEngine;

//挂载在需挂在特效的Model上
public class ModelEffect : MonoBehaviour {

	//UI界面挂点只支持挂美术资源prefab
	public GameObject[] arrEffect;
}
