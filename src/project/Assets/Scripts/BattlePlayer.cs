/*
 * Drives one on-screen battle unit built from a CellInfo: a player cell, food pellet, bullet or
 * trap. Create<T> makes the GameObject under a shared, lazily built root. Setup then picks a model
 * name from config and skins. Food and bullets get a cached effect prefab; other units get an
 * animated model with colliders, a state machine and a minimap marker, and players also get
 * floating name, damage and tip widgets. Each OnUpdate call ticks the current state, eases the
 * scale, times out one-shot effects, counter-rotates the minimap marker, animates damage numbers,
 * runs the water-ball freeze and resizes physics. Water-freeze timing is stored on the parent unit
 * and driven only by its first cell, while DestroyMe removes the widgets and shadow the unit owns.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class BattlePlayer : BasePlayer
{
    /// <summary>
    /// Cell this unit renders. Setup stores it, and nearly every update reads its parent unit, its
    /// effect objects and its base particle sizes.
    /// </summary>
    public CellInfo mCellData;
    /// <summary>
    /// Zone ID copied from StateBattleManager when Setup runs.
    /// </summary>
    public int czoneid;
    protected Transform mModelMain;
    protected GameObject _shadow;
    protected Animation mAnimation;
    protected Animation[] mAnimationList;
    /// <summary>
    /// Model's local scale right after CreateModel. SetScale multiplies it by the current scale
    /// factor, so it must be captured before any scaling.
    /// </summary>
    public Vector3 mOrgscale;
    public DelegateManager.PlayerDeathDelegate callWhenDeath;
    public DelegateManager.PlayerDamageDelegate callWhenDamage;
    /// <summary>
    /// When set, OnUpdate still ticks the current state but skips every other per-update step.
    /// </summary>
    public bool m_bDeleted = false;
    /// <summary>
    /// Created only for player units in CreateModel. UpdatePhysicsInfo refreshes its mass and drag
    /// on each update.
    /// </summary>
    private Rigidbody m_Rigid;

    /// <summary>
    /// Minimap marker, created for players, traps and battle items only when MinMap.UseMinMap is
    /// on.
    /// </summary>
    private GameObject m_objPlayerMinMap;
    /// <summary>
    /// Remembered from StartWaterExplostion so that the end of the freeze knows whether to unfreeze
    /// the item buttons, the joypad and the looping sound.
    /// </summary>
    private bool m_bControllerPlayer;
    /// <summary>
    /// Floating name widget under the 2D GUI root. Damage labels are positioned relative to it, so
    /// the damage display does nothing while it is null.
    /// </summary>
    private GameObject nameObj;
    private GameObject m_objPlayerTips;
    /// <summary>
    /// Time.time when the current damage effect started. Zero means no effect is running, which
    /// both UpdateDamageInfo and the NowValue setter test.
    /// </summary>
    private float m_fDamageStartTime;
    /// <summary>
    /// Last trigger ID passed to StartDamage. A repeated ID is ignored, and UpdateDamageInfo does
    /// not clear this field.
    /// </summary>
    private int m_nDamageTriggerID;
    private int m_nDamageItemID;
    private float m_fDamageLeftTime;
    /// <summary>
    /// Up to three damage label widgets made by ShowDamageNumList, reused for each hit rather than
    /// recreated.
    /// </summary>
    private List<GameObject> m_DamageList = new List<GameObject>();
    /// <summary>
    /// Vertical offset of each damage label above the name widget, one entry per slot in
    /// m_DamageList, so that list must hold at most three entries.
    /// </summary>
    private float[] m_DamagePosList = new float[3];
    /// <summary>
    /// Current value of the unit, starting at 1. SetDamage compares against it to size the damage
    /// number, and the rigidbody mass is derived from it.
    /// </summary>
    private int m_nNowValue = 1;

    /// <summary>
    /// Used as a literal 10 in several unrelated places: spawn height, rigidbody mass divisor,
    /// damage label reveal offset and collide ray length.
    /// </summary>
    protected const float m_gravity = 10.0f;

    protected string mCurrentAniName = string.Empty;
    /// <summary>
    /// Zero-size until CreateModel sets it.
    /// </summary>
    protected Bounds mBounds = new Bounds(Vector3.zero, new Vector3(0, 0, 0));

    /// <summary>
    /// Created lazily by the root property and shared by every unit.
    /// </summary>
    static GameObject _root = null;

    /// <summary>
    /// Maps each plain energy food object to its shadow. The shadow is parented elsewhere, so
    /// DestroyMe needs this map to find and destroy it.
    /// </summary>
    public static Dictionary<GameObject, GameObject> m_EnergyFoodList = new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// Prefab cache keyed by resource path for food, bullet and shadow models, so each one is
    /// loaded once and shared by all units.
    /// </summary>
    public static Dictionary<string, GameObject> m_ModelDictionary = new Dictionary<string, GameObject>();
    
    /// <summary>
    /// Three grouping parents under the root, one per energy ball colour. Setup reparents plain
    /// food under one of them.
    /// </summary>
    static GameObject energyball0 = null;
    static GameObject energyball1 = null;
    static GameObject energyball2 = null;

    public static GameObject root
    {
        get
        {
            // Builds the root and its three food groups the first time, or again after the old
            // root was destroyed, since Unity's null test is true for destroyed objects. The
            // food-to-shadow map is cleared then because its entries belong to the old hierarchy.
            if (_root == null)
            {
                _root = new GameObject("BattlePlayer");
                energyball0 = new GameObject("energyball0");
                energyball0.transform.parent = _root.transform;
                energyball0.transform.localPosition = Vector3.zero;
                energyball0.transform.localScale = new Vector3(1f, 1f, 1f);
                energyball0.AddComponent<FoodAnimation>();

                energyball1 = new GameObject("energyball1");
                energyball1.transform.parent = _root.transform;
                energyball1.transform.localPosition = Vector3.zero;
                energyball1.transform.localScale = new Vector3(1f, 1f, 1f);
                energyball1.AddComponent<FoodAnimation>();

                energyball2 = new GameObject("energyball2");
                energyball2.transform.parent = _root.transform;
                energyball2.transform.localPosition = Vector3.zero;
                energyball2.transform.localScale = new Vector3(1f, 1f, 1f);
                energyball2.AddComponent<FoodAnimation>();

                m_EnergyFoodList.Clear();
            }
            return _root;
        }
    }

    // for common use
    public Transform modelMain
    {
        get
        {
            return mModelMain;
        }
    }

    public Animation ani
    {
        get
        {
            return mAnimation;
        }
    }

    public string currentAniName
    {
        get
        {
            return mCurrentAniName;
        }
    }

    public Bounds bounds
    {
        get
        {
            return mBounds;
        }
    }

    /// <summary>
    /// Currently active state. It is serialized so it shows in the inspector.
    /// </summary>
    [SerializeField]
    protected PlayerState mCurrent;
    protected PlayerStateInit mStateInit;
    public PlayerStateIdle mStateIdle;
    protected PlayerStateMoveForward mStateMoveForward;
    protected PlayerStateDeath mStateDeath;
    protected PlayerStateSkill mStateSkill;
    protected PlayerStateFinish mStateFinish;

    /// <summary>
    /// Read-only access to the active state, which is null before AddStates runs.
    /// </summary>
    public PlayerState currentState
    {
        get
        {
            return mCurrent;
        }
    }

    /// <summary>
    /// Attaches one component per state to this unit's object and enters Init. Setup calls it only
    /// for units that are neither food nor bullets, so on food and bullets the state fields stay
    /// null and the To* methods do nothing.
    /// </summary>
    public virtual void AddStates()
    {
        mStateInit = PlayerState.AttachPlayerState<PlayerStateInit>(gameobject, this);
        mStateIdle = PlayerState.AttachPlayerState<PlayerStateIdle>(gameobject, this);
        mStateMoveForward = PlayerState.AttachPlayerState<PlayerStateMoveForward>(gameobject, this);
        mStateDeath = PlayerState.AttachPlayerState<PlayerStateDeath>(gameobject, this);
        mStateSkill = PlayerState.AttachPlayerState<PlayerStateSkill>(gameobject, this);
        mStateFinish = PlayerState.AttachPlayerState<PlayerStateFinish>(gameobject, this);

        ChangePlayerState(mStateInit);
    }

    /// <summary>
    /// Switches state by calling OnLeave on the old state and OnEnter on the new one. A null target
    /// is ignored. Once Death or Finish has been entered, this method accepts no further change.
    /// </summary>
    public virtual void ChangePlayerState(PlayerState state)
    {
        if (state == null)
            return;

        if (mCurrent is PlayerStateFinish)
            return;
        if (mCurrent is PlayerStateDeath)
            return;

        if (mCurrent != null)
        {
            mCurrent.OnLeave();
        }
        mCurrent = state;
        mCurrent.OnEnter();
    }

    /// <summary>
    /// Same switch without the null check or the Death/Finish guard, so it can leave those states.
    /// The given state must not be null.
    /// </summary>
    public virtual void SetPlayerState(PlayerState state)
    {
        if (mCurrent != null)
        {
            mCurrent.OnLeave();
        }
        mCurrent = state;
        mCurrent.OnEnter();
    }

    /// <summary>
    /// Does nothing when the unit is already idle, so OnEnter is not rerun.
    /// </summary>
    public void ToStateIdle()
    {
        if (null == mStateIdle)
            return;
        if (mCurrent != mStateIdle)
        {
            ChangePlayerState(mStateIdle);
        }
    }

    /// <summary>
    /// The state changes only when update_local is true, so with the default arguments this call
    /// changes nothing locally.
    /// </summary>
    public void ToStateMoveForward(bool update_remote = true, bool update_local = false)
    {
        if (null == mStateMoveForward)
        {
            Debug.Log("ToStateMoveForward mStateMoveForward is null, name is" + name);
            return;
        }
        if (mCurrent != mStateMoveForward && update_local)
        {
            ChangePlayerState(mStateMoveForward);
        }
    }

    /// <summary>
    /// Enters Death unless the unit is already there, and logs when no Death state was attached.
    /// </summary>
    public void ToStateDeath()
    {
        if (mCurrent != mStateDeath)
        {
            if (null != mStateDeath)
            {
                ChangePlayerState(mStateDeath);
            }
            else
            {
                Debug.Log("ToStateDeath mStateDeath is null, name is" + name);
            }
        }
        CheckDeathEvent();
    }

    protected void CheckDeathEvent()
    {
    }

    public void ToStateSkill(Vector3 pos, bool updatenetwork = true)
    {
    }

    /// <summary>
    /// Enters Finish unless the unit is already there. After that, ChangePlayerState refuses every
    /// other state.
    /// </summary>
    public void ToStateFinish()
    {
        if (null == mStateFinish)
        {
            Debug.Log("ToStateFinish mStateFinish is null, name is" + name);
            return;
        }

        if (mCurrent != mStateFinish)
        {
            ChangePlayerState(mStateFinish);
        }
    }

    /// <summary>
    /// Order matters here. The object is parented under root, which builds the food groups, before
    /// Setup runs, because Setup may reparent food under those groups. Init runs before Setup. The
    /// object is named after the parent unit, and CreateModel compares that name with the local
    /// character name.
    /// </summary>
    public static BattlePlayer Create<T>(CellInfo cinfo) where T : BattlePlayer
    {
        GameObject obj = new GameObject();
        obj.name = cinfo.parent.name;
        obj.transform.parent = root.transform;
        T player = obj.AddComponent<T>();
        player.Init();
        player.Setup(cinfo);
        return player;
    }

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// The state update runs first and runs even for deleted units. Every other step runs only for
    /// live units.
    /// </summary>
    public virtual void OnUpdate()
    {
        if (mCurrent)
        {
            mCurrent.OnUpdate();
        }

        if (m_bDeleted)
        {
            return;
        }

        UpdateFaceTo();

        UpdateScale();

        UpdateEffect();

        UpdateMinMapInfo();

        // 伤害值
        UpdateDamageInfo();

        // 水的爆炸道具
        UpdateWaterExplostionInfo();

        // 特效碰撞盒
        UpdatePhysicsInfo();
    }

    private float fxEatPlayTime = 0.0f;
    private float fxBirthPlayTime = 0.0f;
    private float fxDividePlayerPlayTime = 0.0f;

    /// <summary>
    /// Counts down each one-shot effect timer set by the PlayFx methods and hides that effect's
    /// object when its timer reaches zero. Example: PlayFxEat sets 1.5, so at 60 updates per second
    /// the eat effect hides after about 90 updates.
    /// </summary>
    private void UpdateEffect()
    {
        if( fxEatPlayTime > 0.0f )
        {
            fxEatPlayTime -= Time.deltaTime;
            if ( fxEatPlayTime <= 0.0f )
            {
                mCellData.fx_eat.SetActive( false );
            }
        }
        if ( fxBirthPlayTime > 0.0f )
        {
            fxBirthPlayTime -= Time.deltaTime;
            if (fxBirthPlayTime <= 0.0f)
            {
                mCellData.fx_birth.SetActive(false);
            }
        }
        if ( fxDividePlayerPlayTime > 0.0f )
        {
            fxDividePlayerPlayTime -= Time.deltaTime;
            if( fxDividePlayerPlayTime <= 0.0f )
            {
                mCellData.fx_playerDivide.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds the visual for the cell. Food and bullets get an instantiated effect prefab and
    /// return early, with no states and no CreateModel. Other units get a rotated animated model
    /// and states, and players also get the name, damage and tip widgets.
    /// </summary>
    protected virtual void Setup(CellInfo cinfo)
    {
        mCellData = cinfo;
        czoneid = StateBattleManager.share.zoneID;
        // Starts 10 units up; UpdateGravity then drops it onto the ground below.
        Vector3 pos = new Vector3(mCellData.realpos.x, m_gravity, mCellData.realpos.z);
        transform.position = pos;

        UpdateGravity();

        // Model name priority: the config name for modid, overridden by sModName, then for players
        // by a skin model.
        string modelname = BattleManager.share.GetModelName(mCellData.parent.modid);
        if (mCellData.parent.sModName != null)
        {
            modelname = mCellData.parent.sModName;
        }
        string sModExName = null;
        // hard code for skin
        if (mCellData.parent.type == UnitType.player)
        {
            PetBaseInfo petbaseinfo = ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByID(mCellData.parent.modid);
            if (petbaseinfo != null)
            {
                // skinid indexes the pet's skin list, and out-of-range values keep the base model.
                // When a skin is found, the base model name is passed to CreateModel as its parent
                // folder.
                if ((mCellData.parent.skinid >= 0) && (mCellData.parent.skinid < petbaseinfo.m_lSkins.Count))
                {
                    int skinid = petbaseinfo.m_lSkins[mCellData.parent.skinid];
                    SkinConfig skininfo = ConfigInfoManager.CfgInfoMgr.GetSkinInfo(skinid);
                    if (skininfo != null)
                    {
                        sModExName = modelname;
                        modelname = skininfo.ModelName;
                    }
                }
            }
        }
        // hard code for bullet
        if (mCellData.parent.type == UnitType.bullet && mCellData.parent.modid != 999999)
        {
            ItemConfig itemcfg = ConfigInfoManager.CfgInfoMgr.GetItemConfig(mCellData.parent.modid);
            if (itemcfg != null)
            {
                modelname = "Effects/" + itemcfg.Effect;
            }
        }
        if (mCellData.parent.type == UnitType.food || mCellData.parent.type == UnitType.bullet)
        {
            GameObject go = null;
            // Cache lookup. A failed load is not cached, so it is retried the next time, and with
            // no prefab the unit gets no model at all.
            if ( !m_ModelDictionary.TryGetValue( modelname, out go ) )
            {
                go = ResManager.LoadNGUIRes( modelname );
                if (go != null)
                {
                    m_ModelDictionary.Add(modelname, go);
                }
            }

            if (go == null)
            {
                return;
            }
                
            // For food and bullets, mModelMain is the instantiated effect, so mOrgscale, the
            // animation and the rigidbody stay unset for these units.
            GameObject eat = NGUITools.AddChild(gameObject, go);
            eat.SetActive(true);
            mModelMain = eat.transform;

            if (modelname == "Effects/DJ_fenliefeidan_trail")
            {
                mModelMain.localEulerAngles = new Vector3(0f, 0f, 0f);
            }

            // Plain energy food, meaning food that is not a battle item, is grouped by colour. Any
            // other model name falls into the first group.
            if (mCellData.parent.type == UnitType.food && !BattleManager.IsBattleItem(mCellData.parent))
            {
                if (modelname == "Effects/energyball_blue")
                {
                    gameObject.transform.parent = energyball0.transform;
                }
                else if (modelname == "Effects/energyball_orange")
                {
                    gameObject.transform.parent = energyball1.transform;
                }
                else if (modelname == "Effects/energyball_purple")
                {
                    gameObject.transform.parent = energyball2.transform;
                }
                else
                {
                    gameObject.transform.parent = energyball0.transform;
                }

                // Each plain food gets a shadow, and colours other than the three known balls use
                // the blue shadow. The shadow is created as a child, moved under root so the food
                // group's transform does not carry it, and recorded in m_EnergyFoodList.
                GameObject shadow = null;
                string shadowname = modelname + "_shadow";
                if (modelname != "Effects/energyball_blue" && modelname != "Effects/energyball_orange"
                    && modelname != "Effects/energyball_purple" )
                {
                    shadowname = "Effects/energyball_blue_shadow";
                }
                if ( !m_ModelDictionary.TryGetValue( shadowname, out shadow ) )
                {
                    shadow = ResManager.LoadNGUIRes( shadowname );
                    if (shadow != null)
                    {
                        m_ModelDictionary.Add(shadowname, shadow);
                    }
                }
                GameObject eat_shadow = NGUITools.AddChild(gameObject, shadow);
                eat_shadow.name = gameObject.name + "_shadow";
                eat_shadow.SetActive(true);
                eat_shadow.transform.parent = BattlePlayer.root.transform;

                // A food object that is already in the map keeps its first shadow.
                if ( !m_EnergyFoodList.ContainsKey( gameObject  ) )
                {
                    m_EnergyFoodList.Add( gameObject, eat_shadow );
                }
            }
            else if(mCellData != null && mCellData.parent.type == UnitType.food && BattleManager.IsBattleItem(mCellData.parent))
            {
                eat.transform.localPosition = Vector3.zero;
                eat.transform.localScale = new Vector3(2f, 2f, 2f);

                if (MinMap.UseMinMap)
                {
                    GameObject minmap = ResManager.LoadRes<GameObject>("prefabs/MinMapBattleItem");
                    m_objPlayerMinMap = GameObject.Instantiate(minmap) as GameObject;
                    m_objPlayerMinMap.transform.parent = this.transform;
                    m_objPlayerMinMap.transform.localPosition = Vector3.zero;
                    m_objPlayerMinMap.layer = LayerMask.NameToLayer("MinMap");
                }

                if(this.gameObject.GetComponent<BoxCollider>() == null)
                {
                    BoxCollider box_collider = this.gameObject.AddComponent<BoxCollider>();
                    box_collider.isTrigger = true;
                }
            }

            return;
        }

        // direction is in radians. Example: π/2 becomes a yaw of 90 degrees.
        float rotationY = (float)(mCellData.direction * 180.0 / Math.PI);
        Vector3 rotationV = new Vector3(0f, rotationY, 0f);
        transform.eulerAngles = rotationV;

        GenericHelper.SetLayer(gameobject, "battle");

        // Records the chosen model name on the parent unit before the model is loaded.
        mCellData.parent.modname = modelname;
        CreateModel(modelname, sModExName);
        AddStates();

        // All three player widgets depend on a child named "Name" inside the model. Without that
        // child, each widget is skipped.
        if (cinfo.parent.type == UnitType.player)
        {
            ShowPlayerName(modelname);

            ShowDamageNumList(modelname);

            ShowTips(modelname);
        } 
    }

    #region Update Function

    /// <summary>
    /// For players other than the controlled one, sets the marker's local yaw to the negative of
    /// the unit's yaw, so the marker's world yaw stays at zero while the unit turns. Example: a
    /// unit at 30° gets a marker local yaw of −30°.
    /// </summary>
    protected void UpdateMinMapInfo()
    {
        if ( MinMap.IsOpenMinMap() && mCellData.parent.type == UnitType.player && mCellData.parent != BattleManager.share.controllerPlayer )
        {
            if (m_objPlayerMinMap != null)
            {
                float rotationY = this.gameObject.transform.eulerAngles.y;
                m_objPlayerMinMap.transform.localEulerAngles = new Vector3(0f, -rotationY, 0f);
            }
        }
    }

	/// <summary>
	/// Runs the damage display while a damage effect is active. Once the prop's activeTime has
	/// passed since StartDamage, it ends the effect and hides all labels. Otherwise it moves each
	/// active label up from its start offset at 60 units per second and hides it once it reaches 80
	/// above the name widget.
	/// </summary>
	protected void UpdateDamageInfo()
    {
        if( m_DamageList == null || nameObj == null )
        {
            return;
        }
        
        // Without a prop config for the current item ID nothing runs, including the timeout.
        if( !ConfigInfoManager.CfgInfoMgr.m_PropInfo.ContainsKey( m_nDamageItemID ) )
        {
            return;
        }
        
        PropConfig propConfig = ConfigInfoManager.CfgInfoMgr.m_PropInfo[m_nDamageItemID];
        if (propConfig != null)
        {
            float fTime = propConfig.activeTime;

            // The start time is reset to zero here, so the timeout cannot fire twice for one
            // effect.
            if ( m_fDamageStartTime != 0.0f && Time.time - m_fDamageStartTime >= fTime )
            {
                m_fDamageStartTime = 0.0f;
                for ( int i = 0; i < m_DamageList.Count; i++ )
                {
                    if(m_DamageList[i] != null && m_DamageList[i].activeSelf)
                    {
                        m_DamageList[i].SetActive(false);
                    }
                }
                BattleManager.share.EndEnemyItemEffect( mModelMain.gameObject, m_nDamageTriggerID, m_nDamageItemID );
                return;
            }
        }
        for( int i = 0; i < m_DamageList.Count; i++ )
        {
            if (m_DamageList[i] != null && m_DamageList[i].activeSelf )
            {
                UILabel lab = GenericHelper.FindChildWidgetByName<UILabel>(m_DamageList[i], "damage", true);
                if ( lab != null )
                {
                    // Labels start hidden, since SetDamage disables them, and are shown only after
                    // rising past 10 above the name.
                    if ( lab.transform.localPosition.y >  nameObj.transform.localPosition.y + m_gravity )
                    {
                        lab.enabled = true;
                    }
                    if( lab.transform.localPosition.y < nameObj.transform.localPosition.y + 80 )
                    {
                        // Example: slot 2 starts at −80 and reaches +80 after 160/60 ≈ 2.7
                        // seconds. It becomes visible once past +10, about 1.5 seconds in.
                        m_DamagePosList[i] = m_DamagePosList[i] + Time.deltaTime * 60;
                        lab.transform.localPosition = new Vector3( nameObj.transform.localPosition.x, nameObj.transform.localPosition.y + m_DamagePosList[i], nameObj.transform.localPosition.z );
                        // Clamps the label so a long frame step never pushes it past the top.
                        if ( lab.transform.localPosition.y > nameObj.transform.localPosition.y + 80 )
                        {
                            lab.transform.localPosition = new Vector3( nameObj.transform.localPosition.x, nameObj.transform.localPosition.y + 80, nameObj.transform.localPosition.z );
                        }
                    }
                    // A label at the top resets its offset and hides, which frees its slot for the
                    // next SetDamage call.
                    if( lab.transform.localPosition.y >= nameObj.transform.localPosition.y + 80 )
                    {
                        m_DamagePosList[i] = 0;
                        m_DamageList[i].SetActive( false );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns the name widget on the 2D GUI root, anchors it to the model's Name child through
    /// PlayerName.SetRoot, and fills in the labels. In team battles both labels get the same colour
    /// markup, and if several teams match the unit's team ID, the last one wins.
    /// </summary>
    protected void ShowPlayerName( string modelname )
    {
        GameObject sourceObj = GenericHelper.FindChildByPartName(gameObject, modelname, true);
        GameObject nameRoot = GenericHelper.FindChildByName(sourceObj, "Name", false);
        if (nameRoot)
        {
            nameObj = NGUITools.AddChildEx(StateManager.share.gui_2d_root, "ui_playerName");

            PlayerName pnComp = nameObj.GetComponent<PlayerName>();
            if (pnComp)
            {
                pnComp.SetRoot(nameRoot.transform);
            }

            UILabel plyName = GenericHelper.FindChildWidgetByName<UILabel>(nameObj, "Name", true);
            // The team branch writes labels only when a TeamName label exists. Outside team
            // battles, only the player name is set.
            if( BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_TEAM )
            {
                // 队伍信息
                UILabel teamName = GenericHelper.FindChildWidgetByName<UILabel>(nameObj, "TeamName", true);
                if (teamName)
                {
                    string sTeamName = string.Empty;
                    foreach( ProtoLib.TeamInfo ti in BattleManager.share.teamInfo )
                    {
                        if( ti.ID == mCellData.parent.teamid )
                        {
                            sTeamName = ti.Name.ToString();
                        }
                    }
                    teamName.text = string.Format("[32FD00ff]{0}", sTeamName);
                    plyName.text = string.Format("[32FD00ff]{0}", mCellData.parent.name);
                }
            }
            else
            {
                plyName.text = string.Format("{0}", mCellData.parent.name);
            }
        }
    }

    /// <summary>
    /// Creates exactly three hidden damage widgets anchored to the model's Name child, matching the
    /// three entries of m_DamagePosList.
    /// </summary>
    protected void ShowDamageNumList( string modelname )
    {
        GameObject sourceObj = GenericHelper.FindChildByPartName(gameObject, modelname, true);
        GameObject nameRoot = GenericHelper.FindChildByName(sourceObj, "Name", false);
        if ( nameRoot )
        {
            // 添加三列，因为一次碰撞可以减去最多3个道具
            for (int i = 0; i < 3; i++)
            {
                GameObject damageObj = NGUITools.AddChildEx( StateManager.share.gui_2d_root, "ui_damageInfo" );

                PlayerDamage pdComp = damageObj.GetComponent<PlayerDamage>();
                if( pdComp )
                {
                    pdComp.SetRoot( nameRoot.transform );
                    pdComp.SetRootPosition( new Vector3( 0, 0, 0 ) );
                }
                damageObj.SetActive( false );
                m_DamageList.Add( damageObj );
            }
        }
    }
    /// <summary>
    /// Creates the hidden tips widget, which StartShowTips shows later.
    /// </summary>
    protected void ShowTips(string modelname)
    {
        GameObject sourceObj = GenericHelper.FindChildByPartName(gameObject, modelname, true);
        GameObject nameRoot = GenericHelper.FindChildByName(sourceObj, "Name", false);
        if (nameRoot)
        {
            m_objPlayerTips = NGUITools.AddChildEx(StateManager.share.gui_2d_root, "ui_TipsInfo");
            TipsDisplay tdComp = m_objPlayerTips.GetComponent<TipsDisplay>();


            m_objPlayerTips.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the drop from m_nNowValue to nNowValue on the free damage slots. The amount is
    /// ((old−1)²+10) − ((new−1)²+10), divided by a divisor fixed by the first free slot: 3 if slot
    /// 0 is free, 2 if slot 1 is, otherwise 1. Example: old 5 and new 3 give 26−14=12, so with all
    /// slots free each label reads "-4". Returns false when there is no drop or no name widget, and
    /// does not update m_nNowValue.
    /// </summary>
    public bool SetDamage( int nNowValue )
    {
        if( m_DamageList == null || nameObj == null )
        {
            return false;
        }
        
        if( m_nNowValue - nNowValue <= 0 )
        {
            return false;
        }
        
        int dis = (int)Mathf.Pow((float)( m_nNowValue - 1 ), 2) + 10 - ( (int)Mathf.Pow((float)( nNowValue - 1 ), 2) + 10 );
        int flag = 1;
        for( int i = 0; i < m_DamageList.Count; i++ )
        {
            if (m_DamageList[i] != null && !m_DamageList[i].activeSelf )
            {
                if( flag == 1 )
                {
                    if( i == 0 )
                    {
                        flag = 3;
                    }
                    else if( i == 1 )
                    {
                        flag = 2;
                    }
                    else
                    {
                        flag = 1;
                    }
                }
                UILabel lab = GenericHelper.FindChildWidgetByName<UILabel>( m_DamageList[i], "damage", true );
                if( lab != null )
                {
                    // Slot i starts i×40 below the name, so numbers shown at the same time are
                    // stacked.
                    lab.transform.localPosition = nameObj.transform.localPosition + new Vector3( 0, -i * 40, 0 );
                    lab.alpha = 1;
                    lab.text = "-" + (dis / flag).ToString();
                    lab.enabled = false;
                    m_DamagePosList[i] = -i * 40;
                    m_DamageList[i].SetActive( true );
                }
            }
        }
        return true;
    }
    
    /// <summary>
    /// Starts the item effect on the model and the damage timer that UpdateDamageInfo checks. A
    /// call with the same trigger ID as the previous one is ignored.
    /// </summary>
    public void StartDamage( int nTriggerID, int nItemID ,float fLeftTime )
    {
        if( nTriggerID != m_nDamageTriggerID )
        {
            m_fDamageStartTime = Time.time;
            m_nDamageTriggerID = nTriggerID;
            m_nDamageItemID    = nItemID;
            m_fDamageLeftTime  = fLeftTime;

            BattleManager.share.StartEnemyItemEffect(mModelMain.gameObject, m_nDamageTriggerID, nItemID ,0,0,0);
        }
    }

    /// <summary>
    /// World Y of the model's root bone, taken when the water freeze starts and restored to every
    /// cell's bone when the freeze ends.
    /// </summary>
    private float m_fHeight = 0.0f;

    /// <summary>
    /// Freezes this cell inside a water ball. Timing is stored on the parent unit, and only the
    /// parent's first cell writes it, so all cells share one timer. Every cell still stops its own
    /// animation and particles and gets its own ball scaled to its model. Calls carrying the
    /// parent's current trigger ID are ignored.
    /// </summary>
    public void StartWaterExplostion(int nTriggerID, int nItemID, float fLeftTime, bool bControllerPlayer)
    {
        if (nTriggerID != mCellData.parent.m_nWaterTriggerID)
        {
            if( mCellData.parent.mCelllist[0] == mCellData )
            {
                mCellData.parent.m_fWaterStartTime = Time.time;
                mCellData.parent.m_nWaterTriggerID = nTriggerID;
                mCellData.parent.m_nWaterItemID = nItemID;
                mCellData.parent.m_fWaterLeftTime = fLeftTime;
            }
            
            // Uses the parent's trigger ID, which a cell other than the first does not write.
            BattleManager.share.StartEnemyItemEffect(mModelMain.gameObject, mCellData.parent.m_nWaterTriggerID, nItemID, 0, 0, 0);

            // 动作静止
            PlayAnimationStop( bControllerPlayer );
            // 特效静止
            PlayAllParticleStop(this.modelMain.gameObject);

            // 如果是自己的player，使用和不使用道具移动的控制方式不一样
            if( bControllerPlayer )
            {
                StateBattleMain.share.SetItemBtnFreeze( true );
            }

            m_bControllerPlayer = bControllerPlayer;

            // Reuses an existing ball under BattleListObject, or else loads the prefab through
            // BattleManager's cache. The model must have a BattleListObject child.
            GameObject waterBall = GenericHelper.FindChildByName( modelMain.Find("BattleListObject").gameObject, "DJ_waterexplostion_ball", true );
            if( waterBall == null )
            {
                GameObject waterBallModel = null;
                if (!BattleManager.m_ModelDictionary.TryGetValue("Effects/DJ_waterexplostion_ball", out waterBallModel))
                {
                    waterBallModel = ResManager.LoadNGUIRes("Effects/DJ_waterexplostion_ball");
                    if (waterBallModel != null)
                    {
                        BattleManager.AddModCache("Effects/DJ_waterexplostion_ball", waterBallModel);
                    }
                }

                waterBall = NGUITools.AddChild( modelMain.Find("BattleListObject").gameObject, waterBallModel);
                waterBall.name = "DJ_waterexplostion_ball";
                waterBall.transform.localScale = new Vector3( 1f, 1f, 1f );
            }
            waterBall.SetActive( true );

            // 添加水球 特效处理
            float scaleOld = modelMain.localScale.x;
            float scaleNew = 1.0f;
            // The ball is sized to the model: a model scale of 1.3 gives a ball scale of 1.0. Each
            // particle's start size and shape radius are then multiplied by that factor.
            scaleNew = scaleOld / 1.3f;
            waterBall.transform.localScale = new Vector3( scaleNew, scaleNew, scaleNew );

            ParticleSystem[] ps = waterBall.GetComponentsInChildren<ParticleSystem>(true);
            if (ps != null)
            {
                foreach( ParticleSystem particle in ps)
                {
                    if( particle != null )
                    {
                        particle.startSize *= scaleNew;
                        ParticleSystem.ShapeModule m = particle.shape;
                        m.radius *= scaleNew;
                    }
                }
            }
            // 动作静止
            Vector3 vPosition = GenericHelper.FindChildByName(waterBall, "daoju_water_ball_a", true).transform.position;
            // Falls back from Bip001 to Bone001. If neither exists, m_fHeight keeps its previous
            // value.
            Transform boneTransform = modelMain.Find("Bip001");
            if (boneTransform != null)
            {
                m_fHeight = boneTransform.position.y;
            }
            else
            {
                boneTransform = modelMain.Find("Bone001");
                if( boneTransform != null )
                {
                    m_fHeight = boneTransform.position.y;
                }                
            }

            // 水爆炸青蛙的音效
            if (bControllerPlayer)
            {
                // The sound plays only for the controlled player and is stopped when the freeze
                // ends.
                AudioManager.AudioMgr.PlaySoundEffect2("sound_038", 1.0f, true);
            }
        }
    }

    /// <summary>
    /// Runs on each update while the parent's water freeze is active. Only the parent's first cell
    /// checks the timer. When it expires, that cell thaws every cell of the parent, removes their
    /// balls, restores bone heights, unfreezes controls and sound, and clears the parent's freeze
    /// flag. Until then, and for every other cell, the root bone is pinned to the ball's height so
    /// the model floats with it.
    /// </summary>
    protected void UpdateWaterExplostionInfo()
    {
        if (mCellData == null || mCellData.parent == null)
        {
            return;
        }

        if (mCellData.parent.m_fWaterStartTime <= 0.0f)
        {
            return;
        }

        if (mCellData == mCellData.parent.mCelllist[0])
        {
            if (!ConfigInfoManager.CfgInfoMgr.m_PropInfo.ContainsKey(mCellData.parent.m_nWaterItemID))
            {
                return;
            }

            PropConfig propConfig = ConfigInfoManager.CfgInfoMgr.m_PropInfo[mCellData.parent.m_nWaterItemID];
            if (propConfig != null)
            {
                float fTime = propConfig.activeTime;
                // A positive left time from StartWaterExplostion overrides the prop's activeTime.
                // Example: an activeTime of 5 and a left time of 2 end the freeze 2 seconds after
                // it starts.
                if ( mCellData.parent.m_fWaterLeftTime > 0 )
                {
                    fTime = mCellData.parent.m_fWaterLeftTime;
                }
                if (Time.time - mCellData.parent.m_fWaterStartTime >= fTime)
                {
                    // Cleared first so this ending block runs only once.
                    mCellData.parent.m_fWaterStartTime = 0.0f;

                    if(m_bControllerPlayer)
                    {
                        StateBattleMain.share.SetItemBtnFreeze( false );
                    }

                    for (int i = 0; i < mCellData.parent.mCelllist.Count; i ++)
                    {
                        BattlePlayer player = mCellData.parent.mCelllist[i].body;
                        if (player == null)
                            continue;

                        player.PlayAnimation( m_bControllerPlayer );
                        PlayAllParticle(player.modelMain.gameObject);

                        BattleManager.share.EndEnemyItemEffect(player.mModelMain.gameObject, mCellData.parent.m_nWaterTriggerID, mCellData.parent.m_nWaterItemID);

                        GameObject playerWaterBall = null;
                        // Repeats the search until no ball is left. DestroyImmediate removes each
                        // ball at once, so the next search cannot find the same one.
                        while ((playerWaterBall = GenericHelper.FindChildByName(player.modelMain.Find("BattleListObject").gameObject, "DJ_waterexplostion_ball", true)) != null)
                        {
                            playerWaterBall.SetActive(false);
                            GameObject.DestroyImmediate(playerWaterBall);
                        }

                        Transform playerBone = player.modelMain.Find("Bip001");
                        if (playerBone != null)
                        {
                            // Every cell is restored to the height recorded by this first cell.
                            playerBone.position = new Vector3(playerBone.position.x, m_fHeight, playerBone.position.z);
                        }
                        else
                        {
                            playerBone = player.modelMain.Find("Bone001");
                            if (playerBone != null)
                            {
                                playerBone.position = new Vector3(playerBone.position.x, m_fHeight, playerBone.position.z);
                            }
                        }
                    }

                    // 水爆炸青蛙的音效
                    if (m_bControllerPlayer)
                    {
                        AudioManager.AudioMgr.StopSoundEffect2("sound_038");
                    }

                    mCellData.parent.m_bFreeze = false;
                    return;
                }

                // 动作静止
                GameObject waterBall = GenericHelper.FindChildByName(modelMain.Find("BattleListObject").gameObject, "DJ_waterexplostion_ball", true);
                if (waterBall != null)
                {
                    Vector3 vPosition = GenericHelper.FindChildByName(waterBall, "daoju_water_ball_a", true).transform.position;
                    Transform boneTransform = modelMain.Find("Bip001");
                    if (boneTransform != null)
                    {
                        boneTransform.position = new Vector3(boneTransform.position.x, vPosition.y, boneTransform.position.z);
                    }
                    else
                    {
                        boneTransform = modelMain.Find("Bone001");
                        if (boneTransform != null)
                        {
                            boneTransform.position = new Vector3(boneTransform.position.x, vPosition.y, boneTransform.position.z);
                        }
                    }
                }
            }
        }
        else
        {
            // Cells other than the first only follow their own ball; the first cell ends the
            // freeze for them.
            GameObject waterBall = GenericHelper.FindChildByName(modelMain.Find("BattleListObject").gameObject, "DJ_waterexplostion_ball", true);
            if (waterBall != null)
            {
                Vector3 vPosition = GenericHelper.FindChildByName(waterBall, "daoju_water_ball_a", true).transform.position;
                Transform boneTransform = modelMain.Find("Bip001");
                if (boneTransform != null)
                {
                    boneTransform.position = new Vector3(boneTransform.position.x, vPosition.y, boneTransform.position.z);
                }
                else
                {
                    boneTransform = modelMain.Find("Bone001");
                    if (boneTransform != null)
                    {
                        boneTransform.position = new Vector3(boneTransform.position.x, vPosition.y, boneTransform.position.z);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the tip widget made by ShowTips. It does nothing if the model had no Name child.
    /// </summary>
    public void StartShowTips()
    {
        if (m_objPlayerTips != null)
        {
            m_objPlayerTips.SetActive(true);
        }
    }

    #endregion

    #region Create Model

    /// <summary>
    /// Loads the animated model at this transform, makes it the child model and starts idle. It
    /// then replaces the model's BoxCollider with a CapsuleCollider on this object. Players also
    /// get a kinematic Rigidbody and a minimap marker, traps get a trap marker, and all other units
    /// lose the capsule.
    /// </summary>
    public virtual void CreateModel(string modelname, string sParentFolderName = null )
    {
        Vector3 vposition = transform.position;
        GameObject go = CreateAnimatedModel( modelname, vposition, transform.eulerAngles, null, sParentFolderName );
        if (go == null)
        {
            Debug.LogError("can not find player model:" + modelname);
            return;
        }

        mModelMain = go.transform;
        mModelMain.name = modelname;
        mModelMain.parent = transform;
        mAnimation = go.GetComponent<Animation>();
        // Captured before any SetScale call, so scaling stays relative to the prefab's own scale.
        mOrgscale = new Vector3(mModelMain.localScale.x, mModelMain.localScale.y, mModelMain.localScale.z);

        PlayIdle();
        SkinnedMeshRenderer[] smr = go.GetComponentsInChildren<SkinnedMeshRenderer>();
        // Placeholder unit bounds; players get the box size further down.
        mBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(1, 1, 1));

        // set box collider for player
        BoxCollider box_collider = mModelMain.GetComponent<BoxCollider>();
        if (box_collider == null)
        {
            Debug.LogError("can not find box collider for player:" + name);
            box_collider = mModelMain.gameObject.AddComponent<BoxCollider>();
            box_collider.center = new Vector3(0, 0.5f, 0);
        }
        Vector3 modelscale = mModelMain.localScale;
        CapsuleCollider cc = gameObject.AddComponent<CapsuleCollider>();
	Vector3 size = box_collider.size;
        size.Scale(modelscale);
        Vector3 center = box_collider.center;
        center.Scale(modelscale);
        cc.center = center;
        // UpdatePhysicsInfo replaces these capsule values on each update, using the model scale.
        cc.radius = center.x/2;
        cc.height = center.y*3;
        cc.isTrigger = false;
	// Destroy is deferred to the end of the frame, so box_collider.size can still be read below.
	Destroy (box_collider);

        gameobject.layer = LayerMask.NameToLayer("character");
        if (mCellData.parent.type == UnitType.player)
        {
            // Kinematic, with Y position and rotation frozen, so physics does not move it on its
            // own. Mass is value divided by 10: a value of 1 gives 0.1.
            m_Rigid = gameobject.AddComponent<Rigidbody>();
            m_Rigid.useGravity = false;
            m_Rigid.isKinematic = true;
            m_Rigid.mass = m_nNowValue / m_gravity;
            m_Rigid.drag = 2;
            m_Rigid.angularDrag = 0;
            mBounds.size = box_collider.size;
            m_Rigid.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        }
        else
        {
            Destroy(cc);
        }

        if ( MinMap.UseMinMap )
        {
            if (mCellData != null && mCellData.parent.type == UnitType.player )
            {
                // The own player is recognised by object name, which Create set to the parent
                // unit's name.
                if( this.gameObject.name == BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName )
                {
                    GameObject minmap = ResManager.LoadRes<GameObject>( "prefabs/MinMapMark" );
                    m_objPlayerMinMap = GameObject.Instantiate( minmap ) as GameObject;
                }
                else
                {
                    GameObject minmap = ResManager.LoadRes<GameObject>( "prefabs/MinMapMarkRival" );
                    m_objPlayerMinMap = GameObject.Instantiate( minmap ) as GameObject;
                }

                m_objPlayerMinMap.transform.parent = this.transform;
                m_objPlayerMinMap.transform.localPosition = Vector3.zero;
                m_objPlayerMinMap.transform.localEulerAngles = Vector3.zero;
                m_objPlayerMinMap.transform.localScale = new Vector3(1f, 1f, 1f);
                m_objPlayerMinMap.layer = LayerMask.NameToLayer("MinMap");
            }
            else if (mCellData != null && mCellData.parent.type == UnitType.trap)
            {
                GameObject minmap = ResManager.LoadRes<GameObject>("prefabs/MinMapTrip");
                m_objPlayerMinMap = GameObject.Instantiate(minmap) as GameObject;
                
                m_objPlayerMinMap.transform.parent = this.transform;
                m_objPlayerMinMap.transform.localPosition = Vector3.zero;
                m_objPlayerMinMap.transform.localEulerAngles = Vector3.zero;
                m_objPlayerMinMap.transform.localScale = new Vector3(1f, 1f, 1f);
                m_objPlayerMinMap.layer = LayerMask.NameToLayer("MinMap");
            }
        }
    }

    #endregion

    #region Control Function

    public GameObject NameObj
    {
        set { nameObj = value; }
        get { return nameObj; }
    }

    /// <summary>
    /// Write-only. A new value shows a damage number only while a damage effect is running, and the
    /// value is stored afterwards so SetDamage sees the old one.
    /// </summary>
    public int NowValue
    {
        set {
            if (m_fDamageStartTime != 0.0f)
            {
                SetDamage( value );
            }
            m_nNowValue = value; }
    }

    /// <summary>
    /// When InitAnimation has filled mAnimationList, every Animation with an idle clip crossfades
    /// to it over 0.5 s and mCurrentAniName is left unchanged. Otherwise only mAnimation is used. A
    /// clip that is already playing is not restarted.
    /// </summary>
    public void PlayIdle()
    {
        if (mAnimationList != null)
        {
            for (int i = 0; i < mAnimationList.Length; i++)
            {
                if (mAnimationList[i] == null)
                    continue;

                if (mAnimationList[i].GetClip("idle") == null)
                    continue;

                if (mAnimationList[i].IsPlaying("idle"))
                    continue;

                mAnimationList[i].CrossFade("idle", 0.5f);
            }

            return;
        }

        if (mAnimation == null)
            return;

        if (mAnimation.GetClip("idle") == null)
            return;

        if (mAnimation.IsPlaying("idle"))
            return;

        mAnimation.CrossFade("idle", 0.5f);
        mCurrentAniName = "idle";
    }

    /// <summary>
    /// Chooses targets the same way as PlayIdle. Walk restarts from time zero with a 0.1 s
    /// crossfade that stops other clips.
    /// </summary>
    public void PlayWalk()
    {
        if (mAnimationList != null)
        {
            for (int i = 0; i < mAnimationList.Length; i++)
            {
                if (mAnimationList[i] == null)
                    continue;

                if (mAnimationList[i].GetClip("walk") == null)
                    continue;

                if (mAnimationList[i].IsPlaying("walk"))
                    continue;

                mAnimationList[i]["walk"].time = 0.0f;
                mAnimationList[i].CrossFade("walk", 0.1f, PlayMode.StopAll);
                mAnimationList[i].Play("walk");
            }

            return;
        }

        if (mAnimation == null)
        {
            return;
        }

        if (mAnimation["walk"] == null)
        {
            return;
        }

        if (mAnimation.IsPlaying("walk"))
        {
            return;
        }

        mAnimation["walk"].time = 0.0f;
        mAnimation.CrossFade("walk", 0.1f, PlayMode.StopAll);
        mAnimation.Play("walk");
        mCurrentAniName = "walk";
    }

    /// <summary>
    /// Requires mAnimation. It also restarts the birth effect through PlayFxBirth.
    /// </summary>
    public void PlayRelive()
    {
        if (mAnimation["birth"] == null)
        {
            return;
        }

        if (mAnimation.IsPlaying("birth"))
        {
            return;
        }
        
        mAnimation["birth"].time = 0.0f;
        mAnimation.CrossFade("birth");
        mCurrentAniName = "birth";

        PlayFxBirth();
    }

    /// <summary>
    /// True while any clip is playing on mAnimation.
    /// </summary>
    public bool IsPlaying()
    {
        return mAnimation.isPlaying;
    }

    /// <summary>
    /// Runs even while death is already playing, which restarts it from the beginning.
    /// </summary>
    public void PlayDeath()
    {
        if (mAnimation["death"] == null)
        {
            return;
        }
        mAnimation["death"].time = 0.0f;
        mAnimation.CrossFade("death");
        mCurrentAniName = "death";
    }

    /// <summary>
    /// Disabling the Animation component freezes the pose, and for the controlled player the joypad
    /// is disabled too. PlayAnimation reverses both.
    /// </summary>
    public void PlayAnimationStop( bool bControllerPlayer = true)
    {
        mAnimation.enabled = false;
        if( BattleJoyPad.share != null && bControllerPlayer)
        {
            BattleJoyPad.share.m_bCanController = false;
        }
    }
    
    public void PlayAnimation( bool bControllerPlayer )
    {
        mAnimation.enabled = true;
        if (BattleJoyPad.share != null && bControllerPlayer)
        {
            BattleJoyPad.share.m_bCanController = true;
        }
    }

    /// <summary>
    /// Recurses only through children that carry a ParticleSystem, so particles under a child
    /// without one are not reached.
    /// </summary>
    public void PlayAllParticleStop( GameObject obj)
    {
        if (obj != null)
        {
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                Transform childTransform = obj.transform.GetChild(i);
                if (childTransform != null && childTransform.GetComponent<ParticleSystem>() != null)
                {
                    ParticleSystem particle = childTransform.GetComponent<ParticleSystem>();
                    particle.Stop();

                    PlayAllParticleStop(particle.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Mirror of PlayAllParticleStop with the same reach.
    /// </summary>
    public void PlayAllParticle( GameObject obj)
    {
        if (obj != null)
        {
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                Transform childTransform = obj.transform.GetChild(i);
                if (childTransform != null && childTransform.GetComponent<ParticleSystem>() != null)
                {
                    ParticleSystem particle = childTransform.GetComponent<ParticleSystem>();
                    particle.Play();

                    PlayAllParticle(particle.gameObject);
                }
            }
        }
    }
    /// <summary>
    /// Sets only the target; UpdateScale eases toward it.
    /// </summary>
    public void Scale(float s)
    {
        newScale = s;
    }

    /// <summary>
    /// Jumps straight to the scale and skips the easing.
    /// </summary>
    public void ScaleImm(float s)
    {
        newScale = s;
        lastscale = newScale;
        SetScale(lastscale);
    }

    /// <summary>
    /// Scale factor applied right now; UpdateScale moves it toward newScale.
    /// </summary>
    float lastscale = 1.0f;

    public float LastScale
    {
        get 
        {
            return lastscale;
        }
        set
        {
            lastscale = value;
        }
    }

    /// <summary>
    /// Target scale factor set by Scale and ScaleImm.
    /// </summary>
    float newScale = 1.0f;

    public float NewScale
    {
        get 
        {
            return newScale;
        }
    }

    public Vector3 OrgScale
    {
        get
        {
            return mOrgscale;
        }
    }

    /// <summary>
    /// Eases lastscale toward newScale by 0.1 per update, clamps it at the target and applies it.
    /// It is skipped while an AutoScale child reports that it is playing. Example: going from 1.0
    /// to 1.25, the scale steps 1.1, 1.2, 1.25.
    /// </summary>
    void UpdateScale()
    {
		AutoScale playAni = this.gameObject.GetComponentInChildren<AutoScale>();
		if( playAni != null )
		{
			if (playAni.IsPlay())
				return;
		}

        if (newScale > lastscale)
        {
            lastscale += 0.1f;
            if (lastscale >  newScale)
            {
                lastscale = newScale;
            }
            SetScale(lastscale);
        }
        else if (newScale < lastscale)
        {
            lastscale -= 0.1f;
            if (lastscale < newScale)
            {
                lastscale = newScale;
            }
                
            SetScale(lastscale);
        }
    }

    /// <summary>
    /// Keeps the capsule sized to the model, with radius half the X scale and height three times
    /// the Y scale. The rigidbody is forced kinematic while the cell moves, and its mass tracks the
    /// current value.
    /// </summary>
    void UpdatePhysicsInfo()
    {
        CapsuleCollider cc = this.gameObject.GetComponent<CapsuleCollider>();

        if (cc != null)
        {
            if (mModelMain != null)
            {
                cc.radius = mModelMain.localScale.x / 2;
                cc.height = mModelMain.localScale.y * 3;
            }
        }

        if (m_Rigid != null)
        {
            if ( mCellData != null && mCellData.GetSpeed() > 0)
            {
                m_Rigid.isKinematic = true;
            }

            m_Rigid.mass = m_nNowValue / m_gravity;
            m_Rigid.drag = 2;
            m_Rigid.angularDrag = 0;
        }
    }

    /// <summary>
    /// Requires mModelMain and mOrgscale from CreateModel. Effect scaling uses the base sizes
    /// stored on the cell, so repeated calls do not compound.
    /// </summary>
    void SetScale(float s)
    {
	mModelMain.localScale = new Vector3(mOrgscale.x * s, mOrgscale.y * s, mOrgscale.z * s);
        ScaleFxRing(s);
        ScaleFxEat(s);
        ScaleFxSmoke(s);
        if (mCellData.wing_name != string.Empty)
        {
            ScaleFxWing(s);
        }
    }

    /// <summary>
    /// An inactive effect keeps its sizes; scaling is applied only while it is shown.
    /// </summary>
    public void ScaleFxRing(float scale)
    {
        if (mCellData.fx_ring == null)
        {
            return;
        }

        if (!mCellData.fx_ring.activeSelf)
        {
            return;
        }
        // The index arguments start at 0, so each call walks the base-size lists from the
        // beginning.
        ScaleRingParticle( mCellData.fx_ring, mCellData.ring_name + "_", scale, mCellData.fx_ringstartsize, 0, mCellData.fx_ringradiussize, 0, mCellData.fx_ringspeedsize,0 );
    }

    public void ScaleFxEat(float scale)
    {
        if (mCellData.fx_eat == null)
        {
            return;
        }

        if (!mCellData.fx_eat.activeSelf)
        {
            return;
        }

        ScaleRingParticle( mCellData.fx_eat, mCellData.eat_name + "_", scale, mCellData.fx_eatstartsize, 0, mCellData.fx_eatradiussize, 0, mCellData.fx_eatspeedsize,0 );
    }

    public void ScaleFxSmoke(float scale)
    {
        if (mCellData.fx_smoke == null)
        {
            return;
        }

        if (!mCellData.fx_smoke.activeSelf)
        {
            return;
        }

        ScaleRingParticle(mCellData.fx_smoke, mCellData.smoke_name + "_", scale, mCellData.fx_smokestartsize, 0, mCellData.fx_smokeradiussize, 0, mCellData.fx_smokespeedsize,0);
    }

    public void ScaleFxWing(float scale)
    {
        ScaleRingParticle(modelMain.gameObject, mCellData.wing_name + "_", scale, mCellData.fx_wingstartsize, 0, mCellData.fx_wingradiussize, 0, mCellData.fx_wingspeedsize,0 );
    }

    /// <summary>
    /// Scales particles whose names carry the prefix, using base-size lists. go's own
    /// ParticleSystem takes the next start size, and names containing prefix+"radius" or
    /// prefix+"speed" also take the next radius or speed. It then recurses into descendants whose
    /// names contain the prefix and have no matching ancestor below go, so each object is visited
    /// once, parent before nested matches. The returned start-size index lets later siblings
    /// continue the list, so the lists must follow the same order.
    /// </summary>
    int ScaleRingParticle(GameObject go, string prefix_particale, float scale, List<float> startsizelist, int index, List<float> radiussizelist, int index1, List<float> speedsizelist, int index2 )
    {
        // The result includes go itself, which is why the name check below skips it.
        Transform[] childTransforms = go.transform.GetComponentsInChildren<Transform>(true);
        if (childTransforms == null)
        {
            return index;
        }

        ParticleSystem particles = go.GetComponent<ParticleSystem>();
        if (particles != null)
        {
            // Example: a base size of 0.5 at scale 2 gives a start size of 1.0.
            particles.startSize = startsizelist[index] * scale;
            index++;
            if (go.transform.name.Contains( prefix_particale + "radius" ) )
            {
                ParticleSystem.ShapeModule m = particles.shape;
                m.radius = radiussizelist[index1] * scale;
                index1++;
            }
            if (go.transform.name.Contains(prefix_particale + "speed"))
            {
                particles.startSpeed = speedsizelist[index2] * scale;
                index2++;
            }
	}

        for (int i = 0; i < childTransforms.Length; i++)
        {
            Transform childTransform = childTransforms[i];
            if (childTransform.name.Contains(prefix_particale) && childTransform.name != go.name && !HasMatchingAncestor(childTransform, go.transform, prefix_particale))
            {
                index = ScaleRingParticle(childTransform.gameObject, prefix_particale, scale, startsizelist, index, radiussizelist, index1, speedsizelist, index2);
            }
        }

        return index;
    }
    
    /// <summary>
    /// True when any transform strictly between t and root has a name containing prefix. Root is
    /// excluded, and so is any ancestor that has root's name.
    /// </summary>
    public static bool HasMatchingAncestor(Transform t, Transform root, string prefix)
    {
        for (Transform p = t.parent; p != null && p != root; p = p.parent)
        {
            if (p.name.Contains(prefix) && p.name != root.name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Switching the object off and on restarts the effect; UpdateEffect hides it after 1.5 s.
    /// </summary>
    public void PlayFxEat()
    {
        fxEatPlayTime = 1.5f;
        mCellData.fx_eat.SetActive( false );
        mCellData.fx_eat.SetActive( true );
    }

    public void PlayFxBirth()
    {
        // Same restart pattern; UpdateEffect hides it after 1.0 s.
        fxBirthPlayTime = 1.0f;
        mCellData.fx_birth.SetActive(false);
        mCellData.fx_birth.SetActive(true);
    }

    public void PlayFxDividePlayer()
    {
        // Same restart pattern; UpdateEffect hides it after 1.5 s.
        fxDividePlayerPlayTime = 1.5f;
        mCellData.fx_playerDivide.SetActive(false);
        mCellData.fx_playerDivide.SetActive(true);
    }

    protected bool m_useGravity = true;
    public bool useGravity
    {
        get
        {
            return m_useGravity;
        }
    }

    /// <summary>
    /// While disabled, UpdateGravity does nothing.
    /// </summary>
    public void SetGravity(bool useit )
    {
        m_useGravity = useit;
    }
    
    /// <summary>
    /// Snaps the unit onto the ground. It casts down from 5 units above its position, up to 1000
    /// units, against the ground layer, and sets Y to the hit point plus yoff. With no hit the
    /// position is unchanged. Example: a unit at Y 10 over ground at 0 ends at Y 0.
    /// </summary>
    public void UpdateGravity(float yoff = 0)
    {
        if (!m_useGravity)
            return;

        RaycastHit hit;
        Vector3 start = transform.position;
        start.y += 5f;
        bool check_res = Physics.Raycast(new Ray(start, Vector3.down), out hit, 1000, GenericHelper.GetLayerMask("ground"));
        if (check_res)
        {
            Vector3 pos = transform.position;
            pos.y = hit.point.y + yoff;
            transform.position = pos;
        }
    }

    /// <summary>
    /// True only when a collid_obj surface lies within 0.5 units in front of a point 0.5 above the
    /// unit. The ray reaches 10 units, but farther hits count as no collision.
    /// </summary>
    public bool CheckCollide()
    {
        RaycastHit hit;
        Vector3 start = transform.position;
        start.y += 0.5f;
        bool check_res = Physics.Raycast(new Ray(start, transform.forward), out hit,
            m_gravity, GenericHelper.GetLayerMask("collid_obj"));

        if (check_res)
        {
            float len = (start - hit.point).magnitude;
            if (len < 0.5f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Destroys the GUI widgets, which live under the GUI root rather than under this object, and
    /// strips FoodAnimation and BoxCollider from the first child. It then destroys the food's
    /// shadow and its map entry, and finally this object. DestroyImmediate is used so everything is
    /// gone before the call returns.
    /// </summary>
    public virtual void DestroyMe(bool stopcor = true)
    {
        if (gameObject != null && stopcor)
        {
            StopAllCoroutines();
        }

        if (nameObj)
        {
            GameObject.DestroyImmediate(nameObj);
        }

        if( m_DamageList != null )
        {
            for ( int i = 0; i < m_DamageList.Count; i++)
            {
                if( m_DamageList[i] != null )
                {
                    GameObject.DestroyImmediate( m_DamageList[i] );
                }
            }

            m_DamageList.Clear();
        }

        if (m_objPlayerTips)
        {
            GameObject.DestroyImmediate(m_objPlayerTips);
        }

        // The first child is the model or effect added by Setup or CreateModel.
        if (gameObject.transform.childCount > 0)
        {
           Transform trans = gameObject.transform.GetChild(0);
           if (trans != null)
           {
                if (trans.GetComponent<FoodAnimation>() != null)
                {
                    GameObject.DestroyImmediate(trans.GetComponent<FoodAnimation>());
                }
                if (trans.GetComponent<BoxCollider>() != null)
                {
                    GameObject.DestroyImmediate(trans.GetComponent<BoxCollider>());
                }
           }
        }

        if ( m_EnergyFoodList.ContainsKey( gameObject ) )
        {
            GameObject eat_shadow = m_EnergyFoodList[gameObject];
            GameObject.DestroyImmediate(eat_shadow);
            m_EnergyFoodList.Remove( gameObject );
        }

        GameObject.DestroyImmediate(gameObject);
    }

    /// <summary>
    /// Only the object and the name widget are toggled; damage labels and tips keep their current
    /// state.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        if (nameObj)
        {
            nameObj.SetActive(true);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        if (nameObj)
        {
            nameObj.SetActive(false);
        }
    }
    
    /// <summary>
    /// True only while the named clip is playing and its time has not reached its length, so a
    /// finished clip that is held in place counts as not playing. The clip must exist.
    /// </summary>
    public bool IsPlayAnimation( string aniname)
    {
        bool bIsPlaying = false;
        if (!mAnimation.IsPlaying(aniname) || !mAnimation.isPlaying || mAnimation[aniname].time >= mAnimation[aniname].length)
        {
            bIsPlaying = false;
        }
        else
        {
            bIsPlaying = true;
        }
        return bIsPlaying;
    }

    /// <summary>
    /// Once this runs, PlayIdle and PlayWalk drive every Animation under this object instead of
    /// mAnimation.
    /// </summary>
    public void InitAnimation()
    {
        mAnimationList = this.GetComponentsInChildren<Animation>();
    }

    /// <summary>
    /// Applies only to battle items that are not active. When the controlled player touches one
    /// while its item slots are full, that player's tip widget is shown.
    /// </summary>
    public void OnTriggerEnter( Collider collider )
    {
        if (mCellData != null && mCellData.parent.type == UnitType.food && BattleManager.IsBattleItem(mCellData.parent ) 
            && !BattleManager.IsBattleItemActivity(mCellData.parent) && collider != null )
        {
            BattlePlayer player = collider.GetComponent<BattlePlayer>();
            if( player != null )
            {
                if( player.mCellData.parent.type == UnitType.player &&
                   player.mCellData.parent == BattleManager.share.controllerPlayer )
                {
                    if ( StateBattleMain.share.IsBattleItemFull() )
                    {
                        player.StartShowTips();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts this unit into the frozen water-ball look without starting a timer or touching the
    /// joypad. The visual setup and the recorded bone height match StartWaterExplostion.
    /// </summary>
    public void initFreezeObj()
    {
        if (modelMain == null || modelMain.gameObject == null)
        {
            return;
        }

        // 动作静止
        PlayAnimationStop( false );
        // 特效静止
        PlayAllParticleStop(this.modelMain.gameObject);

        GameObject waterBall = GenericHelper.FindChildByName(modelMain.Find("BattleListObject").gameObject, "DJ_waterexplostion_ball", true);
        if (waterBall == null)
        {
            GameObject waterBallModel = null;
            if (!BattleManager.m_ModelDictionary.TryGetValue("Effects/DJ_waterexplostion_ball", out waterBallModel))
            {
                waterBallModel = ResManager.LoadNGUIRes("Effects/DJ_waterexplostion_ball");
                if (waterBallModel != null)
                {
                    BattleManager.AddModCache("Effects/DJ_waterexplostion_ball", waterBallModel);
                }
            }

            waterBall = NGUITools.AddChild(modelMain.Find("BattleListObject").gameObject, waterBallModel);
            waterBall.name = "DJ_waterexplostion_ball";
            waterBall.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        waterBall.SetActive(true);

        // 添加水球 特效处理
        float scaleOld = modelMain.localScale.x;
        float scaleNew = 1.0f;
        // Same sizing rule as the water freeze: ball scale is the model scale divided by 1.3, and
        // the particles are multiplied by it.
        scaleNew = scaleOld / 1.3f;
        waterBall.transform.localScale = new Vector3(scaleNew, scaleNew, scaleNew);

        ParticleSystem[] ps = waterBall.GetComponentsInChildren<ParticleSystem>(true);
        if (ps != null)
        {
            foreach (ParticleSystem particle in ps)
            {
                if (particle != null)
                {
                    particle.startSize *= scaleNew;
                    ParticleSystem.ShapeModule m = particle.shape;
                    m.radius *= scaleNew;
                }
            }
        }
        // 动作静止
        Vector3 vPosition = GenericHelper.FindChildByName(waterBall, "daoju_water_ball_a", true).transform.position;
        Transform boneTransform = modelMain.Find("Bip001");
        if (boneTransform != null)
        {
            m_fHeight = boneTransform.position.y;
        }
        else
        {
            boneTransform = modelMain.Find("Bone001");
            if (boneTransform != null)
            {
                m_fHeight = boneTransform.position.y;
            }
        }
    }

    #endregion
}
