/*
 * Moves a helper point that a camera can aim at and fades scenery that blocks the view.
 * UpdateCollision pulls the point onto camera-layer geometry found between target and camera,
 * ahead of the target or to its sides. UpdatePassThrough gives one blocking mesh a translucent
 * shader and restores the shader of every other mesh it changed before. HitRenders records each
 * faded mesh with its original shader name.
 */
using UnityEngine;

[AddComponentMenu("Game/Tools/CameraTargetPoint")]
public class CameraTargetPoint : MonoBehaviour
{
    public GameObject get_gameobject;
    public Transform get_transform;

    private Material transMat;

    private System.Collections.Generic.List<HitRenderer> HitRenders = new System.Collections.Generic.List<HitRenderer>();

    /// <summary>
    /// Builds a new GameObject named "camera target" at the given pose and fills the cached
    /// GameObject and Transform fields that the other methods use.
    /// </summary>
    public static CameraTargetPoint Create(Vector3 pos, Vector3 eulerAngles)
    {
        GameObject go = new GameObject();
        CameraTargetPoint scripts = go.AddComponent<CameraTargetPoint>();
        scripts.get_gameobject = go;
        scripts.get_transform = go.transform;

        scripts.get_transform.position = pos;
        scripts.get_transform.eulerAngles = eulerAngles;
        scripts.name = "camera target";
        scripts.Init();
        return scripts;
    }

    /// <summary>
    /// Builds a transparent diffuse material with alpha 0.2 and keeps it in transMat.
    /// </summary>
    public void Init()
    {
        transMat = new Material(Shader.Find("Legacy Shaders/Transparent/Diffuse"));
        Color mcol = transMat.color;
        mcol.a = 0.2f;
        transMat.SetColor("_Color", mcol);
    }

	/// <summary>
	/// Tweens linearly at the given speed, and the named callback is sent to callbackObj when the
	/// tween ends.
	/// </summary>
	public void MoveTo(Vector3 targetpos, float speed, string callback, GameObject callbackObj)
	{
		iTween.MoveTo(get_gameobject, 
                      iTween.Hash(
                                  "position", targetpos, 
                                  "speed", speed,
							      "oncomplete", callback,
						     	  "oncompletetarget", callbackObj,
						     	  "easetype", iTween.EaseType.linear
						     	  ));						     	  
	}

    void OnDrawGizmos()
    {
    }

    public void UpdateCollision(Camera cam, Vector3 followtarget)
    {
        Transform campos = cam.transform;
        RaycastHit hitInfo;
        Vector3 targetposition = followtarget;
        
        // A blocker between the follow target and the camera takes priority. A 20-unit ray along
        // the camera's forward axis is cast only when there is none.
        bool isHit = Physics.Linecast(targetposition, campos.position, out hitInfo, GenericHelper.GetLayerMask("camera"));
        if (isHit)
        {
            Vector3 hitpoint = hitInfo.point;
            // Each hit point keeps the follow target's height, so only the horizontal position
            // changes.
            hitpoint.y = followtarget.y;
            targetposition = hitpoint;
        }
        else
        {
            Ray rayFront = new Ray(targetposition, cam.transform.forward);
            bool isFrontHit = Physics.Raycast(rayFront, out hitInfo, 20, GenericHelper.GetLayerMask("camera"));
            if (isFrontHit)
            {
                Vector3 hitpoint = hitInfo.point;
                hitpoint.y = followtarget.y;
                targetposition = hitpoint;
            }
        }

        // The side check starts from the point as already moved. A left hit wins, and the right
        // ray is cast only when the left one misses.
        Ray rayleft = new Ray(targetposition, -cam.transform.right);
        bool isLeftHit = Physics.Raycast(rayleft, out hitInfo, 20, GenericHelper.GetLayerMask("camera_side"));
        if (isLeftHit)
        {
            Vector3 hitpoint = hitInfo.point;
            hitpoint.y = followtarget.y;
            targetposition = hitpoint;
        }
        else
        {
            rayleft = new Ray(targetposition, cam.transform.right);
            bool isRightHit = Physics.Raycast(rayleft, out hitInfo, 20, GenericHelper.GetLayerMask("camera_side"));
            if (isRightHit)
            {
                Vector3 hitpoint = hitInfo.point;
                hitpoint.y = followtarget.y;
                targetposition = hitpoint;
            }
        }

        get_transform.position = targetposition;
    }

    public void UpdatePassThrough(Camera cam, Vector3 followtarget)
    {
        RaycastHit hitInfo;
        // Each call handles only the first bg_obj collider along the camera's view, up to the
        // distance to the target.
        Ray ray = new Ray(cam.transform.position, cam.transform.forward);
        float dist = Vector3.Distance(cam.transform.position, followtarget);
        MeshRenderer mrend = null;
        bool hitting = Physics.Raycast(ray, out hitInfo, dist, GenericHelper.GetLayerMask("bg_obj"));
        if (hitting)
        {
            mrend = hitInfo.transform.gameObject.GetComponent<MeshRenderer>();
            // Meshes that are already faded are skipped, so each original shader name is recorded
            // only once.
            bool exist = false;
            for (int i = 0; i < HitRenders.Count; i++)
            {
                if (mrend != null && HitRenders[i].mr == mrend)
                {
                    exist = true;
                    break;
                }
            }
            if (!exist && mrend != null)
            {
                // Reading renderer.material gives this renderer its own material instance, so
                // other objects sharing the material keep their look.
                Material mtrl = mrend.material;
                string orgShader = mtrl.shader.name;
                Shader transShader = Shader.Find("FX_Mobile/mode_simple_lightmap_alpha");
                if (transShader == null)
                {
                    Debug.LogWarning("Cant find shader FX_Mobile/mode_simple_lightmap_alpha");
                }
                else
                {
                    mtrl.shader = transShader;
                    Color col = mtrl.color;
                    col.a = 0.4f;
                    mtrl.SetColor("_Color", col);
                    HitRenderer hr = new HitRenderer();
                    hr.mr = mrend;
                    hr.shname = orgShader;
                    HitRenders.Add(hr);
                }
            }
        }

        // Every recorded mesh except the one hit in this call gets its shader back by name and is
        // removed from the list. The i-- keeps the index correct after RemoveAt.
        for (int i = 0; i < HitRenders.Count; i++)
        {
            if (mrend != null && HitRenders[i].mr == mrend)
                continue;
            Material mtrl = HitRenders[i].mr.material;
            mtrl.shader = Shader.Find(HitRenders[i].shname);
            HitRenders.RemoveAt(i);
            i--;
        }
    }
}

/// <summary>
/// Pairs a faded mesh renderer with the name of the shader it had before.
/// </summary>
public class HitRenderer
{
    public MeshRenderer mr;
    public string shname;
}
