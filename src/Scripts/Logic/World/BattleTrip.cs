/*
 * Places a battle trap from cell data, loads its model, collects the model's animators and its
 * "fx_once" child, and attaches a hidden pitfall effect. Setup must run first, because the play
 * methods use the objects it fills. PlayFxPitfall starts a 1.5-second timer, and Update counts it
 * down and hides the pitfall again. The pitfall only shows when the parent model id is 3001 or
 * 3002.
 */
using UnityEngine;
using System.Collections;

public class BattleTrip :  BattlePlayer 
{
    private Animator[] _animator;
    private Transform _particleGO;
    private GameObject pitfall;
    private readonly int LAUNCHER_STATE = Animator.StringToHash("IsLauncher");

    private bool isOldTrip;

    private float fxPitfallPlayTime;

	protected override void Setup(CellInfo cinfo)
	{
		mCellData = cinfo;
        czoneid = StateBattleManager.share.zoneID;

        // Direction is in radians and becomes a yaw in degrees, so π/2 gives 90.
        float angle = (float)(mCellData.direction * 180.0 / System.Math.PI);

        Vector3 v3 = new Vector3(0, angle, 0); 
        transform.eulerAngles = v3;

        Vector3 newpos = new Vector3(mCellData.realpos.x, 0, mCellData.realpos.z);
        transform.position = newpos;

        UpdateGravity();
       
        GenericHelper.SetLayer(gameobject, "battle", false);
        string modelname = BattleManager.share.GetModelName(mCellData.parent.modid);

        isOldTrip = false;

        if (mCellData.parent.modid == 3001
            || mCellData.parent.modid == 3002)
        {
            isOldTrip = true;
        }

        CreateModel(modelname);
        GameObject modelObj = GenericHelper.FindChildByPartName(gameObject, modelname);
        _animator = modelObj.GetComponentsInChildren<Animator>();
        _particleGO = modelObj.transform.FindChild("fx_once");

        GameObject objPrefab = null;
        // The prefab is cached so later setups reuse it, and a failed load is not cached.
        if (!m_ModelDictionary.TryGetValue("Effects/pitfall", out objPrefab))
        {
            objPrefab = ResManager.LoadNGUIRes("Effects/pitfall");
            if (objPrefab != null)
            {
                m_ModelDictionary.Add("Effects/pitfall", objPrefab);
            }
        }
        pitfall = NGUITools.AddChild(modelObj, objPrefab);
        // It stays hidden until PlayFxPitfall shows it.
        pitfall.SetActive(false);
    }

    public void PlayLauncher()
    {
        if (_animator.Length > 0)
        {
            foreach (var animator in _animator)
            {
                animator.SetTrigger(LAUNCHER_STATE);
            }
        }
    }

    public IEnumerator playparticleGO()
    {
        if (_particleGO)
        {
            Transform tempTr = _particleGO.GetChild(0);
            tempTr.gameObject.SetActive(true);
            // The child shows for half a second, which only works when this is run as a coroutine.
            yield return new WaitForSeconds(0.5f);
            tempTr.gameObject.SetActive(false);
        }
        
        
    }

    public void PlayFxPitfall()
    {
        if (!isOldTrip)
        {
            return;
        }

        fxPitfallPlayTime = 1.5f;
        // Turning it off first restarts the effect if it is already showing.
        pitfall.SetActive(false);
        pitfall.SetActive(true);
    }


    private void Update()
    {
        

        if (fxPitfallPlayTime > 0)
        {
            fxPitfallPlayTime -= Time.deltaTime;
            // Crossing zero hides the pitfall once, and the timer stays idle until it is started
            // again.
            if(fxPitfallPlayTime <= 0)
            {
                pitfall.SetActive(false);
            }
        }
    }
}
