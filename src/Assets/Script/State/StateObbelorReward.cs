/*
 * Shows the reward page for each tier in the VIP Obbelor config, lets the player step between
 * tiers and claims the shown tier's reward from the town server. OnEnter builds the UI, and Init
 * picks a starting tier and calls InitObbelorReward, which rebuilds the reward grid and the claim
 * and notice widgets for that tier. A tap on DrawReward posts the tier to the server, and
 * WaitForDrawObbelorReward applies the reply to the shared BattleStatus data. The fields showtype,
 * canget, waitget and the kRewardPetID values tie these steps together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class StateObbelorReward : SceneState
{
    private string getObbelorRewardUrl = "/game/town/getbiekereward";
    
    /// <summary>
    /// Pet and skin ids of the tier now on screen, with 0 meaning that slot is empty.
    /// InitObbelorReward sets them, and a successful claim adds them to BattleStatus.IDsToPetRward.
    /// </summary>
    private int kRewardPetID1;
    private int kRewardPetID2;
    private int kRewardPetID3;
    
    private WWW mWwwGetObbelorRewardUrl; 
    public StateObbelorReward()
    {
    }
    
    /// <summary>
    /// Clones of Template_Item made by CreateItem, kept so that ClearTemplateItems can destroy them
    /// before another tier is drawn.
    /// </summary>
    List<GameObject> templateItems = new List<GameObject>();
    
    int buickusertype;
    /// <summary>
    /// Current tier. It is the key into m_VipObbelorInfo and, minus one, the index into
    /// BattleStatus.ObbelorRewardget and the type sent to the server.
    /// </summary>
    int showtype;
    
    UILabel viptequan;
    UILabel shuoming;
    
    GameObject drawReward;
    
    GameObject btn_left;
    GameObject btn_right;
    
    /// <summary>
    /// canget is true when the shown tier in 1..3 is not yet collected. waitget is true while a
    /// claim request is pending, and it blocks the page buttons.
    /// </summary>
    bool canget;
    bool waitget;
    
    GameObject ui_effect_border;
    
    public override void OnEnter()
    {
        CreateUI();
    }
    
    private void CreateUI()
    {
        CreateUIRoot("ui_scene_obbelorReward");
        
        Init();
    }
    
    private void Init()
    {
        GameObject returnButton = GenericHelper.FindChildByName(mUIRoot, "ButtonReturn", true);
        GenericHelper.NGUIOnClickSound(returnButton, ToMainCity, "sound_001");
        
        drawReward = GenericHelper.FindChildByName(mUIRoot, "DrawReward", true);
        GenericHelper.NGUIOnClickSound(drawReward, DrawObbelorReward, "sound_001");
        
        btn_left = GenericHelper.FindChildByName(mUIRoot, "btn_left", true);
        GenericHelper.NGUIOnClickSound(btn_left, OnBtnLeft, "sound_001");
        btn_right = GenericHelper.FindChildByName(mUIRoot, "btn_right", true);
        GenericHelper.NGUIOnClickSound(btn_right, OnBtnRight, "sound_001");
        
        viptequan = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot,"vip_tequan",true);
        shuoming = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot,"shuoming",true);
        
        ui_effect_border = GenericHelper.FindChildByName(mUIRoot,"ui_effect_border",true);
        ui_effect_border.SetActive(false);
        
        Dictionary<int, VipObbelorConfig> temp = ConfigInfoManager.CfgInfoMgr.m_VipObbelorInfo;
        
        showtype = 0;
        
        buickusertype = BattleStatus.ObbelorUserType;
		
        // Starts on the first tier below buickusertype whose reward is not collected. For example,
        // with buickusertype 3 and ObbelorRewardget {1,0,…}, i=1 is skipped and i=2 gives showtype
        // 2.
        for(int i = 1;i < buickusertype;i++) {
            if(BattleStatus.ObbelorRewardget[i-1] == 0) {
                showtype = i;
                break;	
            }	
        }

        // If every lower tier is collected, the page opens on buickusertype itself. The second
        // check covers buickusertype 0, which would leave showtype at 0, so tier 1 is used.
        if(showtype == 0) {
            showtype = buickusertype;	
        }
        
        if(showtype == 0) {
            showtype = 1;
        }

        // A tier missing from the config leaves the page unfilled.
        if (temp.ContainsKey(showtype))
        {
            VipObbelorConfig config = temp[showtype];
            InitObbelorReward(config);
        }
    }
    
    void InitObbelorReward(VipObbelorConfig vbconfig) {
        // Destroys the previous tier's items, so that stepping between tiers never stacks rewards.
        ClearTemplateItems();
        
        btn_left.SetActive(true);
        btn_right.SetActive(true);

        canget = false;		
		
        UILabel label = drawReward.GetComponent<UILabel>();
        // Tier 1 hides the left button and tier 3 hides the right one, marking the ends of the
        // range. Each tier's label reads collected or claimable from its own ObbelorRewardget
        // slot.
        if(showtype == 1) {
            btn_left.SetActive(false);
            viptequan.text = string.Format(StaticString.buickusersp,StaticString.buickuser1);
            if(BattleStatus.ObbelorRewardget[0] == 1) {
                label.text = StaticString.buickrewardgeted;
            } else {
                label.text = StaticString.buickrewardget;
                canget = true;
            }
        } else if(showtype == 2) {
            viptequan.text = string.Format(StaticString.buickusersp,StaticString.buickuser2);
            if(BattleStatus.ObbelorRewardget[1] == 1) {
                label.text = StaticString.buickrewardgeted;
            } else {
                label.text = StaticString.buickrewardget;
                canget = true;
            }
        } else if(showtype == 3) {
            viptequan.text = string.Format(StaticString.buickusersp,StaticString.buickuser3);
            btn_right.SetActive(false);
            if(BattleStatus.ObbelorRewardget[2] == 1) {
                label.text = StaticString.buickrewardgeted;
            } else {
                label.text = StaticString.buickrewardget;
                canget = true;
            }
        }

        // Claiming is also gated by visibility. The tier must not exceed buickusertype, and every
        // lower tier must be collected first. Otherwise DrawReward is hidden and shuoming names
        // the tier that blocks the claim. For example, tier 3 with slot 0 collected and slot 1 not
        // shows the buickuser2 text.
        if(showtype > buickusertype) {
            shuoming.gameObject.SetActive(true);
            drawReward.SetActive(false);
            if(showtype == 1) {
                shuoming.text = string.Format(StaticString.buickrewarddesc,StaticString.buickuser1);
            } else if(showtype == 2) {
                shuoming.text = string.Format(StaticString.buickrewarddesc,StaticString.buickuser2);
            } else if(showtype == 3) {
                shuoming.text = string.Format(StaticString.buickrewarddesc,StaticString.buickuser3);
            }
        } else if(showtype == 2){
            if(BattleStatus.ObbelorRewardget[0] == 0) {
                shuoming.gameObject.SetActive(true);
                drawReward.SetActive(false);
                shuoming.text = string.Format(StaticString.buickrewarddesc1,StaticString.buickuser1);
            } else {
                shuoming.gameObject.SetActive(false);
                drawReward.SetActive(true);
            }
        } else if(showtype == 3) {
            if(BattleStatus.ObbelorRewardget[0] == 0) {
                shuoming.gameObject.SetActive(true);
                drawReward.SetActive(false);
                shuoming.text = string.Format(StaticString.buickrewarddesc1,StaticString.buickuser1);
            } else if(BattleStatus.ObbelorRewardget[1] == 0) {
                shuoming.gameObject.SetActive(true);
                drawReward.SetActive(false);
                shuoming.text = string.Format(StaticString.buickrewarddesc1,StaticString.buickuser2);
            } else {
                shuoming.gameObject.SetActive(false);
                drawReward.SetActive(true);
            }
        } else {
            shuoming.gameObject.SetActive(false);
            drawReward.SetActive(true);
        }
        
        GameObject scrollView_tequan = GenericHelper.FindChildByName(mUIRoot, "ScrollView_tequan", true);				
        GameObject temp_item = GenericHelper.FindChildByName(scrollView_tequan, "Template_Item", true);
        temp_item.SetActive(true);

        UILabel vip_shuoming = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot,"vip_shuoming",true);
        
        vip_shuoming.text = vbconfig.Content;
        
        GameObject uiGrid_3 = GenericHelper.FindChildByName(scrollView_tequan, "UIGrid", true);
        UIGrid uiGrid_3_grid = uiGrid_3.GetComponent<UIGrid>();
        
        // Asks the UIGrid to lay out its children again.
        uiGrid_3_grid.repositionNow = true;     
        
        // Cleared first so that a tier without a pet or skin does not carry ids over from the tier
        // shown before.
        kRewardPetID1 = 0;
        kRewardPetID2 = 0;
        kRewardPetID3 = 0;
        
        // Only positive amounts get an item. Type codes 0–4 follow the config fields Crystal,
        // Dimensity, Pet, Skin_1 and Skin_2. The crystal and Dimensity amounts are also stored in
        // BattleStatus.
        int craystal = vbconfig.Crystal;
        if(craystal > 0) {
            BattleStatus.ObbelorRewardCrystal = craystal;
            CreateItem(0,craystal);
        }

        int goldcoin = vbconfig.Dimensity;
        if(goldcoin > 0) {
            BattleStatus.ObbelorRewardDimensity = goldcoin;
            CreateItem(1,goldcoin);
        }

        int pet = vbconfig.Pet;
        if(pet > 0) {
            kRewardPetID1 = pet;
            CreateItem(2,pet);
        }

        int skin1 = vbconfig.Skin_1;
        if(skin1 > 0) {
            kRewardPetID2 = skin1;
            CreateItem(3,skin1);
        }		

        int skin2 = vbconfig.Skin_2;
        if(skin2 > 0) {
            kRewardPetID3 = skin2;
            CreateItem(4,skin2);
        }		
        
        GameObject choosePet = GenericHelper.FindChildByName(mUIRoot, "ChoosePet", true);
        GameObject rewardGridObject = GenericHelper.FindChildByName(choosePet, "UIGrid", true);
        UIGrid rewardGrid = rewardGridObject.GetComponent<UIGrid>();
        // Lays out the grid again so that the items just added are arranged.
        rewardGrid.repositionNow = true;
    }
    
    /// <summary>
    /// Clones the hidden Template_Item into the ChoosePet grid and records the clone in
    /// templateItems. The template is not in that list, so it survives ClearTemplateItems.
    /// </summary>
    void CreateItem(int type,int value) {
        GameObject choosePet = GenericHelper.FindChildByName(mUIRoot, "ChoosePet", true);
        GameObject rewardGrid = GenericHelper.FindChildByName(choosePet, "UIGrid", true);
        GameObject template = GenericHelper.FindChildByName(rewardGrid, "Template_Item", true);
        GameObject item = NGUITools.AddChild(rewardGrid, template);
        item.SetActive(true);
        this.templateItems.Add(item);
        GameObject rewardAmount = GenericHelper.FindChildByName(item, "kuang", true);
        UILabel amountLabel = GenericHelper.FindChildWidgetByName<UILabel>(item, "RewardAmount", true);
        UISprite rewardItem = GenericHelper.FindChildWidgetByName<UISprite>(item, "RewardItem", true);
        UISprite rewardItem2 = GenericHelper.FindChildWidgetByName<UISprite>(item, "RewardItem2", true);
        GameObject roleTag = GenericHelper.FindChildByName(item, "jiaose", true);
        GameObject skinTag = GenericHelper.FindChildByName(item, "pifu", true);
        roleTag.SetActive(false);
        skinTag.SetActive(false);
        // Both sprites and both tags start hidden, and each type turns on only the ones it uses.
        // Types 0 and 1 show an "X" amount on RewardItem2. Types 2–4 show an icon looked up by id
        // on RewardItem.
        rewardItem.gameObject.SetActive(false);
        rewardItem2.gameObject.SetActive(false);
        switch (type)
        {
        case 0:
            rewardItem2.gameObject.SetActive(true);
            amountLabel.text = "X" + value;
            break;
        case 1:
            rewardItem2.gameObject.SetActive(true);
            rewardItem2.spriteName = "gold";
            amountLabel.text = "X" + value;
            break;
        case 2:
            rewardItem.gameObject.SetActive(true);
            rewardItem.spriteName = ConfigInfoManager.CfgInfoMgr.GetPetIcon(value);
            roleTag.SetActive(true);
            break;
        case 3:
            rewardItem.gameObject.SetActive(true);
            rewardItem.spriteName = ConfigInfoManager.CfgInfoMgr.GetSkinIcon(value);
            skinTag.SetActive(true);
            break;
        // Type 4 is displayed the same way as type 3, and both resolve the value as a skin id.
        case 4:
            rewardItem.gameObject.SetActive(true);
            rewardItem.spriteName = ConfigInfoManager.CfgInfoMgr.GetSkinIcon(value);
            skinTag.SetActive(true);
            break;
        }
    }
    private void ClearTemplateItems()
    {
        // Unity's Destroy removes the objects at the end of the frame. Clearing the list stops
        // stale references from being destroyed again.
        for (int i = 0; i < this.templateItems.Count; i++)
        {
            UnityEngine.Object.Destroy(this.templateItems[i]);
        }
        this.templateItems.Clear();
    }
    private void ToMainCity(GameObject go)
    {
        StateMainCity.share.PlayObbelorChestAni();
        StateMainCity.share.ToNull(true);
    }
    
    private void DrawObbelorReward(GameObject go)
    {
        // canget is false for a collected tier, so taps on it do nothing.
        if(!canget) {
            return;
        }
        
        ui_effect_border.SetActive(true);
        
        // Set before sending, so that OnBtnLeft and OnBtnRight cannot change showtype until the
        // reply has been handled.
        waitget = true;
        
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add ("Cookie", GameEntry.m_sSession);
            // Post-increment sends the current sequence number and then advances the shared
            // counter.
            dictionary.Add ("seq", GameEntry.NetSeqID++.ToString ());

            // The server tier is zero-based. For example, showtype 2 sends "type=1".
            string sParams = "type=" + (showtype-1).ToString();
            byte[] postData = System.Text.Encoding.UTF8.GetBytes (sParams);
            string sGetTicketReward = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + getObbelorRewardUrl;
            Debug.LogWarning ("sGetTicketReward=" + sGetTicketReward + ", sParams: " + sParams);
            // The WWW object is kept in a field so that the coroutine can read its result after
            // the request completes.
            this.mWwwGetObbelorRewardUrl = new WWW (sGetTicketReward, postData, dictionary);
            StartCoroutine(WaitForDrawObbelorReward());
        } 
    }
    
    private IEnumerator WaitForDrawObbelorReward()
    {
        // Yielding a WWW resumes the coroutine once the request finishes, whether it succeeded or
        // failed.
        yield return this.mWwwGetObbelorRewardUrl;
        
        // Cleared on every outcome, so that paging works again after a failure too.
        waitget = false;

        if (this.mWwwGetObbelorRewardUrl.error != null)
        {
            Debug.LogWarning("fail to request: " + this.mWwwGetObbelorRewardUrl.error);
        }
        else if (this.mWwwGetObbelorRewardUrl.text != null && this.mWwwGetObbelorRewardUrl.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject (mWwwGetObbelorRewardUrl.text);
            
            // When this check reports that the account logged in elsewhere, the reply is not
            // processed further.
            if (GameEntry.CheckLoginAnotherPlace (jd)) {
                yield break;
            }
            
            int iRt = (int)jd["rt"];
            Debug.LogWarning("buickreward rt=" + iRt);
            
            if (iRt == 0)
            {
                // showtype still matches the requested tier, because paging was blocked while
                // waitget was true.
                BattleStatus.ObbelorRewardget[showtype-1] = 1;
                
                if(kRewardPetID1 > 0) {
                    // Ids are added only if they are absent, so a pet or skin already queued is
                    // not listed twice.
                    if(!BattleStatus.IDsToPetRward.Contains(kRewardPetID1)) {
                        BattleStatus.IDsToPetRward.Add(kRewardPetID1);
                    }
                }
                
                if(kRewardPetID2 > 0) {
                    if(!BattleStatus.IDsToPetRward.Contains(kRewardPetID2)) {
                        BattleStatus.IDsToPetRward.Add(kRewardPetID2);
                    }
                }
                
                if(kRewardPetID3 > 0) {
                    if(!BattleStatus.IDsToPetRward.Contains(kRewardPetID3)) {
                        BattleStatus.IDsToPetRward.Add(kRewardPetID3);
                    }
                }
                
                // Diamond and coin totals are taken from the server reply instead of being added
                // locally. The shared display is refreshed afterwards.
                BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = (int)jd["Diamond"];
                BattleStatus.mSelfCharacterBaseInfo.m_nCoin = (int)jd["Coin"];
                StateCommon.share.UpdateCoinAndDimond ();   
                // The flag is set before the switch, so the pet reward screen can tell where it
                // was opened from.
                StatePetReward.isFromObbelorReward = true;
                StateMainCity.share.ToPetReward();          
            }
            else
            {
                MessageBox.Create(StaticString.getRewardFail, StaticString.yes, null);
            }
        }
    }
    
    private void OnBtnLeft(GameObject go)
    {
        if(waitget) {
            return;
        }
        
        // Steps one tier back and rebuilds the page only if the config has that key. Otherwise the
        // step is undone. For example, going left from tier 1 to key 0 reverts to 1 when key 0 is
        // absent.
        showtype--;       
        
        Dictionary<int, VipObbelorConfig> temp = ConfigInfoManager.CfgInfoMgr.m_VipObbelorInfo;
        if (temp.ContainsKey(showtype))
        {
            VipObbelorConfig config = temp[showtype];
            InitObbelorReward(config);
        } else {
            showtype++;
        }
    }

    private void OnBtnRight(GameObject go)
    {
        if(waitget) {
            return;
        }
        
        // Mirrors OnBtnLeft. A step past the last configured key is reverted, so showtype always
        // stays on a tier that exists in the config.
        showtype++;
        
        Dictionary<int, VipObbelorConfig> temp = ConfigInfoManager.CfgInfoMgr.m_VipObbelorInfo;
        if (temp.ContainsKey(showtype))
        {
            VipObbelorConfig config = temp[showtype];
            InitObbelorReward(config);
        } else {
            showtype--;
        }
    }
    
    public override void OnUpdate()
    {
    }
}
