/*
 * A scene state that shows post-battle rewards, first as a summary panel and then as a viewer that
 * steps through reward pets one at a time with a 3D model and a sound. OnEnter stores the first
 * instance as share and builds the UI. Init moves the pending IDs from BattleStatus.IDsToPetRward
 * into petIDs. If StateSuperGift.getPet is set, the summary is skipped and the viewer opens
 * directly; otherwise ButtonAll on the summary opens it. ButtonAddPet advances listIndex, and
 * after the last pet it leaves the scene. OnLeave resets the index, the lists, the static flag and
 * the reward amounts so the next entry starts clean.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class StatePetReward : SceneState
{
    /// <summary>
    /// Assigned only when still null, so the first entered instance stays as share.
    /// </summary>
    protected static StatePetReward share = null;
    public static StatePetReward Share
    {
        get
        {
            return share;
        }
    }

    /// <summary>
    /// Local copy of the reward IDs, in the order they were queued.
    /// </summary>
    private List<int> petIDs = new List<int>();
    /// <summary>
    /// 3D点模型显示界面.
    /// </summary>
    private GameObject m_obj3DPetModel;

    private GameObject panel;
    private GameObject petReward;
    private UILabel petName;

    /// <summary>
    /// Position in petIDs of the pet being shown; OnLeave resets it to 0.
    /// </summary>
    private int listIndex;

    /// <summary>
    /// When true, the three reward slots are switched on in the summary; OnLeave resets it to
    /// false.
    /// </summary>
    public static bool isFromObbelorReward = false;

    public StatePetReward()
    {
    }

    public override void OnEnter()
    {
        if (share == null)
        {
            share = this;
        }

        CreateUI();
    }

    public override void OnUpdate()
    {
        // Forwards the update to the current sub-state, if there is one.
        if (current != null)
        {
            current.OnUpdate();
        }
    }

    private void CreateUI()
    {
        CreateUIRoot("ui_scene_petReward");

        // Init needs the mUIRoot built by CreateUIRoot, and the next step needs petIDs already
        // filled by Init.
        Init();

        ChangeToOtherRewardForObbelorUser();
    }

    private void Init()
    {
        panel = GenericHelper.FindChildByName(mUIRoot, "Panel", true);
        petReward = GenericHelper.FindChildByName(mUIRoot, "PetReward", true);

        petIDs.Clear();
        foreach(int id in BattleStatus.IDsToPetRward)
        {
            petIDs.Add(id);
        }
        // The source list is emptied so the same rewards are not shown again.
        BattleStatus.IDsToPetRward.Clear();
    }

    #region obbelorUser
    private void ChangeToOtherRewardForObbelorUser()
    {
        if(StateSuperGift.getPet)
        {
            // One-shot flag: it is consumed here before the pet viewer opens.
            StateSuperGift.getPet = false;
            ChangeToPetRewardForObbelorUser();
        }
        else
        {
            panel.SetActive(true);
            petReward.SetActive(false);

            GameObject gopifu = GenericHelper.FindChildByName(mUIRoot, "DailyReward", false);

            GameObject gobuick = GenericHelper.FindChildByName(mUIRoot, "DailyReward (1)", false);
            UILabel labelbuick = GenericHelper.FindChildWidgetByName<UILabel>(gobuick, "RewardAmount", true);

            GameObject gojingshi = GenericHelper.FindChildByName(mUIRoot, "DailyReward (2)", false);
            UILabel labeljingshi = GenericHelper.FindChildWidgetByName<UILabel>(gojingshi, "RewardAmount", true);

            // When this flag is false, the slots keep whatever active state the prefab gives them.
            if (isFromObbelorReward)
            {
                gopifu.SetActive(true);
                gobuick.SetActive(true);
                gojingshi.SetActive(true);
            }
           
            // With an amount of 30 the label reads "X30".
            labelbuick.text = "X" + BattleStatus.ObbelorRewardDimensity;

            labeljingshi.text = "X" + BattleStatus.ObbelorRewardCrystal;

            GameObject typejiaose = GenericHelper.FindChildByName(gopifu, "jiaose", true);
            GameObject typepifu = GenericHelper.FindChildByName(gopifu, "pifu", true);
            typejiaose.SetActive(false);
            typepifu.SetActive(false);

            // Only the first ID is shown. It is looked up as a pet icon first and then as a skin
            // icon, and the matching marker (jiaose or pifu) is turned on. If neither icon is
            // found, both markers stay off and the sprite is left unchanged.
            if (petIDs.Count == 0)
            {
                gopifu.SetActive(false);
            }
            else
            {
                UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(gopifu, "RewardItem", true);
                string petIcon = ConfigInfoManager.CfgInfoMgr.GetPetIcon(petIDs[0]);
                if (petIcon != string.Empty)
                {
                    sprite.spriteName = petIcon;
                    typejiaose.SetActive(true);
                }
                else
                {
                    petIcon = ConfigInfoManager.CfgInfoMgr.GetSkinIcon(petIDs[0]);
                    if (petIcon != string.Empty)
                    {
                        sprite.spriteName = petIcon;
                        typepifu.SetActive(true);
                    }
                }
            }

            GameObject gobuttonAll = GenericHelper.FindChildByName(panel, "ButtonAll", true);
            GenericHelper.NGUIOnClick(gobuttonAll, delegate(GameObject tem)
            {
                ChangeToPetRewardForObbelorUser();
            });
        }

    }

    private void ChangeToPetRewardForObbelorUser()
    {
        panel.SetActive(false);
        petReward.SetActive(true);

        GameObject goButtonAddPet = GenericHelper.FindChildByName(mUIRoot, "AddPet", false);
        GenericHelper.NGUIOnClickSound(goButtonAddPet, ButtonAddPet, "sound_001");

        petName = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "PetName", false);

        m_obj3DPetModel = GenericHelper.FindChildByName(mUIRoot, "3DPetModel", false);

        // With no pets queued, the viewer goes straight back to the main city.
        if (petIDs.Count > 0)
        {
            changePetModel(petIDs[listIndex]);
        }
        else
        {
            ToMainCity();
        }
    }

    private void changePetModel(int nPetID)
    {
        if (m_obj3DPetModel != null)
        {
            // Removes the previously shown model (the GameObject of the first Animation found
            // among the children) so models do not stack up.
            Animation animModel = m_obj3DPetModel.gameObject.GetComponentInChildren<Animation>();
            if (animModel != null)
            {
                GameObject.DestroyImmediate(animModel.gameObject);
            }

            int nType = 0;//宠物0皮肤1

            // A pet with no model name ends the viewer and returns to the main city.
            string strPetModelName = ConfigInfoManager.CfgInfoMgr.GetPetModelName(nPetID);
            if (strPetModelName != string.Empty)
            {
                petName.text = ConfigInfoManager.CfgInfoMgr.GetPetName(nPetID);
            }
            else
            {
                ToMainCity();
                return;
            }

            string strMatName = null;

            // nType is set to 0 just above, so this branch runs. If the player owns the pet and
            // its current skin index is within range, the skin's model is loaded and the pet's own
            // model name becomes the material name. For example, skin index 1 with m_lSkins [201,
            // 202] picks skin 202.
            if (nType == 0)
            {
                PetInfo pet = null;
                if (BattleStatus.mSelfCharacterBaseInfo.m_PetList.TryGetValue(nPetID, out pet) && pet != null && pet.m_nPetCurrentSkin >= 0 && pet.m_nPetCurrentSkin < pet.m_PetBaseInfo.m_lSkins.Count)
                {
                    int petSkinID = pet.m_PetBaseInfo.m_lSkins[pet.m_nPetCurrentSkin];
                    SkinConfig skinConfig = ConfigInfoManager.CfgInfoMgr.GetSkinInfo(petSkinID);
                    if (skinConfig != null)
                    {
                        strMatName = strPetModelName;
                        strPetModelName = skinConfig.ModelName;
                    }
                }
            }
            else
            {
                SkinConfig skinConfig = ConfigInfoManager.CfgInfoMgr.GetSkinInfo(nPetID);
                if (skinConfig != null)
                {
                    strMatName = strPetModelName;
                    strPetModelName = skinConfig.ModelName;
                }
            }

            // strMatName stays null when no skin applies.
            GameObject goModel = ResManager.LoadModel(strPetModelName, string.Empty, strMatName);
            GameObject Model = GameObject.Instantiate(goModel) as GameObject;
            if (Model != null)
            {
                Model.transform.parent = m_obj3DPetModel.transform;
                Model.transform.localEulerAngles = Vector3.zero;
                // Places, turns and scales the model inside m_obj3DPetModel.
                Model.transform.localPosition = new Vector3(250f, -100f, 500f);
                Model.transform.Rotate(new Vector3(0f, 165f, 0f));
                Model.transform.localScale = new Vector3(200f, 200f, 200f);

                animModel = Model.GetComponent<Animation>();
                if (animModel != null)
                {
                    // The walk animation is set to loop for as long as the model is shown.
                    animModel.Play("walk");
                    animModel.wrapMode = WrapMode.Loop;
                }

                //角色阴影位置初始化
                Transform shadow = Model.transform.Find("shadow");
                if (shadow != null)
                {
                    // Keeps the shadow's x and z but sets its local height to zero.
                    shadow.localPosition = new Vector3(shadow.localPosition.x, 0.0f, shadow.localPosition.z);
                }

            }

            //播放宠物声音
            PlaySound(nPetID - StaticInt.PetID);

        }
    }

    private void PlaySound(int index)
    {
        if (m_obj3DPetModel != null)
        {
            AudioSource sound = null;
            // Reuses one AudioSource on m_obj3DPetModel, adding it the first time.
            if (m_obj3DPetModel.GetComponent<AudioSource>() == null)
            {
                sound = m_obj3DPetModel.AddComponent<AudioSource>();
            }
            else
            {
                sound = m_obj3DPetModel.GetComponent<AudioSource>();
            }

            // Stops the previous pet's sound before the new clip is assigned.
            if (sound.isPlaying)
            {
                sound.Stop();
            }

            PetBaseInfo PetBaseInfo = ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByIndex(index);
            if (PetBaseInfo != null)
            {
                string strClipName = PetBaseInfo.m_sSound;
                sound.clip = AudioManager.AudioMgr.LoadSound(strClipName, string.Empty);

                // Volume is 0 when sound effects are off; otherwise the music volume is used.
                if (!StateSettings.isSoundEffectOn)
                {
                    sound.volume = 0;
                }
                else
                {
                    sound.volume = AudioManager.AudioMgr.m_fMusicVolume;
                }

                sound.Play();
            }
        }
    }

    private void ButtonAddPet(GameObject go)
    {
        if(petIDs.Count == 0)
        {
            ToMainCity();
        }
        else
        {
            // On the last pet, listIndex is not advanced: the state either starts the Huodong
            // screen or returns to the main city.
            if(listIndex == petIDs.Count - 1)
            {
                if (StateHuodong.toOtherFromFirstCharge)
                {
                    StateMainCity.share.ToStartHuodong();
                }
                else
                {
                    ToMainCity();
                    return;
                }
            }
            else
            {
                listIndex++;
                changePetModel(petIDs[listIndex]);
            }
        }

    }

    void ToMainCity()
    {
        // Leaves this state through the main city state's ToNull.
        StateMainCity.share.ToNull(true);
    }
    #endregion

    public override void OnLeave()
    {
        // Resets everything so the next entry starts again at the first pet with empty lists and
        // zero amounts.
        listIndex = 0;
        petIDs.Clear();
        BattleStatus.IDsToPetRward.Clear();
        isFromObbelorReward = false;
        BattleStatus.ObbelorRewardDimensity = 0;
        BattleStatus.ObbelorRewardCrystal = 0;
        base.OnLeave();
    }
}
