/*
 * Runs the client side of one battle as a singleton MonoBehaviour that is created on first access.
 * It turns binary server messages (enter, ready, periodic update, move, split, item use, death,
 * settle, random events) into UnitInfo and CellInfo records held in its lists, and it creates,
 * scales, decorates and destroys the BattlePlayer bodies for those records. Init needs the static
 * m_nBattleType and the matching enter data, mEnterGameData or mSpectatorEnterGameData, to be set
 * first; it then sizes a grid of MapGrid buckets that lets food and bullet bodies be built near
 * the viewed player a few at a time. OnUpdate is the per-frame step: it advances local movement
 * prediction, timed item effects, rockets, dying cells and on-screen follow indicators. Input read
 * by UpdateInput and the joypad goes out as move, split and fire messages through GameSocketIO,
 * and loaded prefabs stay in the static m_ModelDictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Host GameObject recorded by share when it builds the instance; DestroyAllAssets destroys it
    /// to end the battle's scene presence.
    /// </summary>
    public GameObject get_gameobject;

    /// <summary>
    /// Battle mode. Nearly every handler branches on it, mainly between the spectator path and the
    /// playing path.
    /// </summary>
    public enum BATTLE_TYPE
    {
        BT_PERSON = 0,
        BT_EXP = BT_PERSON,     // the personal battle is the exp battle
        /// <summary>
        /// BT_TEAM follows the alias BT_EXP (value 0), so it gets 1 and the rest count on from
        /// there: BT_ITEM 2, BT_RANK 3, BT_MATCH 4, BT_SPCTATOR 5, BT_MAX 6.
        /// </summary>
        BT_TEAM,
        BT_ITEM,
        BT_RANK,
        BT_MATCH,
        /// <summary>
        /// BT_SPCTATOR selects the spectator path everywhere: map size, base radius and food models
        /// come from mSpectatorEnterGameData, and no unit is ever made controlled by this client.
        /// </summary>
        BT_SPCTATOR,
        BT_MAX
    }

    public enum PLAYER_TYPE
    {
        PLAYER = 0,
        OBSERVER,
        MATCH,
        REFEREE
    }

    /// <summary>
    /// Backing field for share. Awake does not assign it, so share returns only an instance it
    /// built itself. DestroyMe clears it, so the next access builds a fresh manager.
    /// </summary>
    protected static BattleManager mShare = null;

    /// <summary>
    /// Static, so it outlives any one manager instance. Set it before Init and before any message
    /// handler runs, because the handlers pick between spectator and player data with it.
    /// </summary>
    public static BATTLE_TYPE m_nBattleType = BATTLE_TYPE.BT_PERSON;
    /// <summary>
    /// Enter reply for a playing client. It supplies the map size, the own player id, team id, base
    /// radius, starting cell and the split and bullet mass thresholds. The playing-mode paths read
    /// it without null checks, so it must be set whenever the mode is not BT_SPCTATOR.
    /// </summary>
    public static ProtoLib.S2CMsgEnterGameRtn mEnterGameData = null;
    /// <summary>
    /// Enter reply for a spectator. It supplies the map size, base radius, map id for food models
    /// and the id of the player to watch.
    /// </summary>
    public static ProtoLib.S2CMsgSpectatorEnterRtn mSpectatorEnterGameData = null;

    /// <summary>
    /// Lazily creates a new GameObject named BattleManager, adds this component to it, and records
    /// the object in get_gameobject so DestroyAllAssets can remove it later. Later calls return the
    /// cached instance until DestroyMe clears it.
    /// </summary>
    public static BattleManager share
    {
        get
        {
            if (mShare != null) return mShare;

            GameObject obj = new GameObject();
            obj.name = "BattleManager";
 
            mShare = obj.AddComponent<BattleManager>();
            mShare.get_gameobject = mShare.gameObject;

            return mShare;
        }
    }

    /// <summary>
    /// Frame-rate sampler: OnUpdate adds timeScale/deltaTime each frame, and each time m_fTimeLeft
    /// runs out it stores the average as text. For example, 30 frames at 1/60 s each add up to
    /// 1800, giving "60.00".
    /// </summary>
    private int m_nFrames = 0;
    private float m_fUpdateInterval = 0.5f;
    /// <summary>
    /// Starts at 0.8 instead of zero, so the first average includes that offset; every later
    /// interval restarts from 0.
    /// </summary>
    private float m_fAccum = 0.8F;
    private float m_fTimeLeft = 0f;
    /// <summary>
    /// Latest average frame rate, formatted with two decimals by OnUpdate.
    /// </summary>
    private string m_sFrames = string.Empty;

    /// <summary>
    /// Full map extent in server units, copied from the enter data in Init; the half values derived
    /// from it convert coordinates between server and client.
    /// </summary>
    private float mMapWidth;
    private float mMapHeight;
    /// <summary>
    /// SceneEffectListObject found by name the first time updateBattleItemInfo needs it, then
    /// reused.
    /// </summary>
    private GameObject m_objSceneEffectList;
    /// <summary>
    /// Radius of a cell whose body has scale 1. Bodies are scaled by radius / this value, so radius
    /// 3 with a base of 1.5 gives scale 2.
    /// </summary>
    public float playerbaseradius
    {
        get
        {
            return mPlayerBaseRadius;
        }
    }

    public float halfmapWidth
    {
        get
        {
            return mHalfMapWidth;
        }
    }
    
    public float halfmapHeight
    {
        get
        {
            return mHalfMapHeight;
        }
    }

    /// <summary>
    /// Half extents, used by the coordinate converters and GetGridId to move between corner-origin
    /// server coordinates and centre-origin client coordinates.
    /// </summary>
    private float mHalfMapWidth;
    private float mHalfMapHeight;
    /// <summary>
    /// Side length of one spatial bucket in map units. With a 200-unit-wide map, Init makes
    /// (200/10)+1 = 21 columns.
    /// </summary>
    private float mMapGridSize = 10.0f;

    /// <summary>
    /// Bucket counts per axis, computed in Init with one extra column and row.
    /// </summary>
    private int mMapGridsWidth;
    private int mMapGridsHeight;

    /// <summary>
    /// Spatial bucket holding food cells and non-rocket bullet cells by their gridid.
    /// UpdateFoodAndBullet scans the viewed player's bucket and its neighbours, so bodies are built
    /// only near the camera. Entries are removed again in DelFood, DelBullet and the stale-bullet
    /// sweep of OnUpdateNotify.
    /// </summary>
    public class MapGrid 
    {
        public List<CellInfo> m_Foodlist = new List<CellInfo>();
        public List<CellInfo> m_Bulletlist = new List<CellInfo>();
    }

    /// <summary>
    /// Buckets stored row-major: index = row * mMapGridsWidth + column. They are allocated in Init,
    /// so anything that indexes them needs Init to have run first.
    /// </summary>
    private MapGrid[] mMapGrids;
    private int totalMapGrids;
    /// <summary>
    /// Copied from the enter data in Init; exposed as playerbaseradius.
    /// </summary>
    private float mPlayerBaseRadius;
    
    /// <summary>
    /// Every known player unit, including the controlled one, each with one cell per split piece.
    /// Units are looked up by id throughout; OnPlayerDead removes a dead unit and DelPlayerCell
    /// adds it back.
    /// </summary>
    public List<UnitInfo> m_playerlist = new List<UnitInfo>();
    /// <summary>
    /// Trap units, one cell each, created in GameReadyRtn; TouchTrigger plays their effects when
    /// the server reports a trigger.
    /// </summary>
    public List<UnitInfo> m_Viruslist = new List<UnitInfo>();
    /// <summary>
    /// Ordinary food units and bullet food units. The two kinds are told apart by the name prefix
    /// "food_" or "bulletfood_".
    /// </summary>
    public List<UnitInfo> m_Foodlist = new List<UnitInfo>();
    /// <summary>
    /// Bullet units. Rockets share this list and are marked by modid 999999; DelBullet,
    /// UpdateFoodAndBullet and GetModelName rely on that marker.
    /// </summary>
    public List<UnitInfo> m_Bulletlist = new List<UnitInfo>();
    /// <summary>
    /// Pickups lying in the scene, each wrapping a UnitInfo with a countdown in seconds that
    /// updateBattleItemInfo decrements.
    /// </summary>
    public List<BattleItemModelInfo> m_BattleItemlist = new List<BattleItemModelInfo>();
    /// <summary>
    /// In team battles, ids of players with the same TeamID as mEnterGameData. It is rebuilt in
    /// GameReadyRtn and extended in OnPlayerEnter.
    /// </summary>
    public List<int> TeammateID = new List<int>();
    /// <summary>
    /// Own item slots. Items from the enter data have unique id -1 and UI position equal to their
    /// slot index; picked-up items carry the pickup's unit id and UI position -1. m_bUse plus
    /// m_fItemActiveTime drive the countdown in updateBattleItemInfo.
    /// </summary>
    public List<BattleItemInfo> m_BattleItemIDList = new List<BattleItemInfo>();
    /// <summary>
    /// Timed effects on other players, keyed by player id. UI position 0 marks an effectMine added
    /// by StartOtherPlayerEffect and 1 an effectEnemy added by StartAllPlayerEnemyEffect; that
    /// value is passed back as nType to EndOtherPlayerEffect when the time runs out.
    /// </summary>
    public Dictionary<int, List<BattleItemInfo>> m_OtherPlayerList = new Dictionary<int, List<BattleItemInfo>>();
    /// <summary>
    /// Food eaten by a cell that carries a DJ_citie effect. Such food is kept alive and pulled
    /// toward the eater each frame until it touches, instead of vanishing at once.
    /// </summary>
    public List<DeleteFoodObj> m_DeleteFoodByCitieList = new List<DeleteFoodObj>();
    /// <summary>
    /// Rockets in flight, registered by OnUseItemOK and advanced and removed by updateRocketInfo.
    /// </summary>
    public List<RocketObj> m_RocketList = new List<RocketObj>();
    /// <summary>
    /// Ids of class 3003 scene items and, on the next line, class 3004 ones. Trigger handling in
    /// OnUpdateNotify checks membership to choose between damage, freezing and ordinary trap
    /// behaviour.
    /// </summary>
    public List<int> m_BattleItemMushroomList = new List<int>();
    public List<int> m_BattleItemWaterPlostionList = new List<int>();
    /// <summary>
    /// Cells waiting for destruction; updateBattleItemInfo destroys each one once it has a body and
    /// its m_bDestroy flag is set.
    /// </summary>
    public List<CellInfo> m_BattleDeleteCellInfoList = new List<CellInfo>();
    /// <summary>
    /// Motion trackers for bullet food, updated each frame until IsOver reports true.
    /// </summary>
    public List<BulletFoodObj> m_BulletFoodlist = new List<BulletFoodObj>();
    /// <summary>
    /// Attack particle effects on shooting cells. An entry without an object is pending until the
    /// shooter's body exists.
    /// </summary>
    public List<BallParicleObject> m_BallParticleList = new List<BallParicleObject>();
    /// <summary>
    /// Latest boards, replaced as a whole by OnLeaderBoard and OnTeamBoard.
    /// </summary>
    public List<ProtoLib.LeaderInfo> leaderInfo = new List<ProtoLib.LeaderInfo>();
    public List<ProtoLib.TeamInfo> teamInfo = new List<ProtoLib.TeamInfo>();

    /// <summary>
    /// A cell that has been eaten but is still sliding toward its killer. When isdead is true,
    /// removing the cell also destroys the whole unit and counts a death.
    /// </summary>
    public class DeadPlayer
    {
        public CellInfo cell;
        public int killercellid;
        public bool isdead;
    }
    /// <summary>
    /// Cells in their death slide. Besides updateDeadPlayer, UpdateInput,
    /// UpdateControllerLocalMove, AdjustCellPosition and OnUpdateNotify check it, so that dying
    /// cells are not controlled, hidden or pushed apart.
    /// </summary>
    public List<DeadPlayer> deadplayerlist = new List<DeadPlayer>();

    /// <summary>
    /// Own unit driven by input. It stays null until Init, OnUpdateNotify or OnMoveRtn first sees
    /// the own cell; spectators never set it.
    /// </summary>
    public UnitInfo controllerPlayer
    {
        get { return mControlledPlayer; }
    }
    /// <summary>
    /// Unit the camera, spawning and camera distance follow. For players it equals the controlled
    /// unit; for spectators it is set from the spectator data or from ChangeViewPlayer.
    /// </summary>
    public UnitInfo viewPlayer
    {
        get { return mViewPlayer; }
    }

    protected UnitInfo mControlledPlayer;
    protected UnitInfo mViewPlayer;

    protected bool m_pasueGame = false;
    public bool pauseGame
    {
        set
        {
            m_pasueGame = value;
        }
        get
        {
            return m_pasueGame;
        }
    }
    /// <summary>
    /// RecvGameReadyRtn is cleared in Init and set only at the very end of GameReadyRtn, after all
    /// initial units have been registered.
    /// </summary>
    public bool battleStart = false;
    public bool RecvGameReadyRtn = false;
    /// <summary>
    /// Set during each UpdateInput pass: true when the current press hit an NGUI collider, which
    /// also stops joypad handling for that frame.
    /// </summary>
    private bool _clickUI = false;
    public bool clickUI
    {
        get { return _clickUI; }
    }

    /// <summary>
    /// Reset to false at the start of each UpdateInput pass.
    /// </summary>
    private bool _isControlPlayer = false;
    public bool isControlling
    {
        get { return _isControlPlayer; }
    }
    
    /// <summary>
    /// On-screen follow indicators keyed by the followed player id; each value is a component on a
    /// child of this object.
    /// </summary>
    private Dictionary<int, ScreenFollowPlayerMove> m_ScreenFollowPlayerMoveList;

    /// <summary>
    /// Creates the indicator dictionary and caches the index of the "character" layer, which
    /// UpdateEatIcon turns into a physics mask.
    /// </summary>
    void Awake()
    {
        m_ScreenFollowPlayerMoveList = new Dictionary<int, ScreenFollowPlayerMove>();
        m_ScreenFollowPlayerMoveList.Clear();
        characterLayer = LayerMask.NameToLayer("character");
    }

    void OnStart()
    {
        m_fTimeLeft = m_fUpdateInterval;
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so every caller checks ContainsKey or TryGetValue
    /// before adding.
    /// </summary>
    public static void AddModCache(string modkey, GameObject prefab)
    {
        m_ModelDictionary.Add(modkey, prefab);
    }

    /// <summary>
    /// Reset to 0 by each OnUpdateNotify.
    /// </summary>
    public float TimeFromLastUpdate = 0;

    /// <summary>
    /// Kill-combo window for the billboard. The start time is in BattleStatus.now_server_time
    /// units, and the count restarts once more than 10 of those units have passed since the window
    /// began.
    /// </summary>
    private int eatcelltime10s = 0;
    private int eatcellnum10s = 0;
    /// <summary>
    /// Layer index from Awake; 1 &lt;&lt; characterLayer is the OverlapSphere mask in
    /// UpdateEatIcon.
    /// </summary>
    private int characterLayer;
    /// <summary>
    /// Cleared at each UpdateInput pass and exposed read-only through hitground.
    /// </summary>
    private bool m_hitground = false;
    private Vector3 m_hitgroundPos = new Vector3();
    /// <summary>
    /// Server coordinates start at the map corner and client coordinates at its centre, so the
    /// server-to-client X conversion subtracts half the width. With width 200, server x 0 becomes
    /// -100 and 150 becomes 50.
    /// </summary>
    public float CoodXS2C(float x)
    {
        return x - mHalfMapWidth;
    }
    public float CoodZS2C(float z)
    {
        return z - mHalfMapHeight;
    }
    /// <summary>
    /// Inverse of CoodXS2C: client -100 on a 200-wide map goes back to server 0. Outgoing move,
    /// split, fire and stop messages use these conversions.
    /// </summary>
    public float CoodXC2S(float x)
    {
        return x + mHalfMapWidth;
    }
    public float CoodZC2S(float z)
    {
        return z + mHalfMapHeight;
    }
    /// <summary>
    /// Finds the bucket for a client position by shifting to corner origin and dividing by the
    /// bucket size. On a 200x100 map with 21 columns, (5, 0) gives column 105/10 = 10 and row 50/10
    /// = 5, so the id is 5*21+10 = 115.
    /// </summary>
    public int GetGridId(float x, float y)
    {
        int i = (int)((x + mHalfMapWidth) / mMapGridSize);
        int j = (int)((y + mHalfMapHeight) / mMapGridSize);
        return j * mMapGridsWidth + i;
    }
    /// <summary>
    /// Splits a bucket id into row and column, adds the offsets and recombines them. With 21
    /// columns, gid 115 (row 5, column 10) moved by offx -2 and offy 1 gives row 6, column 8, so id
    /// 134.
    /// </summary>
    public int GetGridId(int gid, int offx, int offy)
    {
        int j = gid / mMapGridsWidth + offy;
        int i = gid % mMapGridsWidth + offx;
        return j * mMapGridsWidth + i;
    }

    /// <summary>
    /// Prepares a new battle. It caches models, sizes the bucket grid from the enter data, and then
    /// takes the spectator or player path. On the player path it builds the own unit and item
    /// slots; when CellID is positive it also spawns the first cell with its body and finishes
    /// state setup at once. Otherwise control is taken later, when OnUpdateNotify or OnMoveRtn
    /// first reports the own cell.
    /// </summary>
    public void Init()
    {
        // Cleared first so anything waiting on the initial snapshot waits again until GameReadyRtn
        // finishes.
        RecvGameReadyRtn = false;

        CacheModels();

        if (m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            mMapWidth = mSpectatorEnterGameData.gameWidth;
            mMapHeight = mSpectatorEnterGameData.gameHeight;
        }
        else
        {
            mMapWidth = mEnterGameData.gameWidth;
            mMapHeight = mEnterGameData.gameHeight;
        }

        mHalfMapWidth = mMapWidth / 2;
        mHalfMapHeight = mMapHeight / 2;
        // The +1 keeps a position on the far edge inside the grid: on a 200-wide map, x = +100
        // gives column 200/10 = 20, which exists among the 21 columns.
        mMapGridsWidth = (int)(mMapWidth / mMapGridSize) + 1;
        mMapGridsHeight = (int)(mMapHeight / mMapGridSize) + 1;
        totalMapGrids = mMapGridsWidth * mMapGridsHeight;
        mMapGrids = new MapGrid[totalMapGrids];
        for (int i = 0; i < totalMapGrids; ++i)
            mMapGrids[i] = new MapGrid();

        if (m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            mPlayerBaseRadius = mSpectatorEnterGameData.BaseRadius;

            StateBattleManager.share.ContinueInitForBattle();
        }
        else
        {
            // Reuses an existing entry for the own id, so the own player is never listed twice
            // even if a message created it earlier.
            UnitInfo u = m_playerlist.Find(x => x.id == mEnterGameData.PlayerID);
            if (u == null)
            {
                u = new UnitInfo();
                m_playerlist.Add(u);
            }
            u.id = mEnterGameData.PlayerID;
            u.name = mEnterGameData.Name;
            u.modid = mEnterGameData.Class;
            u.skinid = mEnterGameData.Skin;
            u.halo = mEnterGameData.Halo;
            u.trail = mEnterGameData.Trail;
            u.bullet = mEnterGameData.Bullet;

            mPlayerBaseRadius = mEnterGameData.BaseRadius;

            // Each item id from the enter data becomes a slot whose UI position is its index;
            // unique id -1 keeps it apart from picked-up items, which carry the pickup unit id.
            if (null != m_BattleItemIDList)
            {
                for (int i = 0; i < mEnterGameData.BattleItems.Count; ++i )
                {
                    BattleItemInfo item = new BattleItemInfo();
                    item.m_nUniqueID = -1;
                    item.m_nItemID = mEnterGameData.BattleItems[i];
                    item.m_nItemUIPos = i;
                    item.m_fItemActiveTime = 0;
                    item.m_bUse = false;
                    m_BattleItemIDList.Add(item);
                }
            }

            Debug.Log("CellID:" + mEnterGameData.CellID);
            // A positive CellID means the server has already placed the first cell, so it can be
            // built right away; otherwise the update and move handlers create it when it first
            // appears.
            if (mEnterGameData.CellID > 0)
            {
                u.mCelllist.Clear();
                float x = share.CoodXS2C(mEnterGameData.x);
                float y = share.CoodZS2C(mEnterGameData.y);
                CellInfo c = new CellInfo(x, y);
                c.id = mEnterGameData.CellID;
                c.parent = u;
                c.SetSpeed(0);
                u.mCelllist.Add(c);

                // The first cell starts at the base radius, so its body gets scale 1 and mass 1
                // until server updates change them.
                c.radius = mPlayerBaseRadius;
                c.direction = 0;
                c.maxspeed = mEnterGameData.MaxSpeed;
                c.mass = 1;
                // Must come before the next line, because SetControlledPlayer is what assigns
                // mViewPlayer.
                SetControlledPlayer(u);
                mViewPlayer.deadcount = mEnterGameData.DeadCount;

                // The body is built without delay so the birth and relive effects can play at
                // once; NewPlayer builds only when no body exists and none is being built.
                if (c.body == null)
                {
                    NewPlayer(c, true);
                    c.body.PlayFxBirth();
                    c.body.PlayRelive();

                    controllerPlayer.ServerControl = true;
                    // Cell direction is stored in radians, while ImmFaceTo takes degrees, hence
                    // the Rad2Deg conversion.
                    controllerPlayer.ImmFaceTo(c.direction * Mathf.Rad2Deg);
                    // Seeds the movement target 40 units ahead along the current facing, so local
                    // movement has a target before the first input arrives.
                    InitLastTarget(mControlledPlayer);
                }

                StateBattleManager.share.ContinueInitForBattle();

                // Clears any joypad reversal left over from an earlier life and re-enables
                // control.
                if (BattleJoyPad.share != null)
                {
                    BattleJoyPad.share.m_bReverse = false;
                    BattleJoyPad.share.m_bCanController = true;
                }
                // Resets the speed multiplier, which a speed item raises to 2.
                controllerPlayer.mCelllist[0].fSpeedRate = 1.0f;

                StateBattleMain.share.SetItemBtnFreeze(false);
            }
        }
    }

    /// <summary>
    /// Sets both units at once, so a playing client always views the unit it controls.
    /// </summary>
    public void SetControlledPlayer(UnitInfo u)
    {
        mControlledPlayer = u;
        mViewPlayer = mControlledPlayer;
    }

    /// <summary>
    /// Preloads prefabs into the static cache: each pet model (resolved through its skins) and each
    /// item effect. Keys are only added when absent, so repeated calls across battles do not load
    /// twice.
    /// </summary>
    private void CacheModels()
    {
        Dictionary<int, PetBaseInfo> petBaseDic = ConfigInfoManager.CfgInfoMgr.m_PetBaseInfo;
        foreach (PetBaseInfo info in petBaseDic.Values)
        {
            if(info == null)
                continue;
			string modelName = info.m_sModelName;
            string baseModName = null;
            // For every skin with a config, the current name moves to baseModName and the skin's
            // model becomes modelName. With pet model "A" and one valid skin "B", the result is
            // base "A" and model "B", giving key "AB"; with no valid skin the key is just "A" and
            // base stays null.
            for (int i = 0; i < info.m_lSkins.Count; i++)
            {
                int skinID = info.m_lSkins[i];
                SkinConfig config = ConfigInfoManager.CfgInfoMgr.GetSkinInfo(skinID);
                if (config != null)
                {
                    baseModName = modelName;
                    modelName = config.ModelName;
                }
            }

            String modkey = string.Empty;
            if (baseModName != null)
            {
                modkey = modkey + baseModName;
            }
            modkey = modkey + modelName;

            if (!m_ModelDictionary.ContainsKey(modkey))
            {
                GameObject gameObject = ResManager.LoadModel(modelName, string.Empty, baseModName);
                AddModCache(modkey, gameObject);
            }
		}
        
        Dictionary<int, ItemConfig> itemInfoDic = ConfigInfoManager.CfgInfoMgr.m_ItemInfo;
        // Item effects are stored through the indexer, so an existing key is overwritten instead
        // of throwing.
        foreach(ItemConfig info in itemInfoDic.Values)
        {
            String itemModKey = "Effects/" + info.Effect;
            GameObject obj = ResManager.LoadNGUIRes(itemModKey);
			if(obj != null)
            {
                m_ModelDictionary[itemModKey] = obj;
            }
		}
    }

    /// <summary>
    /// Applies the initial snapshot: it registers or refreshes every player (rebuilding
    /// TeammateID), turns viruses into traps or scene item effects, adds foods and pickups, and
    /// replays the current random event. RecvGameReadyRtn is set only after all of that.
    /// </summary>
    public void GameReadyRtn(byte[] bytes)
    {
        Debug.LogWarning("GameReadyRtn");
        ProtoLib.S2CMsgGameReadyRtn Msg = new ProtoLib.S2CMsgGameReadyRtn();
        Msg.Deserialize(bytes);

        // Rebuilt from scratch so players who left before the snapshot are not kept as teammates.
        TeammateID.Clear();
        UnitInfo u;
        for (int i = 0; i < Msg.Players.Count; i++)
        {
            ProtoLib.Player player = Msg.Players[i];
            u = m_playerlist.Find(x => x.id == player.ID);
            if (u == null)
            {
                u = new UnitInfo();
                m_playerlist.Add(u);
            }
            u.type = UnitType.player;
            u.id = player.ID;
            u.name = player.Name;
            u.modid = player.Class;
            u.skinid = player.Skin;
            u.teamid = player.TeamID;
            if (m_nBattleType == BATTLE_TYPE.BT_TEAM)
            {
                if (player.TeamID == mEnterGameData.TeamID && !TeammateID.Contains(player.ID))
                {
                    TeammateID.Add(player.ID);
                }
            }
            else if (m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
            {
                if (u.id == mSpectatorEnterGameData.PlayerID)
                {
                    mViewPlayer = u;
                }
            }
            u.halo = player.Halo;
            u.trail = player.Trail;
            u.bullet = player.Bullet;
        }
        // Cleared before refilling, so scene item ids from a previous snapshot cannot match later
        // triggers.
        m_BattleItemMushroomList.Clear();
        m_BattleItemWaterPlostionList.Clear();
        for (int i = 0; i < Msg.Virus.Count; i++)
        {
            ProtoLib.Virus virus = Msg.Virus[i];
            // Classes 3003 and 3004 are not traps: they become scene effects under item ids 40100
            // and 40103 and are recorded by virus id so later triggers are routed to damage or
            // freezing.
            if (virus.Class == 3003 || virus.Class == 3004)
            {
                int nUIItemID = virus.Class == 3003 ? 40100 : 40103;
                float x = share.CoodXS2C(virus.x);
                float y = share.CoodZS2C(virus.y);
                StartSceneItemEffect(new Vector3(x, 0, y), nUIItemID, virus.ID, virus.Radius);
                if (nUIItemID == 40100)
                {
                    m_BattleItemMushroomList.Add(virus.ID);
                }
                else if (nUIItemID == 40103)
                {
                    m_BattleItemWaterPlostionList.Add(virus.ID);
                }
            }
            else
            {
                // Every other virus class becomes a trap unit whose single cell sits at the server
                // position; its body is built later by OnUpdate within the per-frame budget.
                u = m_Viruslist.Find(x => x.id == virus.ID);
                if (u == null)
                {
                    u = new UnitInfo();
                    m_Viruslist.Add(u);
                }
                u.type = UnitType.trap;
                u.id = virus.ID;
                u.name = "trip_" + u.id.ToString();
                u.modid = virus.Class;
                u.skinid = 0;

                float x = share.CoodXS2C(virus.x);
                float y = share.CoodZS2C(virus.y);
                CellInfo c = new CellInfo(x, y);
                c.id = 1;
                c.parent = u;
                c.SetSpeed(0);
                u.mCelllist.Add(c);

                c.radius = virus.Radius;
                c.x = x;
                c.y = y;
            }
        }

        for (int i = 0; i < Msg.Foods.Count; i++)
        {
            NewFood(Msg.Foods[i]);
        }

        for (int i = 0; i < Msg.BattleItems.Count; ++i)
        {
            NewBattleItem(Msg.BattleItems[i]);
        }

        // Replays the event carried in the snapshot through the same path as live event messages,
        // with Type 0.
        int EventID = Msg.RandomEventID;
        int EventParam = Msg.RandomEventParam;
        int TimeLeft = Msg.RandomEventTimeLeft;
        int Type = 0;
        ProcessRandomEvent(EventID, EventParam, TimeLeft, Type);

        RecvGameReadyRtn = true;
    }

    /// <summary>
    /// Linear search by player id; returns an empty string when no player has that id.
    /// </summary>
    public string FindPlayerNameByID(int id)
    {
        string sPlayerName = string.Empty;
        foreach(UnitInfo info in m_playerlist)
        {
            if (info.id == id)
            {
                sPlayerName = info.name;
                break;
            }
        }

        return sPlayerName;
    }

    /// <summary>
    /// Adds split pieces to the controlled unit. Each new cell copies cell 0's speed multiplier so
    /// an active speed item carries over, and it gets its body at once. SpliteControl keeps the
    /// cell from being hidden while server updates do not list it yet, until OnPlayerSplitStop. The
    /// effect played on the base cell depends on the split type.
    /// </summary>
    public void OnPlayerSplitRtn(byte[] bytes)
    {
        ProtoLib.S2CMsgPlayerSplitRtn Msg = new ProtoLib.S2CMsgPlayerSplitRtn();
        Msg.Deserialize(bytes);

        UnitInfo u = controllerPlayer;
        for (int i = 0; i < Msg.cells.Count; i++)
        {
            ProtoLib.Cell data = Msg.cells[i];
            float x = share.CoodXS2C(data.x);
            float y = share.CoodZS2C(data.y);
            CellInfo c = new CellInfo(x, y);
            c.id = data.ID;
            c.parent = u;
            c.SetSpeed(0);
            // Only the first cell is used as the source of the speed multiplier; an empty list
            // leaves the new cell's default.
            if(u.mCelllist.Count > 0)
            {
                if(u.mCelllist[0] != null)
                {
                    c.fSpeedRate = u.mCelllist[0].fSpeedRate;
                }
            }
            u.mCelllist.Add(c);

            c.x = x;
            c.y = y;
            c.radius = data.Radius;
            c.direction = data.Direction;
            c.SetSpeed(data.Speed);
            c.maxspeed = data.MaxSpeed;
            c.mass = data.Mass;
            c.SpliteControl = true;
            
            // newplayer can not delay
            NewPlayer(c, true);
            if (c.IsHide())
            {
                c.Show();
                c.SetRealposImmediate(c.x, c.y);
            }
            
            if (data.BaseCellID > 0)
            {
                CellInfo u2 = null;
                for (int j = 0; j < u.mCelllist.Count; ++j)
                {
                    if (u.mCelllist[j].id == data.BaseCellID)
                    {
                        u2 = u.mCelllist[j];
                        break;
                    }
                }
                if (u2 != null)
                {
                    // Types 0 and 2 always play the divide effect. Type 1 plays it only when
                    // TriggerID is below 3003 or between 3005 and 3008, because && binds tighter
                    // than ||: 3004 plays nothing, 3006 plays the effect.
                    if (Msg.Type == 0 || Msg.Type == 2)
                    {
                        PlayDividePlayerEffect(u2);
                    }
                    else if (Msg.Type == 1)
                    {
                        if (Msg.TriggerID < 3003 || Msg.TriggerID <= 3008 && Msg.TriggerID > 3004)
                        {
                            PlayTriggerDivideEffect(u2);
                        }
                    }
                }
            }

            // Starts the client-side motion of the new piece right after setup.
            c.LocalAutoMove();
        }
    }

    /// <summary>
    /// Ends split control for the listed own cells, so ordinary update handling and hiding apply to
    /// them again. A cell is stopped locally when the unit's first cell has zero speed, so new
    /// pieces do not drift on their own.
    /// </summary>
    public void OnPlayerSplitStop(byte[] bytes)
    {
        ProtoLib.S2CMsgSplitStop Msg = new ProtoLib.S2CMsgSplitStop();
        Msg.Deserialize(bytes);
        for (int i = 0; i < Msg.Cells.Count; i++)
        {
            ProtoLib.Cell cell = Msg.Cells[i];
            CellInfo c = controllerPlayer.mCelllist.Find(x => x.id == cell.ID);
            if (c != null)
            {
                c.SpliteControl = false;
                if(controllerPlayer.mCelllist[0].GetSpeed() == 0)
                {
                    c.LocalStop();
                }
            }
        }
    }

    /// <summary>
    /// Applies an item use reported by the server. For class 40102 with both a rocket id and a
    /// target, it also registers a RocketObj, plays the launch sound for the shooter and shows the
    /// lock warning to the target.
    /// </summary>
    public void OnUseItemOK(byte[] bytes)
    {
        ProtoLib.S2CMsgUseItemRtn Msg = new ProtoLib.S2CMsgUseItemRtn();
        Msg.Deserialize(bytes);
        useItem(Msg.PlayerID, Msg.Index, Msg.ItemID);
        if(Msg.ItemID == 40102 && Msg.RocketID != 0 && Msg.RocketTarget != 0)
        {
            RocketObj rocketObj = new RocketObj();
            rocketObj.m_nPlayerID = Msg.PlayerID;
            rocketObj.m_nRocketID = Msg.RocketID;
            rocketObj.m_nRocketTarget = Msg.RocketTarget;
            m_RocketList.Add(rocketObj);
            if (Msg.PlayerID == controllerPlayer.id)
            {
                AudioManager.AudioMgr.PlaySoundEffect2("sound_035", 1, false);
            }
            if(Msg.RocketTarget == controllerPlayer.id)
            {
                StateBattleMain.share.DisplayLockingUI(true);
            }

            // Looks up the shooter, using controllerPlayer itself when the shooter is this client,
            // so the distance test below compares against the own body.
            UnitInfo player = m_playerlist.Find(x => x.id == Msg.PlayerID);
            if (controllerPlayer.id == Msg.PlayerID)
            {
                player = controllerPlayer;
            }
            if (player != null)
            {
                float fDistance = Vector3.Distance(player.mCelllist[0].body.modelMain.position, controllerPlayer.mCelllist[0].body.modelMain.position);
                // Only a shooter within 18 units of the own cell 0 gets a locally spawned rocket
                // bullet starting at the shooter with the rising state. A distant shooter gets
                // neither, and the falling-in state is used only when the shooter is not found at
                // all.
                if (fDistance <= 18.0f)
                {
                    ProtoLib.Bullet fireRocket = new ProtoLib.Bullet();
                    fireRocket.Class = 40102;
                    fireRocket.ID = Msg.RocketID;
                    fireRocket.CellID = Msg.RocketID;
                    fireRocket.x = share.CoodXC2S(player.mCelllist[0].realpos.x);
                    fireRocket.y = share.CoodZC2S(player.mCelllist[0].realpos.z);
                    fireRocket.oldx = share.CoodXC2S(player.mCelllist[0].realpos.x);
                    fireRocket.oldy = share.CoodZC2S(player.mCelllist[0].realpos.z);
                    fireRocket.Speed = 0;
                    // CalacAngleOfCenterInXZ gives degrees; 0.01745329 is about pi/180, so the
                    // product is the radian direction that bullets use.
                    fireRocket.Direction = MoveHelper.CalacAngleOfCenterInXZ(player.mCelllist[0].realpos, new Vector3(share.CoodXS2C(Msg.TargetX), 0, share.CoodZS2C(Msg.TargetY))) * 0.01745329f;
                    // Skips creation when a server update has already created a bullet with this
                    // id.
                    UnitInfo i = m_Bulletlist.Find(x => x.id == fireRocket.ID);
                    if (i == null)
                    {
                        NewBullet(fireRocket, true);
                    }
                    rocketObj.InitRocketObj(RocketObj.STATE.S_UP);
                }
            }
            else
            {
                rocketObj.InitRocketObj(RocketObj.STATE.S_FLY);
            }
        }
    }

    /// <summary>
    /// Applies an item by id. Reverse interaction first puts the enemy effect on everyone except
    /// the user. For the own player, the first slot matching both item id and UI index is marked in
    /// use with the configured active time, the UI starts its countdown, and three item kinds also
    /// get their visual effect. For others, StartOtherPlayerEffect is used. Any exception is caught
    /// and only its stack trace is logged, so one bad item does not stop the message handler.
    /// </summary>
    private void useItem(int nPlayerID, int nIndex, int nItemID)
    {
        try
        {
            if (ConfigInfoManager.CfgInfoMgr.m_PropInfo.ContainsKey(nItemID))
            {
                PropConfig prop = ConfigInfoManager.CfgInfoMgr.m_PropInfo[nItemID];
                if (prop != null)
                {
                    if (nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_REVERSEINTERACTION)
                    {
                        StartAllPlayerEnemyEffect(nPlayerID, nItemID);
                    }
                    if (nPlayerID == controllerPlayer.id)
                    {
                        if (nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_WATERPLOSTION)
                        {
                            AudioManager.AudioMgr.PlaySoundEffect2("sound_037", 0.4f, false);
                        }
                        for (int i = 0; i < m_BattleItemIDList.Count; ++i)
                        {
                            if (m_BattleItemIDList[i] != null && m_BattleItemIDList[i].m_nItemID == nItemID && m_BattleItemIDList[i].m_nItemUIPos == nIndex)
                            {
                                m_BattleItemIDList[i].m_fItemActiveTime = prop.activeTime;
                                m_BattleItemIDList[i].m_bUse = true;

                                StateBattleMain.share.StartUseItem(m_BattleItemIDList[i]);
                                if (nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_SPEED
                                    || nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_INVISIBLE
                                    || nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_FORBIDEAT)
                                {
                                    StartItemEffect(m_BattleItemIDList[i]);
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        StartOtherPlayerEffect(nPlayerID, nItemID);
                    }
                }
            }
        }
        catch(Exception e)
        {
            Debug.Log(e.StackTrace);
        }
    }

    /// <summary>
    /// Starts an own item effect. The speed item doubles fSpeedRate on every own cell. When the
    /// item has an effectMine, older in-use copies of the same item are dropped from the slots, the
    /// effect is attached under each cell's BattleListObject unless a child with that name is
    /// already there, and the matching sound is played.
    /// </summary>
    public void StartItemEffect(BattleItemInfo info)
    {
        if(info == null)
        {
            return;
        }
        if(info.m_nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_SPEED)
        {
            if (controllerPlayer != null)
            {
                for (int i = 0; i < controllerPlayer.mCelllist.Count; ++i )
                {
                    if (controllerPlayer.mCelllist[i] != null)
                    {
                        controllerPlayer.mCelllist[i].fSpeedRate = 2.0f;
                    }
                }
            }
        }

        PropConfig prop = ConfigInfoManager.CfgInfoMgr.m_PropInfo[info.m_nItemID];
        if (prop != null && prop.effectMine != null && prop.effectMine != string.Empty)
        {

            // Removes earlier in-use slots of the same item other than this one, so a reused item
            // keeps a single countdown.
            List<BattleItemInfo> delItemList = new List<BattleItemInfo>();
            if (null != m_BattleItemIDList)
            {
                for (int i = 0; i < m_BattleItemIDList.Count; ++i)
                {
                    if (m_BattleItemIDList[i] != null && m_BattleItemIDList[i] != info && m_BattleItemIDList[i].m_nItemID == info.m_nItemID && m_BattleItemIDList[i].m_bUse == true)
                    {
                        delItemList.Add(m_BattleItemIDList[i]);
                    }
                }
                for (int i = 0; i < delItemList.Count; ++i)
                {
                    m_BattleItemIDList.Remove(delItemList[i]);
                }
            }

            if (controllerPlayer != null)
            {
                // Cells without a body are skipped; CreateBattlePlayerImp copies cell 0's effects
                // when their bodies appear later.
                for (int j = 0; j < controllerPlayer.mCelllist.Count; ++j)
                {
                    if(controllerPlayer.mCelllist[j].body == null)
                    {
                        continue;
                    }
                    bool bAdd = false;
                    Transform model = controllerPlayer.mCelllist[j].body.modelMain.Find("BattleListObject");
                    for(int k = 0; k < model.childCount; ++k )
                    {
                        GameObject obj = model.GetChild(k).gameObject;
                        if(obj != null && obj.name == prop.effectMine)
                        {
                            bAdd = true;
                        }
                    }
                    if(!bAdd)
                    {
                        GameObject itemPrefab = null;
                        String itemModKey = "Effects/" + prop.effectMine;
                        if (!m_ModelDictionary.TryGetValue(itemModKey, out itemPrefab))
                        {
                            itemPrefab = ResManager.LoadNGUIRes("Effects/" + prop.effectMine);
                            if (itemPrefab != null)
                            {
                                m_ModelDictionary.Add(itemModKey, itemPrefab);
                            }
                        }
                        GameObject gameObj = NGUITools.AddChild(controllerPlayer.mCelllist[j].body.modelMain.Find("BattleListObject").gameObject, itemPrefab);
                        gameObj.name = prop.effectMine;
                        gameObj.SetActive(true);

                        if(info.m_nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_INVISIBLE || info.m_nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_SPEED)
                        {
                            // Particle sizes follow the body scale relative to 1.3: a body with
                            // local scale 2.6 gives ratio 2, doubling start size and emitter
                            // radius.
                            float fx = controllerPlayer.mCelllist[j].body.modelMain.localScale.x;
                            float fratio = fx / 1.3f;
                            ParticleSystem[] ps = gameObj.GetComponentsInChildren<ParticleSystem>(true);
                            if(ps != null)
                            {
                                for(int k = 0; k < ps.Length; ++k)
                                {
                                    if(ps[k] != null)
                                    {
                                        ps[k].startSize *= fratio;
                                        ParticleSystem.ShapeModule shape = ps[k].shape;
                                        shape.radius *= fratio;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // These sounds are stopped again by EndItemEffect using the same names.
            if (info.m_nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_INVISIBLE)
            {
                AudioManager.AudioMgr.PlaySoundEffect2("sound_030", 1.0f, true);
            }
            else if (info.m_nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_FORBIDEAT)
            {
                AudioManager.AudioMgr.PlaySoundEffect2("sound_031", 1.0f, true);
            }
            else if (info.m_nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_SPEED)
            {
                AudioManager.AudioMgr.PlaySoundEffect2("sound_034", 1.0f, false);
            }
        }
    }

    /// <summary>
    /// Reverses StartItemEffect: the speed multiplier goes back to 1, the named effect child is
    /// removed from every own cell and the matching sound stops. It is called from
    /// updateBattleItemInfo when a slot's time runs out.
    /// </summary>
    public void EndItemEffect(BattleItemInfo info)
    {
        if(info == null)
        {
            return;
        }
        if (info.m_nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_SPEED)
        {
            if (controllerPlayer != null)
            {
                for (int i = 0; i < controllerPlayer.mCelllist.Count; ++i)
                {
                    controllerPlayer.mCelllist[i].fSpeedRate = 1.0f;
                }
            }
        }

        PropConfig prop = ConfigInfoManager.CfgInfoMgr.m_PropInfo[info.m_nItemID];
        if (prop != null && prop.effectMine != null && prop.effectMine != string.Empty)
        {
            for (int i = 0; i < controllerPlayer.mCelllist.Count; ++i)
            {
                GameObject effect = GenericHelper.FindChildByName(controllerPlayer.mCelllist[i].body.modelMain.Find("BattleListObject").gameObject, prop.effectMine, true);
                if (effect != null)
                {
                    Destroy(effect);
                }
            }

            if (info.m_nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_INVISIBLE)
            {
                AudioManager.AudioMgr.StopSoundEffect2("sound_030");
            }
            else if (info.m_nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_FORBIDEAT)
            {
                AudioManager.AudioMgr.StopSoundEffect2("sound_031");
            }
            else if (info.m_nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_SPEED)
            {
                AudioManager.AudioMgr.StopSoundEffect2("sound_034");
            }
        }
    }

    /// <summary>
    /// Shows another player's item effect. A reverse-interaction item used by someone else instead
    /// flips this client's joypad. For anything else, the named player's previous copy of the
    /// effect is removed and a fresh one attached to each cell, and a timed entry with UI position
    /// 0 is recorded even when no effect is configured, so the timer still ends it.
    /// </summary>
    public void StartOtherPlayerEffect(int nPlayerID, int nItem)
    {
        if(nItem == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_REVERSEINTERACTION)
        {
            if (BattleJoyPad.share != null)
            {
                BattleJoyPad.share.m_bReverse = true;
            }
        }
        else
        {
            foreach (UnitInfo info in m_playerlist)
            {
                if (info.id == nPlayerID)
                {
                    PropConfig prop = ConfigInfoManager.CfgInfoMgr.m_PropInfo[nItem];
                    if (prop != null)
                    {
                        if (prop.effectMine != null && prop.effectMine != string.Empty)
                        {
                            List<BattleItemInfo> delItemList = new List<BattleItemInfo>();
                            // Drops earlier in-use entries of the same item with position 0 for
                            // this player, so only the newest use is timed.
                            if (m_OtherPlayerList.ContainsKey(nPlayerID))
                            {
                                for (int i = 0; i < m_OtherPlayerList[nPlayerID].Count; ++i)
                                {
                                    if (m_OtherPlayerList[nPlayerID][i] != null && m_OtherPlayerList[nPlayerID][i].m_nItemID == nItem && m_OtherPlayerList[nPlayerID][i].m_bUse == true && m_OtherPlayerList[nPlayerID][i].m_nItemUIPos == 0)
                                    {
                                        delItemList.Add(m_OtherPlayerList[nPlayerID][i]);
                                    }
                                }
                                for (int i = 0; i < delItemList.Count; ++i)
                                {
                                    m_OtherPlayerList[nPlayerID].Remove(delItemList[i]);
                                }
                            }

                            for (int i = 0; i < info.mCelllist.Count; ++i)
                            {
                                Transform model = info.mCelllist[i].body.modelMain.Find("BattleListObject");
                                for (int j = 0; j < model.childCount; ++j)
                                {
                                    GameObject obj = model.GetChild(j).gameObject;
                                    if (obj != null && obj.name == prop.effectMine)
                                    {
                                        Destroy(obj);
                                    }
                                }
                                GameObject itemPrefab = null;
                                String itemModKey = "Effects/" + prop.effectMine;
                                if (!m_ModelDictionary.TryGetValue(itemModKey, out itemPrefab))
                                {
                                    itemPrefab = ResManager.LoadNGUIRes("Effects/" + prop.effectMine);
                                    if (itemPrefab != null)
                                    {
                                        m_ModelDictionary.Add(itemModKey, itemPrefab);
                                    }
                                }
                                GameObject gameObj = NGUITools.AddChild(info.mCelllist[i].body.modelMain.Find("BattleListObject").gameObject, itemPrefab);
                                gameObj.name = prop.effectMine;
                                gameObj.SetActive(true);
                            }
                        }

                        BattleItemInfo item = new BattleItemInfo();
                        item.m_nUniqueID = -1;
                        item.m_nItemID = nItem;
                        item.m_nItemUIPos = 0;
                        item.m_fItemActiveTime = prop.activeTime;
                        item.m_bUse = true;

                        // Gets or creates the player's list; the indexer after the if covers both
                        // cases.
                        List<BattleItemInfo> itemlist = null;
                        if (!m_OtherPlayerList.ContainsKey(nPlayerID))
                        {
                            itemlist = new List<BattleItemInfo>();
                            m_OtherPlayerList.Add(nPlayerID, itemlist);
                        }
                        itemlist = m_OtherPlayerList[nPlayerID];
                        itemlist.Add(item);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Ends another player's timed effect. nType is the stored UI position: 0 removes the
    /// effectMine child, 1 the effectEnemy child. For the reverse-interaction item the joypad
    /// reversal is cleared first, whoever the player is.
    /// </summary>
    public void EndOtherPlayerEffect(int nPlayerID, int nItem, int nType)
    {
        if (nItem == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_REVERSEINTERACTION)
        {
            if (BattleJoyPad.share != null)
            {
                BattleJoyPad.share.m_bReverse = false;
            }
        }
        foreach (UnitInfo info in m_playerlist)
        {
            if (info == null)
            {
                continue;
            }
            else if (info.id == nPlayerID)
            {
                PropConfig prop = ConfigInfoManager.CfgInfoMgr.m_PropInfo[nItem];
                if (prop != null)
                {
                    if (nType == 0 && prop.effectMine != null && prop.effectMine != string.Empty && info.mCelllist != null)
                    {
                        for (int i = 0; i < info.mCelllist.Count; ++i)
                        {
                            if (info.mCelllist[i].body != null)
                            {
                                GameObject effect = GenericHelper.FindChildByName(info.mCelllist[i].body.modelMain.Find("BattleListObject").gameObject, prop.effectMine, true);
                                if (effect != null)
                                {
                                    Destroy(effect);
                                }
                            }
                        }
                    }
                    if (nType == 1 && prop.effectEnemy != null && prop.effectEnemy != string.Empty)
                    {
                        for (int i = 0; i < info.mCelllist.Count; ++i)
                        {
                            if (info.mCelllist[i].body != null)
                            {
                                GameObject effect = GenericHelper.FindChildByName(info.mCelllist[i].body.modelMain.Find("BattleListObject").gameObject, prop.effectEnemy, true);
                                if (effect != null)
                                {
                                    Destroy(effect);
                                }
                            }
                        }
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Places a scene item effect at a world position under SceneEffectListObject. Its name,
    /// "BattleItemEffect" plus the unique id, is what EndSceneItemEffect searches for. For the two
    /// area items it is scaled by range / 5, so range 10 gives scale 2 on the transform and on
    /// particle sizes. Returns the object name, or an empty string when the item has no scene
    /// effect.
    /// </summary>
    public string StartSceneItemEffect(Vector3 vPos, int nItemID, int nUniqueID, float fRadius)
    {
        PropConfig prop = ConfigInfoManager.CfgInfoMgr.m_PropInfo[nItemID];
        if (prop != null && prop.effectScene != null && prop.effectScene != string.Empty)
        {
            GameObject itemPrefab = null;
            String itemModKey = "Effects/" + prop.effectScene;
            if (!m_ModelDictionary.TryGetValue(itemModKey, out itemPrefab))
            {
                itemPrefab = ResManager.LoadNGUIRes("Effects/" + prop.effectScene);
                if (itemPrefab != null)
                {
                    m_ModelDictionary.Add(itemModKey, itemPrefab);
                }
            }
            GameObject gameObj = NGUITools.AddChild(GameObject.Find("SceneEffectListObject").gameObject, itemPrefab);
            gameObj.transform.position = vPos;

            gameObj.transform.localEulerAngles = Vector3.zero;
            gameObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            gameObj.name = "BattleItemEffect" + nUniqueID.ToString();
            gameObj.SetActive(true);

            // A child holder with SaveAndGetInfo carries the item id, so EndSceneItemEffect can
            // stop the right sound without the config.
            GameObject idTrap = new GameObject("GetItemID");
            SaveAndGetInfo pData = idTrap.AddComponent<SaveAndGetInfo>();
            pData.nItemID = nItemID;
            idTrap.transform.parent = gameObj.transform;

            float fRange = prop.range;
            float fRatio = 1.0f;
            if (nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_WATERPLOSTION)
            {
                fRatio = fRange / 5.0f;
            }
            else if (nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_MUSHROOM)
            {
                fRatio = fRange / 5.0f;
            }
            // Overrides the unit scale set a few lines above with the range ratio, which stays 1
            // for other items.
            gameObj.transform.localScale = new Vector3(fRatio, fRatio, fRatio);
            ParticleSystem[] ps = gameObj.GetComponentsInChildren<ParticleSystem>(true);
            if (ps != null)
            {
                for (int i = 0; i < ps.Length; ++i)
                {
                    if (ps[i] != null)
                    {
                        ps[i].startSize *= fRatio;
                        ParticleSystem.ShapeModule shape = ps[i].shape;
                        shape.radius *= fRatio;
                    }
                }
            }

            if (nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_MUSHROOM)
            {
                AudioManager.AudioMgr.PlaySoundEffect2("sound_033", 1.0f, true);
            }
            else if (nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_WATERPLOSTION)
            {
                AudioManager.AudioMgr.PlaySoundEffect2("sound_039", 1.0f, false);
            }
            else if(nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_ROCKET)
            {
                AudioManager.AudioMgr.StopSoundEffect2("sound_035");
                AudioManager.AudioMgr.PlaySoundEffect2("sound_036", 1.0f, false);
            }

            return gameObj.name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Finds the scene effect by its generated name, stops the sound that matches the stored item
    /// id, and destroys it. An id without a matching object does nothing.
    /// </summary>
    public void EndSceneItemEffect(int nUniqueID)
    {
        GameObject effect = GenericHelper.FindChildByName(GameObject.Find("SceneEffectListObject").gameObject, "BattleItemEffect" + nUniqueID.ToString(), true);
        if (effect != null)
        {
            SaveAndGetInfo pData = effect.GetComponentInChildren<SaveAndGetInfo>(true);
            if (pData != null)
            {
                int nItemID = pData.nItemID;
                if (nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_MUSHROOM)
                {
                    AudioManager.AudioMgr.StopSoundEffect2("sound_033");
                }
                else if (nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_WATERPLOSTION)
                {
                    AudioManager.AudioMgr.StopSoundEffect2("sound_039");
                }
                else if (nItemID == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_ROCKET)
                {
                    AudioManager.AudioMgr.StopSoundEffect2("sound_036");
                }
            }
            Destroy(effect);
        }
    }

    /// <summary>
    /// Attaches an item's enemy effect to a given body at a local offset. The object is named
    /// effectEnemy plus nID, so several instances can coexist and EndEnemyItemEffect can remove one
    /// by id. Particles scale with the body: local scale 1.3 gives ratio 1.
    /// </summary>
    public void StartEnemyItemEffect(GameObject objPlayer, int nID, int nItemID, float fPosX = 0.0f, float fPosY = 0.0f, float fPosZ = 0.0f)
    {
        if (objPlayer != null)
        {
            PropConfig prop = ConfigInfoManager.CfgInfoMgr.m_PropInfo[nItemID];
            if (prop != null && prop.effectEnemy != null && prop.effectEnemy != string.Empty)
            {
                GameObject itemPrefab = null;
                String itemModKey = "Effects/" + prop.effectEnemy;
                if (!m_ModelDictionary.TryGetValue(itemModKey, out itemPrefab))
                {
                    itemPrefab = ResManager.LoadNGUIRes("Effects/" + prop.effectEnemy);
                    if (itemPrefab != null)
                    {
                        m_ModelDictionary.Add(itemModKey, itemPrefab);
                    }
                }
                GameObject gameObj = NGUITools.AddChild(objPlayer.transform.Find("BattleListObject").gameObject, itemPrefab);
                gameObj.name = prop.effectEnemy + nID.ToString();
                gameObj.SetActive(true);
                gameObj.transform.localPosition = new Vector3(fPosX, fPosY, fPosZ);

                float fx = objPlayer.transform.localScale.x;
                float fratio = fx / 1.3f;
                ParticleSystem[] ps = gameObj.GetComponentsInChildren<ParticleSystem>(true);
                if (ps != null)
                {
                    for (int i = 0; i < ps.Length; ++i)
                    {
                        if (ps[i] != null)
                        {
                            ps[i].startSize *= fratio;
                            ParticleSystem.ShapeModule shape = ps[i].shape;
                            shape.radius *= fratio;
                        }
                    }
                }
            }
        }
    }
    
    public void EndEnemyItemEffect(GameObject objPlayer, int nID, int nItemID)
    {
        if (objPlayer != null)
        {
            PropConfig prop = ConfigInfoManager.CfgInfoMgr.m_PropInfo[nItemID];
            if (prop != null && prop.effectEnemy != null && prop.effectEnemy != string.Empty)
            {
                GameObject effect = GenericHelper.FindChildByName(objPlayer.transform.Find("BattleListObject").gameObject, prop.effectEnemy + nID.ToString(), true);
                if (effect != null)
                {
                    // Deactivated first because Destroy takes effect only at the end of the frame;
                    // this hides the effect right away.
                    effect.SetActive(false);
                    Destroy(effect);
                }
            }
        }
    }

    /// <summary>
    /// Puts an item's enemy effect on every player except the user. Each player's earlier in-use
    /// copy with position 1 is dropped and its effect child replaced, the sound plays when the
    /// controlled player is hit by reverse interaction, and a timed entry with UI position 1 is
    /// recorded for the countdown.
    /// </summary>
    public void StartAllPlayerEnemyEffect(int nPlayerID, int nItem)
    {
        foreach (UnitInfo info in m_playerlist)
        {
            if (info.id != nPlayerID)
            {
                PropConfig prop = ConfigInfoManager.CfgInfoMgr.m_PropInfo[nItem];
                if (prop != null)
                {
                    if (prop.effectEnemy != null && prop.effectEnemy != string.Empty)
                    {
                        List<BattleItemInfo> delItemList = new List<BattleItemInfo>();
                        if (m_OtherPlayerList.ContainsKey(info.id))
                        {
                            for (int i = 0; i < m_OtherPlayerList[info.id].Count; ++i)
                            {
                                if (m_OtherPlayerList[info.id][i] != null && m_OtherPlayerList[info.id][i].m_nItemID == nItem && m_OtherPlayerList[info.id][i].m_bUse == true && m_OtherPlayerList[info.id][i].m_nItemUIPos == 1)
                                {
                                    delItemList.Add(m_OtherPlayerList[info.id][i]);
                                }
                            }
                            for (int i = 0; i < delItemList.Count; ++i)
                            {
                                m_OtherPlayerList[info.id].Remove(delItemList[i]);
                            }
                        }

                        for (int i = 0; i < info.mCelllist.Count; ++i)
                        {
                            if(info.mCelllist[i] == null || info.mCelllist[i].body == null)
                            {
                                continue;
                            }
                            Transform model = info.mCelllist[i].body.modelMain.Find("BattleListObject");
                            for (int j = 0; j < model.childCount; ++j)
                            {
                                GameObject obj = model.GetChild(j).gameObject;
                                if (obj != null && obj.name == prop.effectEnemy)
                                {
                                    Destroy(obj);
                                }
                            }
                            GameObject itemPrefab = null;
                            String itemModKey = "Effects/" + prop.effectEnemy;
                            if (!m_ModelDictionary.TryGetValue(itemModKey, out itemPrefab))
                            {
                                itemPrefab = ResManager.LoadNGUIRes("Effects/" + prop.effectEnemy);
                                if (itemPrefab != null)
                                {
                                    m_ModelDictionary.Add(itemModKey, itemPrefab);
                                }
                            }
                            GameObject gameObj = NGUITools.AddChild(info.mCelllist[i].body.modelMain.Find("BattleListObject").gameObject, itemPrefab);
                            gameObj.name = prop.effectEnemy;
                            gameObj.SetActive(true);

                            float fx = info.mCelllist[i].body.modelMain.localScale.x;
                            float fratio = fx / 1.3f;
                            ParticleSystem[] ps = gameObj.GetComponentsInChildren<ParticleSystem>(true);
                            if (ps != null)
                            {
                                for (int j = 0; j < ps.Length; ++j)
                                {
                                    if (ps[j] != null)
                                    {
                                        ps[j].startSize *= fratio;
                                        ParticleSystem.ShapeModule shape = ps[j].shape;
                                        shape.radius *= fratio;
                                    }
                                }
                            }
                        }

                        if (info.id == controllerPlayer.id && nItem == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_REVERSEINTERACTION)
                        {
                            AudioManager.AudioMgr.PlaySoundEffect2("sound_032", 0.4f, false);
                        }
                    }

                    // Recorded even when no enemy effect is configured, so the timer still calls
                    // EndOtherPlayerEffect with type 1.
                    BattleItemInfo item = new BattleItemInfo();
                    item.m_nUniqueID = -1;
                    item.m_nItemID = nItem;
                    item.m_nItemUIPos = 1;
                    item.m_fItemActiveTime = prop.activeTime;
                    item.m_bUse = true;

                    List<BattleItemInfo> itemlist = null;
                    if (!m_OtherPlayerList.ContainsKey(info.id))
                    {
                        itemlist = new List<BattleItemInfo>();
                        m_OtherPlayerList.Add(info.id, itemlist);
                    }
                    itemlist = m_OtherPlayerList[info.id];
                    itemlist.Add(item);
                }
            }
        }
    }

    private void updateBattleItemInfo()
    {
        //battle items in the scene
        List<BattleItemModelInfo> delBattleItemlist = new List<BattleItemModelInfo>();
        // Scene pickup expiry. Each pickup's countdown runs down by frame time; once 5 seconds or
        // less remain it either waits for its disappear effect to finish or starts flashing and is
        // removed half a second after reaching zero. Removals are collected first and applied
        // after the loop so the list is not changed while it is being iterated.
        if (null != m_BattleItemlist)
        {
            for (int i = 0; i < m_BattleItemlist.Count; ++i )
            {
                if(m_BattleItemlist[i] != null)
                {
                    UnitInfo Info = m_BattleItemlist[i].m_UnitInfo;
                    if (Info != null)
                    {
                        Info.timeleft -= Time.deltaTime;
                        if (Info.timeleft <= 5.0f && Info.mCelllist.Count > 0 && Info.mCelllist[0] != null && Info.mCelllist[0].body != null)
                        {
                            GameObject goAni = GenericHelper.FindChildByName(Info.mCelllist[0].body.gameObject, "DJ_disappear", true);
                            // The disappear effect is switched on by DelBattleItem when a pickup
                            // expires unpicked; the pickup is removed only once none of its
                            // particle systems is still playing.
                            if (goAni != null && goAni.activeSelf)
                            {
                                bool bAni = true;
                                ParticleSystem[] ps = goAni.GetComponentsInChildren<ParticleSystem>(true);
                                for (int j = 0; j < ps.Length; ++j)
                                {
                                    if (ps[j] != null && ps[j].isPlaying)
                                    {
                                        bAni = false;
                                        break;
                                    }
                                }
                                if (bAni)
                                {
                                    delBattleItemlist.Add(m_BattleItemlist[i]);
                                }
                            }
                            else if (m_BattleItemlist[i].m_bDelete == false)
                            {
                                if (Info.mCelllist[0].body.GetComponent<FlashModel>() == null)
                                {
                                    Info.mCelllist[0].body.gameObject.AddComponent<FlashModel>();
                                }
                                if (Info.timeleft < -0.5f)
                                {
                                    delBattleItemlist.Add(m_BattleItemlist[i]);
                                }
                            }
                        }
                    }
                }
            }
        }
        for (int i = 0; i < delBattleItemlist.Count; ++i)
        {
            if (delBattleItemlist[i] != null && delBattleItemlist[i].m_UnitInfo != null)
            {
                delBattleItemlist[i].m_UnitInfo.Destroy();
                m_BattleItemlist.Remove(delBattleItemlist[i]);
            }
        }

        //your item left live time
        List<BattleItemInfo> delItemList = new List<BattleItemInfo>();
        // Own item countdown: a slot in use loses frame time each frame, and at zero its effect
        // ends and it is removed. For example, activeTime 10 ends after about 10 seconds.
        if (null != m_BattleItemIDList)
        {
            for (int i = 0; i < m_BattleItemIDList.Count; ++i )
            {
                if (null != m_BattleItemIDList[i] && m_BattleItemIDList[i].m_bUse == true)
                {
                    m_BattleItemIDList[i].m_fItemActiveTime -= Time.deltaTime;
                    if (m_BattleItemIDList[i].m_fItemActiveTime <= 0.0f)
                    {
                        m_BattleItemIDList[i].m_fItemActiveTime = 0.0f;
                        delItemList.Add(m_BattleItemIDList[i]);
                        EndItemEffect(m_BattleItemIDList[i]);
                    }
                }
            }
        }
        for (int i = 0; i < delItemList.Count; ++i)
        {
            m_BattleItemIDList.Remove(delItemList[i]);
        }

        //other player's item left live time
        foreach (KeyValuePair<int, List<BattleItemInfo>> list in m_OtherPlayerList)
        {
            // Other players' countdowns: the same delete list is cleared for each player, and each
            // expired entry ends its effect by player id, item and UI position.
            if (list.Value != null)
            {
                delItemList.Clear();
                for (int i = 0; i < list.Value.Count; ++i)
                {
                    BattleItemInfo pInfo = list.Value[i];
                    if (null != pInfo && pInfo.m_bUse == true)
                    {
                        pInfo.m_fItemActiveTime -= Time.deltaTime;
                        if (pInfo.m_fItemActiveTime <= 0.0f)
                        {
                            pInfo.m_fItemActiveTime = 0.0f;
                            delItemList.Add(pInfo);
                            EndOtherPlayerEffect(list.Key, pInfo.m_nItemID, pInfo.m_nItemUIPos);
                        }
                    }
                }
                for (int i = 0; i < delItemList.Count; ++i)
                {
                    list.Value.Remove(delItemList[i]);
                }
            }
        }

        // Pulls DJ_citie-eaten food toward its eater. An entry is dropped when either body is gone
        // or hidden, when the eater no longer carries a DJ_citie child, or when the eater cell is
        // no longer in any player. Otherwise the food moves at 10 * fSpeedRate units per second
        // until the centres are within the sum of the radii, and then it is dropped.
        List<DeleteFoodObj> delList = new List<DeleteFoodObj>();
        for (int i = 0; i < m_DeleteFoodByCitieList.Count; ++i)
        {
            DeleteFoodObj obj = m_DeleteFoodByCitieList[i];
            if (obj != null)
            {
                if (obj.m_foodInfo.body == null || obj.m_playerInfo.body == null)
                {
                    delList.Add(obj);
                }
                else if (obj.m_foodInfo.IsHide() || obj.m_playerInfo.IsHide())
                {
                    delList.Add(obj);
                }
                else
                {
                    if (obj.m_playerInfo.body != null)
                    {
                        bool bCitie = false;
                        Transform model = obj.m_playerInfo.body.modelMain.Find("BattleListObject");
                        if (model != null)
                        {
                            for (int j = 0; j < model.childCount; ++j)
                            {
                                if (model.GetChild(j).gameObject.name.Contains("DJ_citie"))
                                {
                                    bCitie = true;
                                    break;
                                }
                            }
                        }
                        if (!bCitie)
                        {
                            delList.Add(obj);
                            continue;
                        }
                    }
                    bool bFindPlayer = false;
                    for (int j = 0; j < m_playerlist.Count; ++j)
                    {
                        for (int k = 0; k < m_playerlist[j].mCelllist.Count; ++k)
                        {
                            if (m_playerlist[j].mCelllist[k].id == obj.m_playerInfo.id)
                            {
                                bFindPlayer = true;
                                break;
                            }
                        }
                    }
                    if (!bFindPlayer)
                    {
                        delList.Add(obj);
                        continue;
                    }

                    GameObject obj1 = obj.m_foodInfo.body.modelMain.gameObject;
                    GameObject obj2 = obj.m_playerInfo.body.modelMain.gameObject;
                    if (obj1 != null && obj2 != null)
                    {
                        Vector3 velocity = obj2.transform.position - obj1.transform.position;
                        velocity = velocity.normalized;
                        float fDis = Vector3.Distance(obj2.transform.position, obj1.transform.position);

                        // With radii 1 and 3, the food keeps moving until the centres are less
                        // than 4 apart.
                        if (fDis > obj.m_foodInfo.radius + obj.m_playerInfo.radius)
                        {
                            obj1.transform.position += velocity * Time.deltaTime * 10.0f * obj.m_playerInfo.fSpeedRate;
                            // A companion energy object tied to the food's parent follows it on
                            // the ground plane (y = 0).
                            if (BattlePlayer.m_EnergyFoodList.ContainsKey(obj1.transform.parent.gameObject))
                            {
                                GameObject energy = BattlePlayer.m_EnergyFoodList[obj1.transform.parent.gameObject];
                                energy.transform.position = new Vector3(obj1.transform.position.x, 0, obj1.transform.position.z);
                            }
                        }
                        else
                        {
                            delList.Add(obj);
                        }
                    }
                    else
                    {
                        delList.Add(obj);
                    }
                }
            }
        }
        // Every dropped entry destroys its food unit, with the eat sound when the eater is one of
        // the controlled cells.
        for (int i = 0; i < delList.Count; ++i)
        {
            if(delList[i] != null)
            {
                m_DeleteFoodByCitieList.Remove(delList[i]);
                delList[i].m_foodInfo.parent.Destroy();

                bool bControl = false;
                for (int j = 0; mControlledPlayer != null && j < mControlledPlayer.mCelllist.Count; ++j)
                {
                    if (mControlledPlayer.mCelllist[j].id == delList[i].m_playerInfo.id)
                    {
                        bControl = true;
                        break;
                    }
                }
                if (bControl)
                {
                    AudioManager.AudioMgr.PlaySoundEffect("sound_003");
                }
            }
        }
        delList.Clear();

        //clear scene item
        if (m_objSceneEffectList == null)
        {
            m_objSceneEffectList = GameObject.Find("SceneEffectListObject");
        }
        // Scene effect cleanup: a child is destroyed when none of its particle systems is playing,
        // and that includes a child with no particle systems at all. If the extra camera is
        // following it, the camera target is cleared first.
        if (m_objSceneEffectList != null)
        {
            List<GameObject> delSceneItemlist = new List<GameObject>();
            for (int i = 0; i < m_objSceneEffectList.transform.childCount; ++i)
            {
                Transform sceneItem = m_objSceneEffectList.transform.GetChild(i);
                if (sceneItem != null)
                {
                    ParticleSystem[] ps = sceneItem.GetComponentsInChildren<ParticleSystem>(true);
                    bool bPlaying = true;
                    for (int j = 0; j < ps.Length; ++j)
                    {
                        if (ps[j] != null && ps[j].isPlaying)
                        {
                            bPlaying = false;
                            break;
                        }
                    }
                    if (bPlaying)
                    {
                        delSceneItemlist.Add(sceneItem.gameObject);
                        if (AnotherCamera.ParticleName == sceneItem.gameObject.name)
                        {
                            AnotherCamera.SetCameraTarget(null, 0);
                        }
                    }
                }
            }
            for (int i = 0; i < delSceneItemlist.Count; ++i)
            {
                Destroy(delSceneItemlist[i]);
            }
        }
        
        //delete cellinfo
        List<CellInfo> delCelllist = new List<CellInfo>();
        // Pending cell destruction runs only for cells that have a body and are flagged
        // m_bDestroy; the others stay queued until both are true.
        for (int i = 0; i < m_BattleDeleteCellInfoList.Count; ++i)
        {
            if(m_BattleDeleteCellInfoList[i] != null && m_BattleDeleteCellInfoList[i].body != null && m_BattleDeleteCellInfoList[i].m_bDestroy)
            {
                delCelllist.Add(m_BattleDeleteCellInfoList[i]);
                m_BattleDeleteCellInfoList[i].Destroy();
            }
        }
        for(int i = 0; i < delCelllist.Count; ++i)
        {
            m_BattleDeleteCellInfoList.Remove(delCelllist[i]);
        }
    }

    /// <summary>
    /// Advances rockets. Flagged rockets are removed together with their bullet unit and launch
    /// sound. A rocket is bound to its bullet body once that body exists (snapping the own rocket
    /// onto the own body), and to its target's first cell body. Only rockets that have a body get
    /// their Update call.
    /// </summary>
    private void updateRocketInfo()
    {
        if(null == m_RocketList)
        {
            return;
        }
        List<RocketObj> removelist = new List<RocketObj>();
        for (int i = 0; i < m_RocketList.Count; ++i)
        {
            RocketObj obj = m_RocketList[i];
            if(obj != null)
            {
                if (obj.m_bNeedDelete)
                {
                    removelist.Add(obj);
                    continue;
                }
                if(obj.m_objRocket == null)
                {
                    foreach(UnitInfo info in m_Bulletlist)
                    {
                        if (info != null && info.id == obj.m_nRocketID && info.mCelllist.Count > 0 && info.mCelllist[0] != null && info.mCelllist[0].body != null && info.mCelllist[0].body.modelMain != null)
                        {
                            obj.m_objRocket = info.mCelllist[0].body.gameObject;
                            if(obj.m_nPlayerID == controllerPlayer.id)
                            {
                                obj.m_objRocket.transform.position = controllerPlayer.mCelllist[0].body.transform.position;
                            }
                        }
                    }
                }
                if (obj.m_objTarget == null)
                {
                    foreach (UnitInfo info in m_playerlist)
                    {
                        if (info != null && info.id == obj.m_nRocketTarget && info.mCelllist.Count > 0 && info.mCelllist[0] != null && info.mCelllist[0].body != null && info.mCelllist[0].body.modelMain != null)
                        {
                            obj.m_objTarget = info.mCelllist[0].body.gameObject;
                        }
                    }
                }
                if (obj.m_objRocket != null)
                {
                    obj.Update();
                }
            }
        }
        for (int i = 0; i < removelist.Count; ++i)
        {
            UnitInfo info = m_Bulletlist.Find(x => x.id == removelist[i].m_nRocketID);
            if(info != null)
            {
                m_Bulletlist.Remove(info);
                info.Destroy();
                AudioManager.AudioMgr.StopSoundEffect2("sound_035");
            }

            m_RocketList.Remove(removelist[i]);
        }
    }

    /// <summary>
    /// Advances bullet food motion and drops each tracker as soon as it reports IsOver.
    /// </summary>
    private void updateBulletFoodInfo()
    {
        if (null == m_BulletFoodlist)
        {
            return;
        }
        List<BulletFoodObj> removelist = new List<BulletFoodObj>();
        for (int i = 0; i < m_BulletFoodlist.Count; ++i)
        {
            if (m_BulletFoodlist[i] != null)
            {
                m_BulletFoodlist[i].Update();
                if (m_BulletFoodlist[i].IsOver())
                {
                    removelist.Add(m_BulletFoodlist[i]);
                }
            }
        }
        for (int i = 0; i < removelist.Count; ++i)
        {
            m_BulletFoodlist.Remove(removelist[i]);
        }
    }

    /// <summary>
    /// Maintains attack particles. An entry with an object is destroyed once no particle in it is
    /// playing. A pending entry creates the ball_attack effect on the shooting cell once its body
    /// exists, or is simply dropped when that cell already carries one.
    /// </summary>
    private void updateBulletParticle()
    {
        List<BallParicleObject> delBallParticleList = new List<BallParicleObject>();
        if(null != m_BallParticleList)
        {
            for(int i = 0; i < m_BallParticleList.Count; ++i)
            {
                if(m_BallParticleList[i] != null)
                {
                    if(m_BallParticleList[i].m_objBallParticle != null)
                    {
                        bool bDel = true;
                        ParticleSystem[] ps = m_BallParticleList[i].m_objBallParticle.GetComponentsInChildren<ParticleSystem>(true);
                        for (int j = 0; j < ps.Length; ++j)
                        {
                            if (ps[j] != null && ps[j].isPlaying)
                            {
                                bDel = false;
                                break;
                            }
                        }
                        if (bDel)
                        {
                            delBallParticleList.Add(m_BallParticleList[i]);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < m_playerlist.Count; ++j)
                        {
                            if (m_playerlist[j] != null && m_playerlist[j].mCelllist != null)
                            {
                                CellInfo cell = m_playerlist[j].mCelllist.Find(x => (x.id == m_BallParticleList[i].m_nCellID));
                                if (cell != null && cell.body != null && cell.body.modelMain != null)
                                {
                                    Transform attack = cell.body.modelMain.Find("attack");
                                    Transform particle = cell.body.modelMain.Find("attack/BulletParticleAttack");
                                    if (particle == null)
                                    {
                                        GameObject itemPrefab = null;
                                        String itemModKey = "Effects/ball_attack";
                                        if (!m_ModelDictionary.TryGetValue(itemModKey, out itemPrefab))
                                        {
                                            itemPrefab = ResManager.LoadNGUIRes("Effects/ball_attack");
                                            if (itemPrefab != null)
                                            {
                                                AddModCache(itemModKey, itemPrefab);
                                            }
                                        }
                                        GameObject gameObj = NGUITools.AddChild(attack != null ? attack.gameObject : cell.body.modelMain.gameObject, itemPrefab);
                                        gameObj.name = "BulletParticleAttack";
                                        gameObj.transform.localPosition = Vector3.zero;
                                        gameObj.transform.localEulerAngles = Vector3.zero;
                                        gameObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                                        gameObj.SetActive(true);

                                        float fScale = cell.body.modelMain.localScale.x;
                                        // The particle ratio is body scale / 1.3 / 1.5, clamped to
                                        // 1..5: scale 3.9 gives 2, scale 1 gives 1, scale 20 gives
                                        // 5.
                                        float fRatio = Mathf.Max(1.0f, fScale / 1.3f / 1.5f);
                                        fRatio = Mathf.Min(5.0f, fRatio);
                                        ParticleSystem[] ps = gameObj.GetComponentsInChildren<ParticleSystem>(true);
                                        if(ps != null)
                                        {
                                            for(int i1 = 0; i1 < ps.Length; ++i1)
                                            {
                                                if(ps[i1] != null)
                                                {
                                                    ps[i1].startSize *= fRatio;
                                                    ParticleSystem.ShapeModule shape = ps[i1].shape;
                                                    shape.radius *= fRatio;
                                                }
                                            }
                                        }

                                        m_BallParticleList[i].m_objBallParticle = gameObj;
                                    }
                                    else
                                    {
                                        delBallParticleList.Add(m_BallParticleList[i]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < delBallParticleList.Count; ++i)
            {
                if (delBallParticleList[i] != null)
                {
                    if (delBallParticleList[i].m_objBallParticle != null)
                    {
                        Destroy(delBallParticleList[i].m_objBallParticle);
                    }
                    m_BallParticleList.Remove(delBallParticleList[i]);
                }
            }
        }
    }

    // Server Update Message
    public void OnUpdateNotify(byte[] bytes)
    {
        // Applies a periodic server snapshot, in this order: billboard and timer; cell updates
        // (creating new cells, taking control of the own unit on first sight, respawns, snapping,
        // syncing); eaten cells; hiding cells missing from the snapshot; foods, pickups, bullets,
        // scene items, triggers; and finally the bullet counter. Cells are updated before
        // deletions are processed, so the attacker and target lookups see this snapshot's cells.
        TimeFromLastUpdate = 0;
        ProtoLib.S2CMsgUpdateNotify Msg = new ProtoLib.S2CMsgUpdateNotify();
        Msg.Deserialize(bytes);
        UpdateBillBoard((int)BillBoardType.BT_APPEND, string.Empty, Msg.EatCount);
        if (StateBattleMain.share != null) StateBattleMain.share.ShowBattleTime(Msg.timeremain);

        for (int i = 0; i < Msg.UpdateCells.Count; i++)
        {
            ProtoLib.Cell cell = Msg.UpdateCells[i];
            // x == x is false only for NaN, so a cell whose direction is NaN is logged and skipped
            // instead of corrupting its position.
            bool diff = cell.Direction == cell.Direction;
            if (!diff)
            {
                Debug.LogError("Server have a divid 0 error! skip update.");
                continue;
            }

            UnitInfo pPlayer = m_playerlist.Find(x => x.id == cell.PlayerID);
            if (pPlayer == null)
            {
                continue;
            }

            float x = share.CoodXS2C(cell.x);
            float y = share.CoodZS2C(cell.y);
            CellInfo c = pPlayer.mCelllist.Find(xx => xx.id == cell.ID);

            
            // A new cell with no base appears at its reported spot. One with a base cell starts at
            // the base cell's drawn position, so it seems to spring out of it, and the base plays
            // the trigger divide effect or the ordinary divide effect.
            if (c == null)
            {
                if(cell.BaseCellID == 0)
                {
                    c = new CellInfo(x, y);
                }
                else
                {
                    float basex = x;
                    float basey = y;
                    foreach (UnitInfo info in m_playerlist)
                    {
                        CellInfo b = null;
                        CellInfo triggerInfo = null;
                        foreach (CellInfo cinfo in info.mCelllist)
                        {
                            if (cinfo.id == cell.BaseCellID)
                            {
                                basex = cinfo.realpos.x;
                                basey = cinfo.realpos.z;
                                b = cinfo;
                                for(int j = 0; j < Msg.Triggers.Count; ++j)
                                {
                                    int nTriggerID = Msg.Triggers[j].TriggerID;
                                    int nTargetCellID = Msg.Triggers[j].TargetCellID;
                                    if(cinfo.id == nTargetCellID)
                                    {
                                        // Same class test as in OnPlayerSplitRtn: trigger ids
                                        // below 3003 or from 3005 to 3008 count as divide
                                        // triggers.
                                        if (nTriggerID < 3003 || nTriggerID > 3004 && nTriggerID <= 3008)
                                        {
                                            triggerInfo = cinfo;
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                        }
                        if(triggerInfo != null)
                        {
                            PlayTriggerDivideEffect(triggerInfo);
                            break;
                        }
                        else if(b != null)
                        {
                            PlayDividePlayerEffect(b);
                            break;
                        }
                    }
                    c = new CellInfo(basex, basey);
                }
                c.id = cell.ID;
                c.parent = pPlayer;
                c.SetSpeed(0);
                pPlayer.mCelllist.Add(c);
            }

            c.x = x;
            c.y = y;
            c.radius = cell.Radius;
            c.direction = cell.Direction;
            c.SetSpeed(cell.Speed);
            c.maxspeed = cell.MaxSpeed;
            c.mass = cell.Mass;

            AdjustCellPosition(pPlayer);

            // Reread after AdjustCellPosition, which is given the whole unit.
            x = c.x;
            y = c.y;
            // First sight of the own unit while nothing is controlled repeats the Init setup:
            // control, body with birth effects, facing, movement target, state setup and joypad
            // reset.
            if (mEnterGameData != null && pPlayer.id == mEnterGameData.PlayerID && mControlledPlayer == null)
            {
                SetControlledPlayer(pPlayer);
                if (c.body == null)
                {
                    NewPlayer(c, true);
                    c.body.PlayFxBirth();
                    c.body.PlayRelive();
                    controllerPlayer.ServerControl = true;
                }
                controllerPlayer.ImmFaceTo(c.direction * Mathf.Rad2Deg);
                InitLastTarget(mControlledPlayer);
                StateBattleManager.share.ContinueInitForBattle();
                
                if (BattleJoyPad.share != null)
                {
                    BattleJoyPad.share.m_bReverse = false;
                    BattleJoyPad.share.m_bCanController = true;
                }
                controllerPlayer.mCelllist[0].fSpeedRate = 1.0f;

                StateBattleMain.share.SetItemBtnFreeze(false);
            }
            else if (viewPlayer != null && pPlayer.id == viewPlayer.id && viewPlayer.mCelllist.Count == 1 && c.body == null)
            {
                Debug.Log("------------->自己复活了！");
                NewPlayer(c, true);
                if(controllerPlayer != null)
                {
                    c.body.PlayRelive();
                    controllerPlayer.ServerControl = true;
                    controllerPlayer.ImmFaceTo(c.direction * Mathf.Rad2Deg);
                    InitLastTarget(mControlledPlayer);

                    if (BattleJoyPad.share != null)
                    {
                        BattleJoyPad.share.m_bReverse = false;
                        BattleJoyPad.share.m_bCanController = true;
                    }
                    controllerPlayer.mCelllist[0].fSpeedRate = 1.0f;

                    StateBattleMain.share.SetItemBtnFreeze(false);
                }
                BattleCamera.share.ToStateMain();
            }

            if (c.IsHide())
            {
                c.Show();
                c.SetRealposImmediate(c.x, c.y);
            }
            
            // Squared distance over 100 means the drawn and reported positions are more than 10
            // units apart, so the drawn one snaps. Drawn (3, 4) against reported (10, 12) gives 49
            // + 64 = 113, which snaps.
            if (((c.realpos.x - c.x) * (c.realpos.x - c.x)) + ((c.realpos.z - c.y) * (c.realpos.z - c.y)) > 100)
            {
                c.SetRealposImmediate(c.x, c.y);
            }

            // Own cells follow the server only while ServerControl is set, and each such update
            // counts in StopSyncCount (capped at 100). OnUpdate lets the controlled unit sync its
            // position once that count is above 1.
            if (pPlayer == controllerPlayer)
            {
                float fx = share.CoodXC2S(c.realpos.x);
                float fy = share.CoodZC2S(c.realpos.z);
                if (pPlayer.ServerControl && StopSyncCount < 100)
                {
                    StopSyncCount += 1;
                }
                if (pPlayer.ServerControl)
                {
                    c.SyncPos();
                }
            }
            else
            {
                c.SyncPos();
            }
        }

        for (int i = 0; i < Msg.DeleteCells.Count; i++)
        {
            ProtoLib.EatInfo ei = Msg.DeleteCells[i];
            // Kill combos count only for a playing client; a spectator has no controlled unit.
            if(m_nBattleType != BATTLE_TYPE.BT_SPCTATOR)
            {
                bool Eat = false;
                for (int j = 0; j < controllerPlayer.mCelllist.Count; ++j )
                {
                    if(controllerPlayer.mCelllist[j].id == ei.AttackerCellID)
                    {
                        Eat = true;
                        break;
                    }
                }
                if(Eat)
                {
                    bool EatSelf = false;
                    for (int j = 0; j < controllerPlayer.mCelllist.Count; ++j )
                    {
                        if (controllerPlayer.mCelllist[j].id == Msg.DeleteCells[i].TargetCellID)
                        {
                            EatSelf = true;
                            break;
                        }
                    }
                    // Eating one of the own cells (a merge) does not count toward the combo.
                    if(EatSelf == false)
                    {
                        if (BattleStatus.now_server_time - eatcelltime10s > 10)
                        {
                            eatcelltime10s = BattleStatus.now_server_time;
                            eatcellnum10s = 0;
                        }
                        eatcellnum10s += 1;
                        // Counts 2 to 10 are announced each time, 11 to 99 only on multiples of 10
                        // (20, 30 and so on), and from 100 on every kill announces 100.
                        if (eatcellnum10s >= 2 && eatcellnum10s <= 10)
                        {
                            UpdateBillBoard((int)BillBoardType.BT_KILL, controllerPlayer.name, eatcellnum10s);
                        }
                        else if(eatcellnum10s < 100)
                        {
                            if(eatcellnum10s % 10 == 0)
                            {
                                UpdateBillBoard((int)BillBoardType.BT_KILL, controllerPlayer.name, eatcellnum10s);
                            }
                        }
                        else
                        {
                            UpdateBillBoard((int)BillBoardType.BT_KILL, controllerPlayer.name, 100);
                        }
                    }
                }
            }

            // A cell already in its death slide is not queued again.
            DeadPlayer delPlayerCell = deadplayerlist.Find(x => (x.cell.id == ei.TargetCellID));
            if (delPlayerCell != null)
            {
                continue;
            }

            bool Bfind = false;
            for (int j = 0; j < m_playerlist.Count; ++j )
            {
                for(int k = 0; k < m_playerlist[j].mCelllist.Count; ++k)
                {
                    if (m_playerlist[j].mCelllist[k].id == ei.TargetCellID)
                    {
                        bool isdead = false;
                        // Cells of the viewed player are removed at once without a slide; all
                        // other eaten cells get a rotating, marked body and a death slide toward
                        // the attacker.
                        if (m_playerlist[j].id == viewPlayer.id)
                        {
                            isdead = true;
                        }
                        if (!isdead)
                        {
                            DeadPlayer dcell = new DeadPlayer();
                            dcell.cell = m_playerlist[j].mCelllist[k];
                            if (dcell.cell != null && dcell.cell.body != null && dcell.cell.body.modelMain != null)
                            {
                                if (dcell.cell.body.modelMain.gameObject.GetComponent<RotateSelf>() == null)
                                {
                                    dcell.cell.body.modelMain.gameObject.AddComponent<RotateSelf>();
                                }
                                dcell.cell.body.m_bDeleted = true;
                            }
                            dcell.killercellid = ei.AttackerCellID;
                            dcell.isdead = false;
                            deadplayerlist.Add(dcell);
                        }
                        else
                        {
                            DelPlayerCell(m_playerlist[j].mCelllist[k], ei.AttackerCellID,false,true);
                        }
                        Bfind = true;
                        break;
                    }
                }
                if (Bfind)
                {
                    break;
                }
            }
        }
        // Cells absent from this snapshot and not under split control are hidden. The exceptions
        // are cells of the unit the extra camera follows, which are handed to that camera, and
        // cells in their death slide.
        for (int i = 0; i < m_playerlist.Count; ++i)
        {
            for (int j = 0; j < m_playerlist[i].mCelllist.Count; ++j)
            {
                ProtoLib.Cell delPlayerCell = Msg.UpdateCells.Find(x => (x.ID == m_playerlist[i].mCelllist[j].id));
                if (delPlayerCell == null && m_playerlist[i].mCelllist[j].SpliteControl == false)
                {
                    if (AnotherCamera.IsOpenAnotherCamera() && AnotherCamera.m_nTargetID == m_playerlist[i].id)
                    {
                        AnotherCamera.m_TargetList.Add(m_playerlist[i].mCelllist[j]);
                    }
                    else if (null == deadplayerlist.Find(x => (x.cell.id == m_playerlist[i].mCelllist[j].id)))
                    {
                        m_playerlist[i].mCelllist[j].Hide();
                    }
                }
            }
        }

        // Each eaten id is tried as a pickup first and then as a food; each method ignores ids not
        // in its own list.
        for (int i = 0; i < Msg.DeleteFoods.Count; ++i)
        {
            int foodid = Msg.DeleteFoods[i].FoodID;
            int cellid = Msg.DeleteFoods[i].CellID;
            DelBattleItem(foodid, cellid);

            DelFood(foodid, cellid);
        }

        for (int i = 0; i < Msg.NewFoods.Count; ++i)
        {
            ProtoLib.Food experiment = Msg.NewFoods[i];
            NewFood(experiment);
        }

        for(int i = 0; i < Msg.NewBattleItems.Count; ++i)
        {
            ProtoLib.Food pItem = Msg.NewBattleItems[i];
            if (ConfigInfoManager.CfgInfoMgr.m_PropInfo.ContainsKey(pItem.Type))
            {
                if (ConfigInfoManager.CfgInfoMgr.m_PropInfo[pItem.Type] != null)
                {
                    // Replaces the server countdown with the configured lifetime in milliseconds,
                    // truncated to whole seconds: liveTime 12.7 gives 12000.
                    pItem.TimeLeft = (int)(ConfigInfoManager.CfgInfoMgr.m_PropInfo[pItem.Type].liveTime) * 1000;
                }
            }
            NewBattleItem(pItem);
        }

        for (int i = 0; i < Msg.BulletFoods.Count; ++i)
        {
            ProtoLib.BulletFood experiment = Msg.BulletFoods[i];
            NewBulletFood(experiment);
        }

        for (int i = 0; i < Msg.UpdateBullets.Count; i++)
        {
            ProtoLib.Bullet b = Msg.UpdateBullets[i];
            UnitInfo p = m_Bulletlist.Find(x => x.id == b.ID);
            if (p == null)
            {
                NewBullet(b);
            }
            else
            {
                // A rocket at or past its falling state stops following server positions; only its
                // radius and direction are refreshed.
                List<RocketObj> delrocketlist = new List<RocketObj>();
                RocketObj obj = m_RocketList.Find(x => x.m_nRocketID == p.id);
                if ( obj != null && (int)obj.m_nRocketState >= (int)RocketObj.STATE.S_DOWN)
                {
                    CellInfo pCell = p.mCelllist[0];
                    pCell.SetSpeed(0);
                    pCell.radius = b.Radius;
                    pCell.direction = b.Direction;
                    continue;
                }
                UpdateBulletInfo(p, b);
            }
        }

        for (int i = 0; i < Msg.DeleteBullets.Count; i++)
        {
            int id = Msg.DeleteBullets[i];
            DelBullet(id);
        }

        // Bullets missing from this snapshot are dropped. Rockets not exploding are removed from
        // the rocket list, cells leave their bucket, and the unit is destroyed unless it is an
        // exploding rocket, which stays until updateRocketInfo removes it. The index steps back
        // after RemoveAt so no bullet is skipped.
        for (int i = 0; i < m_Bulletlist.Count; ++i)
        {
            ProtoLib.Bullet b = Msg.UpdateBullets.Find(x => x.ID == m_Bulletlist[i].id);
            if (b == null)
            {
                List<RocketObj> removerocketlist = new List<RocketObj>();
                RocketObj obj = m_RocketList.Find(x => x.m_nRocketID == m_Bulletlist[i].id);
                if (obj != null)
                {
                    if (!obj.m_bBomp)
                    {
                        m_RocketList.Remove(obj);
                    }
                    if ((int)obj.m_nRocketState >= (int)RocketObj.STATE.S_DOWN)
                    {
                        CellInfo pCell = m_Bulletlist[i].mCelllist[0];
                        pCell.SetSpeed(0);
                    }
                }
                CellInfo cell = m_Bulletlist[i].mCelllist[0];
                if (cell != null && cell.gridid >= 0 && cell.gridid < mMapGrids.Length && mMapGrids[cell.gridid].m_Bulletlist != null)
                {
                    mMapGrids[cell.gridid].m_Bulletlist.Remove(cell);
                }
                if (obj == null || !obj.m_bBomp)
                {
                    m_Bulletlist[i].Destroy();
                    m_Bulletlist.RemoveAt(i);
                    i--;
                }
            }
        }

        // New class 3003 or 3004 scene items become effects and are recorded just as in
        // GameReadyRtn.
        for (int i = 0; i < Msg.NewVirus.Count; ++i)
        {
            if (Msg.NewVirus[i].Class == 3003 || Msg.NewVirus[i].Class == 3004)
            {
                int nUIItemID = Msg.NewVirus[i].Class == 3003 ? 40100 : 40103;
                float x = share.CoodXS2C(Msg.NewVirus[i].x);
                float y = share.CoodZS2C(Msg.NewVirus[i].y);
                StartSceneItemEffect(new Vector3(x, 0, y), nUIItemID, Msg.NewVirus[i].ID, Msg.NewVirus[i].Radius);
                if (nUIItemID == 40100)
                {
                    m_BattleItemMushroomList.Add(Msg.NewVirus[i].ID);
                }
                else if (nUIItemID == 40103)
                {
                    m_BattleItemWaterPlostionList.Add(Msg.NewVirus[i].ID);
                }
            }
        }
        // Removing a scene item stops its effect and sound and takes its id out of both routing
        // lists.
        for (int i = 0; i < Msg.DeleteVirus.Count; ++i)
        {
            EndSceneItemEffect(Msg.DeleteVirus[i]);
            if (m_BattleItemMushroomList.Contains(Msg.DeleteVirus[i]))
            {
                m_BattleItemMushroomList.Remove(Msg.DeleteVirus[i]);
            }
            if (m_BattleItemWaterPlostionList.Contains(Msg.DeleteVirus[i]))
            {
                m_BattleItemWaterPlostionList.Remove(Msg.DeleteVirus[i]);
            }
        }

        // Trigger times arrive in milliseconds: 2500 becomes 2.5 seconds.
        for (int i = 0; i < Msg.Triggers.Count; i++)
        {
            int id = Msg.Triggers[i].TriggerID;
            int cellid = Msg.Triggers[i].TargetCellID;
            float timeleft = Msg.Triggers[i].TimeLeft / 1000.0f;
            bool triggle = false;
            if (m_BattleItemMushroomList.Contains(id))
            {
                foreach (UnitInfo info in  m_playerlist)
                {
                    foreach (CellInfo pCell in info.mCelllist)
                    {
                        if(pCell.id == cellid)
                        {
                            triggle = true;
                            BattlePlayer player = pCell.body;
                            if (player != null)
                            {
                                player.StartDamage(id, (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_MUSHROOM, timeleft);
                            }
                            break;
                        }
                    }
                    if(triggle)
                    {
                        break;
                    }
                }
            }
            else if (m_BattleItemWaterPlostionList.Contains(id))
            {
                // Players already frozen are skipped, so a second hit does not restart the freeze;
                // the first hit stops and freezes every cell of the unit and marks the unit
                // frozen.
                foreach (UnitInfo info in m_playerlist)
                {
                    if (info.m_bFreeze)
                        continue;
                    foreach (CellInfo pCell in info.mCelllist)
                    {
                        if (pCell.id == cellid)
                        {
                            triggle = true;
                            BattlePlayer player = pCell.body;
                            if (player != null)
                            {
                                pCell.SetSpeed(0);
                                player.StartWaterExplostion(id, (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_WATERPLOSTION, timeleft, controllerPlayer == info);
                                info.m_bFreeze = true;

                                foreach(CellInfo pCell1 in info.mCelllist)
                                {
                                    if(pCell1.id != pCell.id)
                                    {
                                        pCell1.SetSpeed(0);
                                        pCell1.body.StartWaterExplostion(id, (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_WATERPLOSTION, timeleft, controllerPlayer == info);
                                    }
                                }
                            }
                            break;
                        }
                    }
                    if (triggle)
                    {
                        break;
                    }
                }
            }
            else
            {
                // Any other trigger id is treated as a trap; ids with no known trap are ignored.
                UnitInfo u = m_Viruslist.Find(x => x.id == id);
                if(u == null)
                {
                    continue;
                }
                TouchTrigger(u, cellid);
            }
        }

        // Bullet counter: the total mass of the own cells divided by the fireFood setting, or by
        // 10 when the setting is not positive. Mass 57 with the default gives 5. Each body also
        // shows its truncated mass.
        if (m_nBattleType != BATTLE_TYPE.BT_SPCTATOR)
        {
            UnitInfo pPlayerInfo = controllerPlayer;
            if (pPlayerInfo != null)
            {
                float fWeight = 0;
                foreach (CellInfo pCell in pPlayerInfo.mCelllist)
                {
                    if (pCell != null && pCell.body != null)
                    {
                        pCell.body.NowValue = (int)pCell.mass;

                        fWeight += pCell.mass;
                    }
                }
                float fFoodWeight = ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("fireFood") > 0 ? ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("fireFood") : 10.0f;
                int nAmount = (int)(fWeight / fFoodWeight);
                StateBattleMain.share.SetBulletNum(nAmount);
            }
        }
    }

    void UpdateBillBoard(int type, string name,int combo)
    {
        StateBattleMain.share.AddBillBoard(type, name, combo);
    }

    /// <summary>
    /// Registers a bullet unit. Rockets (class ITEM_ROCKET, modid 999999) are not put in buckets;
    /// UpdateFoodAndBullet builds their bodies in a separate pass. Other bullets go into the bucket
    /// for their position and trigger the shooter's attack particle.
    /// </summary>
    void NewBullet(ProtoLib.Bullet p, bool bInitByClient = false)
    {
        UnitInfo u = new UnitInfo();
        m_Bulletlist.Add(u);
        if (p.Class == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_ROCKET)
        {
            u.type = UnitType.bullet;
            u.id = p.ID;
            u.name = "rocket_" + u.id.ToString();
            u.modid = 999999;
            u.skinid = 0;
            // A client-started rocket begins exactly at the given point.
            if (bInitByClient)
            {
                float x = share.CoodXS2C(p.x);
                float y = share.CoodZS2C(p.y);
                CellInfo c = new CellInfo(x, y);
                c.id = 1;
                c.parent = u;
                c.radius = p.Radius;
                c.SetSpeed(0);
                u.mCelllist.Add(c);

                c.SetSpeed(p.Speed);
                c.x = x;
                c.y = y;
                c.direction = p.Direction;
                if (p.Speed == 0)
                {
                    c.SetRealposImmediate(c.x, c.y);
                }
                else
                {
                    c.SyncPos();
                }
            }
            else
            {
                float fx = share.CoodXS2C(p.x);
                float fy = share.CoodZS2C(p.y);
                // Server bullets start 0.2 seconds of travel behind the reported point along their
                // direction, so syncing moves them forward visibly. Speed 50 with direction 0
                // starts 10 units lower in y, since sin drives x and cos drives y.
                float fdis = p.Speed * 0.2f;
                float fStartX = fx - (float)(fdis * System.Math.Sin(p.Direction));
                float fStartY = fy - (float)(fdis * System.Math.Cos(p.Direction));
                CellInfo c = new CellInfo(fStartX, fStartY);
                c.id = 1;
                c.parent = u;
                c.radius = p.Radius;
                c.SetSpeed(0);
                u.mCelllist.Add(c);

                c.SetSpeed(p.Speed);
                c.x = fx;
                c.y = fy;
                c.direction = p.Direction;
                if (p.Speed == 0)
                {
                    c.SetRealposImmediate(c.x, c.y);
                }
                else
                {
                    c.SyncPos();
                }
            }
        }
        else
        {
            addBallAttackParticle(p.CellID);
            u.type = UnitType.bullet;
            u.id = p.ID;
            u.name = "bullet_" + u.id.ToString();
            u.modid = p.Class;
            u.skinid = 0;

            float x = share.CoodXS2C(p.x);
            float y = share.CoodZS2C(p.y);
            float fdis = p.Speed * 0.2f;
            float fStartX = x - (float)(fdis * System.Math.Sin(p.Direction));
            float fStartY = y - (float)(fdis * System.Math.Cos(p.Direction));
            CellInfo c = new CellInfo(fStartX, fStartY);
            c.id = 1;
            c.parent = u;
            c.radius = p.Radius;
            c.SetSpeed(0);
            u.mCelllist.Add(c);

            c.SetSpeed(p.Speed);
            c.x = x;
            c.y = y;
            c.direction = p.Direction;

            c.gridid = GetGridId(c.x, c.y);
            CellInfo cell = u.mCelllist[0];
            if (cell != null && cell.gridid >= 0 && cell.gridid < mMapGrids.Length && mMapGrids[cell.gridid].m_Bulletlist != null)
            {
                mMapGrids[cell.gridid].m_Bulletlist.Add(cell);
            }

            // A still bullet snaps to its spot; a moving one is synced toward it.
            if (p.Speed == 0)
            {
                c.SetRealposImmediate(c.x, c.y);
            } 
            else
            {
                c.SyncPos();
            }
        }
    }

    /// <summary>
    /// Refreshes a known bullet's single cell from server data and syncs its drawn position toward
    /// the new target.
    /// </summary>
    void UpdateBulletInfo(UnitInfo u, ProtoLib.Bullet p)
    {
        CellInfo c = u.mCelllist[0];
        c.SetSpeed(p.Speed);
        c.x = share.CoodXS2C(p.x);
        c.y = share.CoodZS2C(p.y);
        c.radius = p.Radius;
        c.direction = p.Direction;
        c.SyncPos();
    }

    /// <summary>
    /// Plays a trap's launch, particle and pitfall effects. The cast assumes the trap body was
    /// built as BattleTrip, which CreateBattlePlayerImp does for trap units. A sound plays only
    /// when the triggering cell is one of the controlled player's cells: VIRUS_1 uses sound_009,
    /// VIRUS_2 and VIRUS_5 to 10 use sound_010.
    /// </summary>
    void TouchTrigger(UnitInfo u, int nCellID)
    {
        BattleTrip trip = (BattleTrip)u.mCelllist[0].body;
        trip.PlayLauncher();
        StartCoroutine(trip.playparticleGO());
        trip.PlayFxPitfall();

        foreach (UnitInfo info in m_playerlist)
        {
            if (info.id == controllerPlayer.id)
            {
                foreach (CellInfo pCell in info.mCelllist)
                {
                    if (pCell.id == nCellID)
                    {
                        if (u.mCelllist[0].parent.modid == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_1)
                        {
                            AudioManager.AudioMgr.PlaySoundEffect("sound_009");
                        }
                        else if (u.mCelllist[0].parent.modid == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_2)
                        {
                            AudioManager.AudioMgr.PlaySoundEffect("sound_010");
                        } 
                        else if (u.mCelllist[0].parent.modid == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_5)
                        {
                            AudioManager.AudioMgr.PlaySoundEffect("sound_010");
                        }
                        else if (u.mCelllist[0].parent.modid == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_6)
                        {
                            AudioManager.AudioMgr.PlaySoundEffect("sound_010");
                        }
                        else if (u.mCelllist[0].parent.modid == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_7)
                        {
                            AudioManager.AudioMgr.PlaySoundEffect("sound_010");
                        }
                        else if (u.mCelllist[0].parent.modid == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_8)
                        {
                            AudioManager.AudioMgr.PlaySoundEffect("sound_010");
                        }
                        else if (u.mCelllist[0].parent.modid == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_9)
                        {
                            AudioManager.AudioMgr.PlaySoundEffect("sound_010");
                        }
                        else if (u.mCelllist[0].parent.modid == (int)ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_10)
                        {
                            AudioManager.AudioMgr.PlaySoundEffect("sound_010");
                        }
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the divide effect on every cell of a unit that has a body.
    /// </summary>
    private void PlayDividePlayerEffect(UnitInfo u)
    {
        foreach (CellInfo cell in u.mCelllist)
        {
            if (cell.body)
            {
                cell.body.PlayFxDividePlayer();
            }
        }
    }

    private void PlayDividePlayerEffect(CellInfo cell)
    {
        if (cell != null && cell.body != null)
        {
            cell.body.PlayFxDividePlayer();
        }
    }

    private void PlayTriggerDivideEffect(CellInfo ci)
    {
        if (ci.body)
        {
            ci.body.PlayFxDividePlayer();
        }
    }

    /// <summary>
    /// Builds a body only when none exists and none is being built. With nodelay it is built at
    /// once; otherwise a coroutine builds it 0.1 s later after checking the unit still exists.
    /// </summary>
    private void NewPlayer(CellInfo ci, bool nodelay = false)
    {
        if ((ci.body == null) && (!ci.bodyCreated))
        {
            if (nodelay)
            {
                CreateBattlePlayerImp(ci);
            }
            else
            {
                StartCoroutine(CreateBattlePlayer(ci));
            }
        }
    }

    /// <summary>
    /// Removes an eaten cell by id and plays the eat effect on the attacker, with a sound when the
    /// attacker belongs to the controlled player. Removing inside the foreach is followed at once
    /// by break, so the enumeration never continues over the changed list.
    /// </summary>
    private void DelPlayerCell(ProtoLib.EatInfo ei)
    {
        bool Bfind = false;
        foreach (UnitInfo p in m_playerlist)
        {
            foreach (CellInfo c in p.mCelllist)
            {
                if (c.id == ei.TargetCellID)
                {
                    Bfind = true;
                    c.Destroy();
                    p.mCelllist.Remove(c);
                    break;
                }
            }
            if (Bfind)
            {
                break;
            }
        }
        Bfind = false;
        foreach (UnitInfo p in m_playerlist)
        {
            foreach (CellInfo c in p.mCelllist)
            {
                if (c.id == ei.AttackerCellID)
                {
                    if (p.id == controllerPlayer.id)
                    {
                        AudioManager.AudioMgr.PlaySoundEffect("sound_004");
                    }
                    Bfind = true;
                    if (c.body != null)
                    {
                        c.body.PlayFxEat();
                    }
                    break;
                }
            }
            if (Bfind)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Spawns the death effect at the cell's drawn position under a shared DeadEffects holder,
    /// which is created when missing, and destroys it after 4 seconds. It is instantiated inactive
    /// and activated only after parenting and placement, so it starts where it belongs.
    /// </summary>
    public void PlayDeadEffect(CellInfo ci)
    {
        if(ci == null)
        {
            return;
        }
        GameObject effectList = GameObject.Find("DeadEffects");
        if (effectList == null)
        {
            effectList = new GameObject();
            effectList.name = "DeadEffects";
        }

        GameObject prefab = ResManager.LoadRes<GameObject>("Effects/die");
        GameObject item = Instantiate<GameObject>(prefab);
        item.SetActive(false);
        item.transform.parent = effectList.transform;
        item.transform.localPosition = new Vector3(ci.realpos.x, ci.realpos.y, ci.realpos.z);
        item.SetActive(true);
        StartCoroutine(Delay2DestroyDeadEffect(item, 4f));
    }

    IEnumerator Delay2DestroyDeadEffect(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (go != null)
        {
            Destroy(go);
        }
    }

    /// <summary>
    /// Registers or refreshes a food by id. The model comes from the eater event when EventId is 3,
    /// and otherwise from the map's scene food table by weight. The cell is placed in its bucket so
    /// UpdateFoodAndBullet can build the body near the camera.
    /// </summary>
    private void NewFood(ProtoLib.GameUnit p)
    {
        UnitInfo u = m_Foodlist.Find(x => x.id == p.ID);
        if (u == null)
        {
            u = new UnitInfo();
            m_Foodlist.Add(u);
        }
        ProtoLib.Food g = p as ProtoLib.Food;
        if (g != null)
        {
            u.type = UnitType.food;
            u.id = p.ID;
            u.name = "food_" + u.id.ToString();
            u.modid = p.Class;
            u.skinid = 0;
            u.weight = g.Weight;
            if (EventId  == 3)
            {
                SetFoodEventName(u);
            }
            else if (m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
            {
                u.sModName = ConfigInfoManager.CfgInfoMgr.GetSceneFoodModel(mSpectatorEnterGameData.MapID, g.Weight);
            }
            else
            {
                u.sModName = ConfigInfoManager.CfgInfoMgr.GetSceneFoodModel(mEnterGameData.MapID, g.Weight);
            }

            float x = share.CoodXS2C(p.x);
            float y = share.CoodZS2C(p.y);
            CellInfo c = new CellInfo(x, y);
            c.id = 1;
            c.parent = u;
            c.SetSpeed(0);
            u.mCelllist.Add(c);
            c.x = x;
            c.y = y;
            c.radius = p.Radius;
            c.gridid = GetGridId(c.x, c.y);

            CellInfo cell = u.mCelllist[0];
            if (cell != null && cell.gridid >= 0 && cell.gridid < mMapGrids.Length && mMapGrids[cell.gridid].m_Foodlist != null)
            {
                mMapGrids[cell.gridid].m_Foodlist.Add(cell);
            }
        }
    }

    /// <summary>
    /// Registers or refreshes a pickup by unit id. Its countdown is converted from milliseconds to
    /// seconds, and on a refresh cell 0 is replaced instead of a second cell being added.
    /// </summary>
    private void NewBattleItem(ProtoLib.GameUnit p)
    {
        BattleItemModelInfo pItem = m_BattleItemlist.Find(x => x.m_UnitInfo.id == p.ID);
        if (pItem == null)
        {
            pItem = new BattleItemModelInfo();
            pItem.m_UnitInfo = new UnitInfo();
            m_BattleItemlist.Add(pItem);
        }
        ProtoLib.Food g = p as ProtoLib.Food;
        if (g != null)
        {
            pItem.m_UnitInfo.type = UnitType.food;
            pItem.m_UnitInfo.id = p.ID;
            pItem.m_UnitInfo.name = "battleItem_" + pItem.m_UnitInfo.id.ToString();
            pItem.m_UnitInfo.modid = g.Type;
            pItem.m_UnitInfo.skinid = 0;
            pItem.m_UnitInfo.timeleft = g.TimeLeft / 1000.0f;

            float x = share.CoodXS2C(p.x);
            float y = share.CoodZS2C(p.y);
            CellInfo c = new CellInfo(x, y);
            c.id = 1;
            c.parent = pItem.m_UnitInfo;
            c.SetSpeed(0);
            if (pItem.m_UnitInfo.mCelllist.Count == 0)
            {
                pItem.m_UnitInfo.mCelllist.Add(c);
            }
            else
            {
                pItem.m_UnitInfo.mCelllist[0] = c;
            }
        }
    }

    /// <summary>
    /// Registers a bullet food. It starts at the firing cell's body position when that cell is
    /// found, so it seems to leave the shooter, while its tracker keeps the server position as the
    /// destination that BulletFoodObj works toward.
    /// </summary>
    private void NewBulletFood(ProtoLib.GameUnit p)
    {
        UnitInfo u = m_Foodlist.Find(x => x.id == p.ID);
        if (u == null)
        {
            u = new UnitInfo();
            m_Foodlist.Add(u);
        }
        ProtoLib.BulletFood g = p as ProtoLib.BulletFood;
        if (g != null)
        {
            u.type = UnitType.food;
            u.id = p.ID;
            u.name = "bulletfood_" + u.id.ToString();
            u.modid = p.Class;
            u.skinid = 0;

            float x = share.CoodXS2C(p.x);
            float y = share.CoodZS2C(p.y);
            foreach (UnitInfo info in m_playerlist)
            {
                if (info != null)
                {
                    foreach (CellInfo cinfo in info.mCelllist)
                    {
                        if (cinfo != null && cinfo.id == g.CellID && cinfo.body != null && cinfo.body.modelMain != null)
                        {
                            x = cinfo.body.modelMain.position.x;
                            y = cinfo.body.modelMain.position.z;
                        }
                    }
                }
            }

            CellInfo c = new CellInfo(x, y);
            c.id = 1;
            c.parent = u;
            c.SetSpeed(0);
            u.mCelllist.Add(c);
            c.x = x;
            c.y = y;
            c.radius = p.Radius;
            c.gridid = GetGridId(c.x, c.y);

            CellInfo cell = u.mCelllist[0];
            if (cell != null && cell.gridid >= 0 && cell.gridid < mMapGrids.Length && mMapGrids[cell.gridid].m_Foodlist != null)
            {
                mMapGrids[cell.gridid].m_Foodlist.Add(cell);
            }

            BulletFoodObj obj = new BulletFoodObj();
            obj.m_nCellID = g.CellID;
            obj.m_nFoodID = g.ID;
            obj.m_vLastPosition = new Vector3(share.CoodXS2C(p.x), 0, share.CoodZS2C(p.y));
            m_BulletFoodlist.Add(obj);
        }
    }

    /// <summary>
    /// Removes an eaten food. Its bullet food tracker is ended and its cell leaves its bucket. If
    /// the eating cell carries a DJ_citie effect, the food is queued to be pulled to the eater
    /// instead of destroyed; otherwise it is destroyed now, with a sound when the eater is a
    /// controlled cell. Either way it leaves m_Foodlist.
    /// </summary>
    public void DelFood(int id, int cellid)
    {
        UnitInfo u = m_Foodlist.Find(x => x.id == id);
        if (u != null)
        {
            if (null != m_BulletFoodlist)
            {
                BulletFoodObj objTemp = m_BulletFoodlist.Find(x => x.m_nFoodID == id);
                if (objTemp != null)
                {
                    objTemp.End();
                    m_BulletFoodlist.Remove(objTemp);
                }
            }
            bool bCitie = true;
            CellInfo citiecell = null;
            if (u.mCelllist != null && u.mCelllist.Count > 0)
            {
                citiecell = u.mCelllist[0];
            }
            if (citiecell != null && citiecell.gridid >= 0 && citiecell.gridid < mMapGrids.Length && mMapGrids[citiecell.gridid].m_Foodlist != null)
            {
                mMapGrids[citiecell.gridid].m_Foodlist.Remove(citiecell);
            }
            foreach (UnitInfo info in m_playerlist)
            {
                foreach (CellInfo cinfo in info.mCelllist)
                {
                    if (cinfo.id == cellid && cinfo.body != null && cinfo.body.modelMain != null)
                    {
                        Transform model = cinfo.body.modelMain.Find("BattleListObject");
                        if(model != null)
                        {
                            for (int j = 0; j < model.childCount; ++j)
                            {
                                if (model.GetChild(j).gameObject.name.Contains("DJ_citie"))
                                {
                                    bCitie = false;
                                    DeleteFoodObj obj = new DeleteFoodObj();
                                    obj.m_foodInfo = citiecell;
                                    obj.m_playerInfo = cinfo;
                                    m_DeleteFoodByCitieList.Add(obj);
                                }                            
                            }
                        }
                        break;
                    }
                }
            }
            if (bCitie)
            {
                u.Destroy();
                if(controllerPlayer != null && controllerPlayer.mCelllist != null)
                {
                    CellInfo cell = controllerPlayer.mCelllist.Find(x => x.id == cellid);
                    if (cell != null)
                    {
                        AudioManager.AudioMgr.PlaySoundEffect("sound_003");
                    }
                }
            }
            m_Foodlist.Remove(u);
        }
    }

    /// <summary>
    /// Handles a pickup being taken or expiring. When a controlled cell took it, it becomes a new
    /// slot unless one already carries its id or it is an activity item (which goes to the activity
    /// UI), and it is destroyed with a sound. When another cell took it, it is destroyed. When
    /// cellid is 0, meaning nobody took it, it fades out through its disappear effect and
    /// updateBattleItemInfo removes it later.
    /// </summary>
    public void DelBattleItem(int id, int cellid)
    {
        BattleItemModelInfo u = m_BattleItemlist.Find(x => x.m_UnitInfo.id == id);
        if (u != null)
        {
            u.m_bDelete = true;
            if(u.m_UnitInfo == null)
            {
                return;
            }
            bool bUseItem = true;
            bool bItemSelf = false;
            if(controllerPlayer != null)
            {
                foreach (CellInfo info in controllerPlayer.mCelllist)
                {
                    if (info.id == cellid)
                    {
                        bItemSelf = true;
                        break;
                    }
                }

                if (null != m_BattleItemIDList && bItemSelf == true)
                {
                    bool bFind = false;
                    for (int i = 0; i < m_BattleItemIDList.Count; ++i)
                    {
                        if (m_BattleItemIDList[i] != null && m_BattleItemIDList[i].m_nUniqueID == u.m_UnitInfo.id)
                        {
                            bFind = true;
                            break;
                        }
                    }
                    // Checks the unique id so a repeated delete message cannot give the same
                    // pickup twice.
                    if (bFind == false && !IsBattleItemActivity(u.m_UnitInfo))
                    {
                        BattleItemInfo item = new BattleItemInfo();
                        item.m_nUniqueID = u.m_UnitInfo.id;
                        item.m_nItemID = u.m_UnitInfo.modid;
                        item.m_nItemUIPos = -1;
                        item.m_fItemActiveTime = 0;
                        item.m_bUse = false;

                        StateBattleMain.share.AddItem(u.m_UnitInfo.id, u.m_UnitInfo.modid);
                        m_BattleItemIDList.Add(item);
                    }

                    if(IsBattleItemActivity(u.m_UnitInfo))
                    {
                        StateBattleMain.share.AddActivityItem(u.m_UnitInfo.modid, true);
                    }
                }
            }
            if(bUseItem)
            {
                if (bItemSelf)
                {
                    u.m_UnitInfo.Destroy();
                    AudioManager.AudioMgr.PlaySoundEffect("sound_026");
                    m_BattleItemlist.Remove(u);
                }
                else
                {
                    if(cellid != 0)
                    {
                        u.m_UnitInfo.Destroy();
                        m_BattleItemlist.Remove(u);
                        return;
                    }
                    // The unpicked fade: the disappear effect starts, flashing is removed and
                    // every mesh goes to alpha 0, while the entry stays listed until its particles
                    // finish.
                    if (u.m_UnitInfo.mCelllist.Count > 0 && u.m_UnitInfo.mCelllist[0] != null && u.m_UnitInfo.mCelllist[0].body != null && cellid == 0)
                    {
                        GameObject go = GenericHelper.FindChildByName(u.m_UnitInfo.mCelllist[0].body.gameObject, "DJ_disappear", true);
                        if (go != null)
                        {
                            go.SetActive(true);
                        }
                        FlashModel fModel = u.m_UnitInfo.mCelllist[0].body.gameObject.GetComponent<FlashModel>();
                        if (fModel != null)
                        {
                            Destroy(fModel);
                        }
                        MeshRenderer[] m = u.m_UnitInfo.mCelllist[0].body.GetComponentsInChildren<MeshRenderer>(true);
                        if (m != null)
                        {
                            for (int i = 0; i < m.Length; ++i)
                            {
                                if (m[i] != null && m[i].material != null)
                                    m[i].material.color = new Color(m[i].material.color.r, m[i].material.color.g, m[i].material.color.b, 0.0f);
                            }
                        }
                    }
                    else
                    {
                        u.m_UnitInfo.Destroy();
                        m_BattleItemlist.Remove(u);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes a bullet. Ordinary bullets leave their bucket and are destroyed. Rockets not yet
    /// over are flagged to explode and kept, and the target's lock warning is cleared;
    /// updateRocketInfo destroys them once RocketObj asks for deletion.
    /// </summary>
    public void DelBullet(int id)
    {
        UnitInfo u = m_Bulletlist.Find(x => x.id == id);
        if (u != null)
        {
            bool bDel = true;

            if (u.modid != 999999)
            {
                CellInfo cell = u.mCelllist[0];
                if (cell != null && cell.gridid >= 0 && cell.gridid < mMapGrids.Length && mMapGrids[cell.gridid].m_Bulletlist != null)
                {
                    mMapGrids[cell.gridid].m_Bulletlist.Remove(cell);
                }
            }
            else
            {
                List<RocketObj> removerocketlist = new List<RocketObj>();
                for (int i = 0; i < m_RocketList.Count; ++i)
                {
                    RocketObj obj = m_RocketList[i];
                    if (obj != null && obj.m_nRocketID == id)
                    {
                        if (controllerPlayer.id == obj.m_nRocketTarget)
                        {
                            StateBattleMain.share.DisplayLockingUI(false);
                        }
                        if (obj.m_nRocketState == RocketObj.STATE.S_OVER)
                        {
                            continue;
                        }
                        obj.m_bBomp = true;
                        bDel = false;
                    }
                }
                for (int i = 0; i < removerocketlist.Count; ++i)
                {
                    m_RocketList.Remove(removerocketlist[i]);
                }
            }

            if(bDel)
            {
                m_Bulletlist.Remove(u);
                u.Destroy();
            }
        }
    }
    
    /// <summary>
    /// Registers or refreshes a joining player, adds team-mates in team battles, and applies the
    /// witch event model when that event is running. A spectator with nothing to view picks this
    /// player when it is the one named in the spectator data.
    /// </summary>
    public void OnPlayerEnter(byte[] bytes)
    {
        ProtoLib.S2CMsgPlayerEnter Msg = new ProtoLib.S2CMsgPlayerEnter();
        Msg.Deserialize(bytes);

        UnitInfo u = m_playerlist.Find(x => x.id == Msg.PlayerID);
        if (u == null)
        {
            u = new UnitInfo();
            m_playerlist.Add(u);
        }
        u.type = UnitType.player;
        u.id = Msg.PlayerID;
        u.name = Msg.Name;
        u.modid = Msg.Class;
        u.skinid = Msg.Skin;
        u.teamid = Msg.TeamID;
        if (m_nBattleType == BATTLE_TYPE.BT_TEAM && Msg.TeamID == mEnterGameData.TeamID && !TeammateID.Contains(Msg.PlayerID))
        {
            TeammateID.Add(Msg.PlayerID);
        }

        u.halo = Msg.Halo;
        u.trail = Msg.Trail;
        u.bullet = Msg.Bullet;

        CheckEventWithNewPlayer(u);

        if(m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            if (viewPlayer == null)
            {
                if (u.id == mSpectatorEnterGameData.PlayerID)
                {
                    mViewPlayer = u;
                }
            }
        }
    }

    /// <summary>
    /// Removes a leaving player. A unit with modid/10000 == 6 shows its disappear effect and
    /// shrinks out over the next seconds through mDeadOldAnimals; others are destroyed at once and
    /// leave the teammate list.
    /// </summary>
    public void OnPlayerExit(byte[] bytes)
    {
        ProtoLib.S2CMsgPlayerExit Msg = new ProtoLib.S2CMsgPlayerExit();
        Msg.Deserialize(bytes);

        UnitInfo u = m_playerlist.Find(x => x.id == Msg.PlayerID);
        if (u != null)
        {
            m_playerlist.Remove(u);
            if (u.modid / 10000 == 6)
            {
                // 远古神兽 的播放死亡效果
                DeadOldAnimal dold = new DeadOldAnimal();
                dold.animal = u;
                dold.time = 2;
                dold.otime = 1;
                u.mCelllist[0].Show();
                u.mCelllist[0].fx_disappear.SetActive(true);
                // The starting scale is saved so UpdateDeadOldAnimals can shrink it toward zero.
                dold.oscale = u.mCelllist[0].body.transform.localScale;
                mDeadOldAnimals.Add(dold);
            }
            else 
            {
                if (m_nBattleType == BATTLE_TYPE.BT_TEAM && u.teamid == mEnterGameData.TeamID && TeammateID.Contains(u.id))
                {
                    TeammateID.Remove(u.id);
                }
                u.Destroy();
            }
        }
    }

    /// <summary>
    /// Replaces the stored leaderboard with the message content and returns it.
    /// </summary>
    public List<ProtoLib.LeaderInfo> OnLeaderBoard(byte[] bytes)
    {
        ProtoLib.S2CMsgLeaderBoard Msg = new ProtoLib.S2CMsgLeaderBoard();
        Msg.Deserialize(bytes);
        leaderInfo = Msg.LeaderBoard;

        return leaderInfo;
    }

    public List<ProtoLib.TeamInfo> OnTeamBoard(byte[] bytes)
    {
        ProtoLib.S2CMsgTeamBoard Msg = new ProtoLib.S2CMsgTeamBoard();
        Msg.Deserialize(bytes);
        teamInfo = Msg.LeaderBoard;

        return teamInfo;
    }

    /// <summary>
    /// Ends the battle. It stores the result for BattleStatus, switches the UI to finished, hides
    /// the joypad and idles the camera. A spectator then closes the socket and leaves; a player
    /// stops moving, removes name labels and goes to the finish state.
    /// </summary>
    public void OnGameSettle(byte[] bytes)
    {
        ProtoLib.S2CMsgGameSettle s = new ProtoLib.S2CMsgGameSettle();
        s.Deserialize(bytes);
        BattleStatus.gamesettle = s;

        StateBattleMain.share.set_status(StateBattleMain.Status.Finish);
        if (BattleJoyPad.share != null)
        {
            BattleJoyPad.share.Hide();
        }
        BattleCamera.share.ToStateIdle();
        

        if(m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            closeGameSocket();
            StateBattleManager.share.ToNull();
            StateBattleManager.share.QuitBattle();
        }
        else
        {
            controllerPlayer.Stop();
            DestroyPlayerName();
            StateBattleMain.share.set_status(StateBattleMain.Status.Finish);
            StateBattleManager.share.ToBattleFinish();
        }
    }


    /// <summary>
    /// Spectator-only exit with the same teardown as a spectator settle; it returns immediately in
    /// any other mode.
    /// </summary>
    public void QuitViewBattle()
    {
        if (m_nBattleType != BATTLE_TYPE.BT_SPCTATOR)
        {
            return;
        }
        StateBattleMain.share.set_status(StateBattleMain.Status.Finish);
        if (BattleJoyPad.share != null)
        {
            BattleJoyPad.share.Hide();
        }
        BattleCamera.share.ToStateIdle();

        closeGameSocket();
        StateBattleManager.share.ToNull();
        StateBattleManager.share.QuitBattle();
    }


    /// <summary>
    /// Starts closing the socket and leaves the object cleanup to a coroutine that waits for the
    /// disconnect.
    /// </summary>
    private void closeGameSocket()
    {
        GameEntry.mSocketIO.socket.Close();

        StartCoroutine(closeSocket());
    }


    /// <summary>
    /// Yields one frame at a time until the socket reports it is disconnected, then destroys the
    /// socket, its component and its object, and clears both static references.
    /// </summary>
    IEnumerator closeSocket()
    {
        while (GameEntry.mSocketIO.socket.IsConnected)
        {
            yield return null;
        }

        GameObject obj = GameEntry.mSocketIO.gameObject;
        DestroyImmediate(GameEntry.mSocketIO.socket);
        DestroyImmediate(GameEntry.mSocketIO);
        DestroyImmediate(obj);
        GameSocketIO.share = null;
        GameEntry.mSocketIO = null;
    }


    /// <summary>
    /// Destroy takes effect after the frame, so the child collection does not change while this
    /// loop walks it.
    /// </summary>
    private void DestroyPlayerName()
    {
        Transform root = StateManager.share.gui_2d_root.transform;
        foreach(Transform child in root)
        {
            if(child.name.Contains("ui_playerName"))
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Team result: same teardown as a player settle, with the team result stored instead.
    /// </summary>
    public void OnTeamSettle(byte[] bytes)
    {
        ProtoLib.S2CMsgTeamSettle s = new ProtoLib.S2CMsgTeamSettle();
        s.Deserialize(bytes);
        BattleStatus.teamsettle = s;

        StateBattleMain.share.set_status(StateBattleMain.Status.Finish);
        if (BattleJoyPad.share != null)
        {
            BattleJoyPad.share.Hide();
        }
        controllerPlayer.Stop();
        BattleCamera.share.ToStateIdle();

        StateBattleManager.share.ToBattleFinish();
    }

    /// <summary>
    /// Applies a movement broadcast to known cells only; unknown players or cells are skipped. It
    /// takes control or respawns the own unit like OnUpdateNotify and snaps far-off drawn
    /// positions. Cells of the controlled unit are left to local prediction and not synced.
    /// </summary>
    public void OnMoveRtn(byte[] bytes)
    {
        ProtoLib.S2CMsgMoveRtn Msg = new ProtoLib.S2CMsgMoveRtn();
        Msg.Deserialize(bytes);

        for (int i = 0; i < Msg.cells.Count; i++)
        {
            ProtoLib.MoveCell cell = Msg.cells[i];
            // NaN check as in OnUpdateNotify: a direction that is not equal to itself is skipped.
            bool diff = cell.Direction == cell.Direction;
            if (!diff)
            {
                Debug.LogError("Server have a divid 0 error! skip update.");
                continue;
            }

            UnitInfo pPlayer = m_playerlist.Find(x => x.id == cell.PlayerID);
            if (pPlayer == null)
            {
                continue;
            }
            float x = share.CoodXS2C(cell.x);
            float y = share.CoodZS2C(cell.y);
            CellInfo c = pPlayer.mCelllist.Find(xx => xx.id == cell.ID);
            if (c == null)
            {
                continue;
            }
            c.x = x;
            c.y = y;
            c.direction = cell.Direction;
            c.SetSpeed(cell.Speed);
            AdjustCellPosition(pPlayer);

            x = c.x;
            y = c.y;

            if (m_nBattleType != BATTLE_TYPE.BT_SPCTATOR && pPlayer.id == mEnterGameData.PlayerID)
            {
                if (mControlledPlayer == null)
                {
                    SetControlledPlayer(pPlayer);
                    if (c.body == null)
                    {
                        NewPlayer(c, true);
                        c.body.PlayFxBirth();
                        c.body.PlayRelive();
                        controllerPlayer.ServerControl = true;
                    }
                    StateBattleManager.share.ContinueInitForBattle();
                    if (BattleJoyPad.share != null)
                    {
                        BattleJoyPad.share.m_bReverse = false;
                        BattleJoyPad.share.m_bCanController = true;
                    }
                    controllerPlayer.mCelllist[0].fSpeedRate = 1.0f;

                    StateBattleMain.share.SetItemBtnFreeze(false);
                }
                else if (mControlledPlayer.mCelllist.Count == 1 && c.body == null)
                {
                    NewPlayer(c, true);
                    c.body.PlayRelive();
                    controllerPlayer.ServerControl = true;
                    BattleCamera.share.ToStateMain();
                    if (BattleJoyPad.share != null)
                    {
                        BattleJoyPad.share.m_bReverse = false;
                        BattleJoyPad.share.m_bCanController = true;
                    }
                    controllerPlayer.mCelllist[0].fSpeedRate = 1.0f;

                    StateBattleMain.share.SetItemBtnFreeze(false);
                }
            }

            if (c.IsHide())
            {
                c.Show();
                c.SetRealposImmediate(c.x, c.y);
            }
            // Same 10-unit snap rule as in OnUpdateNotify.
            if (((c.realpos.x - c.x) * (c.realpos.x - c.x)) + ((c.realpos.z - c.y) * (c.realpos.z - c.y)) > 100)
            {
                c.SetRealposImmediate(c.x, c.y);
            }
            if (pPlayer == controllerPlayer)
            {
                continue;
            }
            c.SyncPos();
        }
    }
    
    /// <summary>
    /// Destroys the own cells' bodies and moves the own model id to a fixed partner class; classes
    /// not listed keep their model id.
    /// </summary>
    public void ChangeSelfModel()
    {
        if(controllerPlayer == null)
        {
            return;
        }
        for (int i = 0; i < controllerPlayer.mCelllist.Count; i++)
        {
            controllerPlayer.mCelllist[i].Destroy();
        }

        switch ((ProtoLib.ENUM_MODEL_CLASS)controllerPlayer.modid)
        {
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERBIRD:
                controllerPlayer.modid = 10002;
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERCHICKEN:
                controllerPlayer.modid = 10004;
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERLION:
                controllerPlayer.modid = 10001;
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERPANDA:
                controllerPlayer.modid = 10003;
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERKNIGHT:
                controllerPlayer.modid = 10005;
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERDEVIL:
                controllerPlayer.modid = 10006;
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERGHOST:
                controllerPlayer.modid = 10007;
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERNATIVE:
                controllerPlayer.modid = 10008;
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERDUSTPAN:
                controllerPlayer.modid = 10009;
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERFROG:
                controllerPlayer.modid = 10010;
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_PLAYERSKULL:
                controllerPlayer.modid = 10000;
                break;
        }
    }

    /// <summary>
    /// Shows a face icon over nearby units for the player: for each unit with a body within
    /// distance of the own first cell, it finds the closest pair of own and other cells and
    /// compares their masses. Own cells and, in team battles, team-mates are skipped, and each unit
    /// is handled once.
    /// </summary>
    public void UpdateEatIcon(float distance)
    {
        if(m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            return;
        }
        if(controllerPlayer.mCelllist.Count <= 0)
        {
            return;
        }
        CellInfo info = controllerPlayer.mCelllist[0];
        if(info.body == null)
        {
            return;
        }
        Dictionary<UnitInfo, BattlePlayer> infodic = new Dictionary<UnitInfo, BattlePlayer>();
        Collider[] colliders = Physics.OverlapSphere(info.body.transform.position, distance, (1 << characterLayer));
        foreach (Collider c in colliders)
        {
            BattlePlayer pBattle = c.GetComponent<BattlePlayer>();
            if (pBattle && infodic.ContainsKey(pBattle.mCellData.parent) == false)
            {
                if(controllerPlayer.mCelllist.Contains(pBattle.mCellData))
                {
                    continue;
                }
                if (m_nBattleType == BATTLE_TYPE.BT_TEAM && TeammateID.Contains(pBattle.mCellData.parent.id))
                {
                    continue;
                }

                BattlePlayer master = null;
                BattlePlayer slave = null;
                // 9999 is the starting minimum, so the first measured pair always replaces it.
                float fdis = 9999.0f;
                foreach(CellInfo cinfo1 in controllerPlayer.mCelllist)
                {
                    if (pBattle.mCellData.parent != null)
                    {
                        foreach (CellInfo cinfo2 in pBattle.mCellData.parent.mCelllist)
                        {
                            if (cinfo1.body != null && cinfo2.body != null)
                            {
                                float fdis1 = Vector3.Distance(cinfo1.body.transform.position, cinfo2.body.transform.position);
                                if (fdis1 < fdis)
                                {
                                    fdis = fdis1;
                                    master = cinfo1.body;
                                    slave = cinfo2.body;
                                }
                            }
                        }
                    }
                    else if (cinfo1.body != null && pBattle.mCellData.body != null)
                    {
                        float fdis1 = Vector3.Distance(cinfo1.body.transform.position, pBattle.mCellData.body.transform.position);
                        if (fdis1 < fdis)
                        {
                            fdis = fdis1;
                            master = cinfo1.body;
                            slave = pBattle.mCellData.body;
                        }
                    }
                }
                if(!infodic.ContainsKey(pBattle.mCellData.parent))
                {
                    infodic.Add(pBattle.mCellData.parent, slave);
                }
                foreach (CellInfo cinfo in pBattle.mCellData.parent.mCelllist)
                {
                    if (cinfo.body != null && cinfo.body.NameObj)
                    {
                        UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(cinfo.body.NameObj, "Sprite", true);
                        // Units with modid/10000 == 6 never show an icon.
                        if (cinfo.parent.modid / 10000 == 6)
                        {
                            sprite.gameObject.SetActive(false);
                        }
                        else
                        {
                            // The 1.1 margin decides: own 10 against 12 gives 11 < 12, so "hate"
                            // (only when own mass is above 0.5); own 12 against 10 gives 12 > 11,
                            // so "smile"; anything in between hides the icon.
                            if (master.mCellData.mass * 1.1f < slave.mCellData.mass)
                            {
                                if (master.mCellData.mass > 0.5f)
                                {
                                    sprite.spriteName = "hate";
                                    sprite.gameObject.SetActive(true);
                                }
                            }
                            else if (master.mCellData.mass > slave.mCellData.mass * 1.1f)
                            {
                                sprite.spriteName = "smile";
                                sprite.gameObject.SetActive(true);
                            }
                            else
                            {
                                sprite.gameObject.SetActive(false);
                            }

                            // During the witch event the icon is hidden again right after being
                            // set.
                            CheckEventEatIcon(sprite.gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds at most one food or bullet body per call, near the viewed player. The search goes
    /// through that player's bucket (bullets built at once, food through the delayed coroutine),
    /// then the surrounding 5x5 buckets, then rockets. Bodies already built or being built are
    /// skipped, and so are pickups, which OnUpdate builds.
    /// </summary>
    public void UpdateFoodAndBullet()
    {
        if (viewPlayer == null || viewPlayer.mCelllist.Count == 0)
        {
            return;
        }
        CellInfo c = viewPlayer.mCelllist[0];
        if (c.body == null)
        {
            return;
        }

        int gid = GetGridId(c.x, c.y);

        int n = 0;
        int max = 1;
        foreach (CellInfo p in mMapGrids[gid].m_Bulletlist)
        {
            if (p.body != null || p.bodyCreated == true)
            {
                continue;
            }
            if (n >= max)
            {
                break;
            }

            CreateBattlePlayerImp(p);
            n += 1;
        }

        if (n < max)
        {
            foreach (CellInfo p in mMapGrids[gid].m_Foodlist)
            {
                if (p.body != null || p.bodyCreated == true || IsBattleItem(p.parent))
                {
                    continue;
                }
                if (n >= max)
                {
                    break;
                }
                StartCoroutine(CreateBattlePlayer(p));
                n += 1;
            }
        }

        if (n < max)
        {
            bool needBreak = false;
            for (int i = -2; i <= 2; ++i)
            {
                for (int j = -2; j <= 2; ++j)
                {
                    int gid2 = GetGridId(gid, j, i);
                    // Neighbour ids outside the grid are skipped, so edge buckets near the border
                    // are handled safely.
                    if (gid2 < 0 || gid2 >= totalMapGrids)
                    {
                        continue;
                    }
                    if (gid2 == gid)
                    {
                        continue;
                    }

                    foreach (CellInfo p in mMapGrids[gid2].m_Bulletlist)
                    {
                        if (p.body != null || p.bodyCreated == true)
                        {
                            continue;
                        }
                        if (n >= max)
                        {
                            needBreak = true;
                            break;
                        }
                        CreateBattlePlayerImp(p);
                        n += 1;
                    }
                    if (needBreak)
                    {
                        break;
                    }

                    foreach (CellInfo p in mMapGrids[gid2].m_Foodlist)
                    {
                        if (p.body != null || p.bodyCreated == true || IsBattleItem(p.parent))
                        {
                            continue;
                        }
                        if (n >= max)
                        {
                            needBreak = true;
                            break;
                        }
                        StartCoroutine(CreateBattlePlayer(p));
                        n += 1;
                    }
                    if (needBreak)
                    {
                        break;
                    }
                }
                if (needBreak)
                {
                    break;
                }
            }
        }

        foreach (UnitInfo info in m_Bulletlist)
        {
            if (info == null || info.modid != 999999)
            {
                continue;
            }
            foreach (CellInfo p in info.mCelllist)
            {
                // Rockets share the same budget, so they are built only when nothing nearer used
                // it this call.
                if (p.body == null && p.bodyCreated == false && info.modid == 999999 && n < max)
                {
                    StartCoroutine(CreateBattlePlayer(p));
                    n += 1;
                }
            }
        }
    }

    /// <summary>
    /// Marks the cell before waiting so it is not scheduled twice. After 0.1 s it builds the body
    /// only if the cell's unit is still registered (for players, only if the cell is still in the
    /// unit), because the unit may have been removed meanwhile.
    /// </summary>
    IEnumerator CreateBattlePlayer(CellInfo ci)
    {
        ci.bodyCreated = true;
        yield return new WaitForSeconds(0.1f);
        if (ci.parent.type == UnitType.food)
        {
            UnitInfo info = m_Foodlist.Find(x => x.id == ci.parent.id);
            if (info != null)
            {
                CreateBattlePlayerImp(ci);
            }
            else
            {
                BattleItemModelInfo pItemInfo = m_BattleItemlist.Find(x => x.m_UnitInfo.id == ci.parent.id);
                if (pItemInfo != null && pItemInfo.m_UnitInfo != null)
                {
                    info = pItemInfo.m_UnitInfo;
                    CreateBattlePlayerImp(ci);
                }
            }
        }
        else if (ci.parent.type == UnitType.player)
        {
            bool bFind = false;
            UnitInfo info = m_playerlist.Find(x => x.id == ci.parent.id);
            if (info != null)
            {
                for (int i = 0; i < info.mCelllist.Count; ++i)
                {
                    if (info.mCelllist[i].id == ci.id)
                    {
                        bFind = true;
                        break;
                    }
                }
            }
            if (bFind)
            {
                CreateBattlePlayerImp(ci);
            }
        }
        else if (ci.parent.type == UnitType.bullet)
        {
            UnitInfo info = m_Bulletlist.Find(x => x.id == ci.parent.id);
            if (info != null)
            {
                CreateBattlePlayerImp(ci);
            }
        }
        else
        {
            CreateBattlePlayerImp(ci);
        }
    }

    /// <summary>
    /// Builds the body and, for players, attaches the halo ring, direction arrow, trail, eat
    /// effect, birth and divide effects, plus appear and disappear effects for modid/10000 == 6. It
    /// scales the body by radius / base radius, adds the BattleListObject holder for item effects
    /// and copies cell 0's item effects onto later split pieces. Frozen units get their freeze
    /// object.
    /// </summary>
    private void CreateBattlePlayerImp(CellInfo ci)
    {
        if (ci.parent.type == UnitType.trap)
        {
            ci.body = BattlePlayer.Create<BattleTrip>(ci);
        }
        else
        {

            ci.body = BattlePlayer.Create<BattlePlayer>(ci);
        }

        ci.body.ToStateIdle();

        if (ci.parent.type == UnitType.player)
        {
            //add halo
            string path = "Effects/ring_green";
            ItemConfig cfg = ConfigInfoManager.CfgInfoMgr.GetItemConfig(ci.parent.halo);
            if (cfg != null)
            {
                path = "Effects/" + cfg.Effect;
            }
            // The effect name is the part after "Effects/": "Effects/ring_green" gives
            // "ring_green", whose "ring_green_" prefix picks the particles whose sizes are
            // recorded.
            string[] tmps = path.Split('/');
            ci.ring_name = tmps[1];
            
            GameObject prefab = null;
            if (!m_ModelDictionary.TryGetValue(path, out prefab))
            {
                prefab = ResManager.LoadNGUIRes(path);
                if (prefab != null)
                {
                    m_ModelDictionary.Add(path, prefab);
                }
            }
            if(ci.body != null)
            {
                GameObject go = NGUITools.AddChild(ci.body.modelMain.gameObject, prefab);
                go.SetActive(true);
                ci.fx_ring = go;
                GetParticleStartSize(go, ci.ring_name + "_", ci.fx_ringstartsize, ci.fx_ringradiussize, ci.fx_ringspeedsize);
            }

            prefab = null;
            if (!m_ModelDictionary.TryGetValue("Effects/arrow", out prefab))
            {
                prefab = ResManager.LoadNGUIRes("Effects/arrow");
                if (prefab != null)
                {
                    m_ModelDictionary.Add("Effects/arrow", prefab);
                }
            }
            GameObject g = NGUITools.AddChild(ci.body.modelMain.gameObject, prefab);
            g.SetActive(false);
            ci.mArrow = g;

            //add trail
            string trail = string.Empty;
            string modid = ci.body.modelMain.gameObject.name;
            trail = "Effects/move_smoke";
            ItemConfig trailCfg = ConfigInfoManager.CfgInfoMgr.GetItemConfig(ci.parent.trail);
            if (trailCfg != null)
                trail = "Effects/" + trailCfg.Effect;
            prefab = null;
            if (!m_ModelDictionary.TryGetValue(trail, out prefab))
            {
                prefab = ResManager.LoadNGUIRes(trail);
                if (prefab != null)
                {
                    m_ModelDictionary.Add(trail, prefab);
                }
            }
            g = NGUITools.AddChild(ci.body.modelMain.gameObject, prefab);
            g.SetActive(false);
            ci.fx_smoke = g;

            string[] tmps1 = trail.Split('/');
            ci.smoke_name = tmps1[1];
            GetParticleStartSize(g, ci.smoke_name + "_", ci.fx_smokestartsize, ci.fx_smokeradiussize, ci.fx_smokespeedsize);

            string eat = string.Empty;
            eat = "Effects/eat";
            prefab = null;
            if (!m_ModelDictionary.TryGetValue(eat, out prefab))
            {
                prefab = ResManager.LoadNGUIRes(eat);
                if (prefab != null)
                {
                    m_ModelDictionary.Add(eat, prefab);
                }
            }
            g = NGUITools.AddChild(ci.body.modelMain.gameObject, prefab);
            g.SetActive(false);
            ci.fx_eat = g;
            string[] tmps2 = eat.Split('/');
            ci.eat_name = tmps2[1];
            GetParticleStartSize(g, ci.eat_name + "_", ci.fx_eatstartsize, ci.fx_eatradiussize, ci.fx_eatspeedsize);

            if (ci.parent.modid / 10000 == 6)
            {
                string appear = "Effects/mystery_appear";
                prefab = null;
                if (!m_ModelDictionary.TryGetValue(appear, out prefab))
                {
                    prefab = ResManager.LoadNGUIRes(appear);
                    if (prefab != null)
                    {
                        m_ModelDictionary.Add(appear, prefab);
                    }
                }
                g = NGUITools.AddChild(ci.body.modelMain.gameObject, prefab);
                g.SetActive(false);
                // Toggled off and on so the appear effect starts playing from the beginning.
                g.SetActive(true);
                ci.fx_appear = g;

                // 死亡特效
                string disappear = "Effects/mystery_disappear";
                prefab = null;
                if (!m_ModelDictionary.TryGetValue(disappear, out prefab))
                {
                    prefab = ResManager.LoadNGUIRes(disappear);
                    if (prefab != null)
                    {
                        m_ModelDictionary.Add(disappear, prefab);
                    }
                }
                g = NGUITools.AddChild(ci.body.modelMain.gameObject, prefab);
                g.SetActive(false);
                ci.fx_disappear = g;
            }

            if (modid.Contains("fighter"))
            {
                ci.wing_name = "wing";
                GetParticleStartSize(ci.body.modelMain.gameObject, ci.wing_name + "_", ci.fx_wingstartsize, ci.fx_wingradiussize, ci.fx_wingspeedsize);
            }

            prefab = null;
            if (!m_ModelDictionary.TryGetValue("Effects/relive", out prefab))
            {
                prefab = ResManager.LoadNGUIRes("Effects/relive");
                if (prefab != null)
                {
                    m_ModelDictionary.Add("Effects/relive", prefab);
                }
            }
            g = NGUITools.AddChild(ci.body.modelMain.gameObject, prefab);
            g.SetActive(false);
            ci.fx_birth = g;

            prefab = null;
            if (!m_ModelDictionary.TryGetValue("Effects/divide_player", out prefab))
            {
                prefab = ResManager.LoadNGUIRes("Effects/divide_player");
                if (prefab != null)
                {
                    m_ModelDictionary.Add("Effects/divide_player", prefab);
                }
            }
            g = NGUITools.AddChild(ci.body.modelMain.gameObject, prefab);
            g.SetActive(false);
            ci.fx_playerDivide = g;

            // Scaled immediately, and oldradius is recorded so OnUpdate only rescales when the
            // radius changes again.
            float s = ci.radius / share.playerbaseradius;
            ci.body.ScaleImm(s);
            ci.oldradius = ci.radius;

            if ((object)ci.parent == (object)controllerPlayer
                && BattleJoyPad.share != null && !BattleJoyPad.share.IsHide())
            {
                controllerPlayer.ShowArrow();
            }

            GameObject objListObj = new GameObject();
            objListObj.transform.parent = ci.body.modelMain;
            objListObj.name = "BattleListObject";
            objListObj.transform.localPosition = Vector3.zero;
            objListObj.transform.localEulerAngles = Vector3.zero;
            objListObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // A split piece inherits the item effects currently on cell 0, scaled to its own body:
            // local scale 1.3 gives ratio 1.
            if (ci.parent.mCelllist[0] != null && (object)ci != (object)ci.parent.mCelllist[0] && ci.parent.mCelllist[0].body != null)
            {
                Transform model = ci.parent.mCelllist[0].body.modelMain.Find("BattleListObject");
                for (int i = 0; i < model.childCount; ++i)
                {
                    GameObject obj = model.GetChild(i).gameObject;
                    if (obj != null)
                    {
                        String objname = obj.name;
                        prefab = null;
                        if (!m_ModelDictionary.TryGetValue("Effects/" + objname, out prefab))
                        {
                            prefab = ResManager.LoadNGUIRes("Effects/" + objname);
                            if (prefab != null)
                            {
                                m_ModelDictionary.Add("Effects/" + objname, prefab);
                            }
                        }
                        GameObject gameObj = NGUITools.AddChild(objListObj, prefab);
                        gameObj.name = objname;
                        gameObj.SetActive(true);
                        float fx = ci.body.modelMain.localScale.x;
                        float fratio = fx / 1.3f;
                        ParticleSystem[] ps = gameObj.GetComponentsInChildren<ParticleSystem>(true);
                        if (ps != null)
                        {
                            for (int j = 0; j < ps.Length; ++j)
                            {
                                if (ps[j] != null)
                                {
                                    ps[j].startSize *= fratio;
                                    ParticleSystem.ShapeModule shape = ps[j].shape;
                                    shape.radius *= fratio;
                                }

                            }
                        }
                    }
                }
            }
        }

        if (ci.parent != null && ci.parent.m_bFreeze)
        {
            ci.body.initFreezeObj();
        }

        //avoid memory leak
        if (ci.m_bDestroy)
        {
            UnityEngine.Object.Destroy(ci.body);
        }
    }

    /// <summary>
    /// Records the original start size of the object's particle system, its shape radius when the
    /// name contains prefix+"radius", and its start speed when it contains prefix+"speed". It then
    /// recurses into descendants whose names contain the prefix and for which
    /// BattlePlayer.HasMatchingAncestor returns false. The lists are filled in that traversal
    /// order.
    /// </summary>
    private void GetParticleStartSize(GameObject go, string prefix_particale, List<float> startsizelist, List<float> radiussizelist, List<float> speedsizelist)
    {
        Transform[] ts = go.transform.GetComponentsInChildren<Transform>(true);
        if (ts == null)
            return;

        var particle = go.GetComponent<ParticleSystem>();
        if (particle != null)
        {
            startsizelist.Add(particle.startSize);
            if (go.transform.name.Contains(prefix_particale + "radius"))
                radiussizelist.Add(particle.shape.radius);

            if (go.transform.name.Contains(prefix_particale + "speed"))
                speedsizelist.Add(particle.startSpeed);
        }
        for (int i = 0; i < ts.Length; ++i)
        {
            Transform t = ts[i];
            if (t.name.Contains(prefix_particale) && t.name != go.name && !BattlePlayer.HasMatchingAncestor(t, go.transform, prefix_particale))
            {
                GetParticleStartSize(t.gameObject, prefix_particale, startsizelist, radiussizelist, speedsizelist);
            }
        }
    }

    /// <summary>
    /// Clears the singleton reference only; objects and lists are left for DestroyAllAssets.
    /// </summary>
    public void DestroyMe()
    {
        mShare = null;
    }

    /// <summary>
    /// Tears down a battle: indicators, every unit and pending effect object, then all lists, and
    /// finally the host object. The static model cache and the static enter data are not cleared
    /// here.
    /// </summary>
    public void DestroyAllAssets()
    {
        foreach (ScreenFollowPlayerMove info in m_ScreenFollowPlayerMoveList.Values)
        {
            if(null != info)
            {
                Destroy(info.gameObject);
            }
        }
        m_ScreenFollowPlayerMoveList.Clear();

        foreach (UnitInfo info in m_playerlist)
        {
            if(info != null)
            {
                info.Destroy();
            }
        }
        foreach (UnitInfo info in m_Viruslist)
        {
            if(info != null)
            {
                info.Destroy();
            }
        }
        foreach (UnitInfo info in m_Foodlist)
        {
            if(info != null)
            {
                info.Destroy();
            }
        }
        foreach (UnitInfo info in m_Bulletlist)
        {
            if(info != null)
            {
                info.Destroy();
            }
        }
        foreach(BattleItemModelInfo info in m_BattleItemlist)
        {
            if(info != null && info.m_UnitInfo != null)
            {
                info.m_UnitInfo.Destroy();
            }
        }
        foreach(CellInfo info in m_BattleDeleteCellInfoList)
        {
            if (info != null && info.parent != null)
            {
                info.parent.Destroy();
            }
        }
        foreach(DeleteFoodObj obj in m_DeleteFoodByCitieList)
        {
            if (obj != null && obj.m_foodInfo != null && obj.m_foodInfo.parent != null)
            {
                obj.m_foodInfo.parent.Destroy();
            }
        }
        foreach(CellInfo obj in m_BattleDeleteCellInfoList)
        {
            if(obj != null && obj.parent != null)
            {
                obj.parent.Destroy();
            }
        }
        foreach(BallParicleObject obj in m_BallParticleList)
        {
            if(obj != null && obj.m_objBallParticle != null)
            {
                Destroy(obj.m_objBallParticle);
            }
        }
        foreach (DeadPlayer info in deadplayerlist)
        {
            if(info != null && info.cell != null && info.cell.parent != null)
            {
                info.cell.parent.Destroy();
            }
        }

        m_playerlist.Clear();
        m_Viruslist.Clear();
        m_Foodlist.Clear();
        m_Bulletlist.Clear();
        m_BattleItemlist.Clear();
        TeammateID.Clear();
        m_BattleItemIDList.Clear();
        m_OtherPlayerList.Clear();
        m_DeleteFoodByCitieList.Clear();
        m_BattleItemMushroomList.Clear();
        m_BattleItemWaterPlostionList.Clear();
        m_RocketList.Clear();
        m_BattleDeleteCellInfoList.Clear();
        m_BulletFoodlist.Clear();
        m_BallParticleList.Clear();
        deadplayerlist.Clear();

        Destroy(get_gameobject);
    }

    /// <summary>
    /// Prefab cache shared by all instances and filled lazily by key ("Effects/..." paths or model
    /// keys); nothing in this class clears it.
    /// </summary>
    public static Dictionary<string, GameObject> m_ModelDictionary = new Dictionary<string, GameObject>();

    /// <summary>
    /// Maps a model id to a prefab path. Food, bullet and trap classes have fixed names. Otherwise
    /// modid/10000 of 1 or 6 asks the pet config, ids 40000 to 79999 use the prop config, 999999
    /// uses the rocket trail, and any other id is looked up in the item config. An empty result is
    /// logged as an error and returned as is.
    /// </summary>
    public string GetModelName(int modid)
    {
        string modelname = string.Empty;

        switch ((ProtoLib.ENUM_MODEL_CLASS)modid)
        {
            //food
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_FOOD_1:
                modelname = "Effects/energyball_orange";
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_FOOD_2:
                modelname = "Effects/energyball_blue";
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_FOOD_3:
                modelname = "Effects/energyball_purple";
                break;

            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_BULLET_FOOD:
                modelname = "Effects/ball_star";
                break;

            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_BULLET:
                modelname = "Effects/emissionball";
                break;

            //virus
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_1:
                modelname = "trip_01";
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_2:
                modelname = "trip_02";
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_5:
                modelname = "trip_05";
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_6:
                modelname = "trip_06";
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_7:
                modelname = "trip_03";
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_8:
                modelname = "trip_04";
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_9:
                modelname = "trip_07";
                break;
            case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_VIRUS_10:
                modelname = "trip_08";
                break;
            default:
                if (modid / 10000 == 1 || modid / 10000 == 6)
                {
                    modelname = ConfigInfoManager.CfgInfoMgr.GetPetModelName(modid);
                }
                else if(modid / 40000 == 1)
                {
                    modelname = "Effects/" + ConfigInfoManager.CfgInfoMgr.m_PropInfo[modid].model;
                }
                else if (modid == 999999)
                {
                    modelname = "Effects/DJ_fenliefeidan_trail";
                }
                else if(ConfigInfoManager.CfgInfoMgr.m_ItemInfo.ContainsKey(modid))
                {
                    modelname = "Effects/" + ConfigInfoManager.CfgInfoMgr.m_ItemInfo[modid].Effect;
                }
                break;
        }

        if (modelname == string.Empty)
        {
            Debug.LogError("Model " + modid + " not found!");
        }

        return modelname;
    }

    /// <summary>
    /// Keeps off-screen follow indicators. In person, rank and match battles it tracks the nearest
    /// unit with modid/10000 == 6, refreshing existing indicators and removing those whose target
    /// is gone or inactive, or adding the nearest one when there are none. In other non-item,
    /// non-spectator modes it keeps one indicator per team-mate.
    /// </summary>
    private void OnPlayerArrowUpdate()
    {
        if (m_nBattleType == BATTLE_TYPE.BT_PERSON || m_nBattleType == BATTLE_TYPE.BT_RANK || m_nBattleType == BATTLE_TYPE.BT_MATCH)
        {
            int FollowPlayerid = 0;
            float mCameraDis = 9999.0f;
            UnitInfo p = m_playerlist.Find(x => x.id == mEnterGameData.PlayerID);
            if (p == null)
                return;

            BattlePlayer bp = p.mCelllist.Count > 0 ? p.mCelllist[0].body : null;
            if (bp != null)
            {
                for (int i = 0; i < m_playerlist.Count; i++)
                {
                    p = m_playerlist[i];
                    if (null == p)
                    {
                        continue;
                    }
                    else if (p.modid / 10000 == 6)
                    {
                        
                        BattlePlayer fp = p.mCelllist.Count > 0 ? p.mCelllist[0].body : null;
                        if (fp != null)
                        {
                            float pdis = Vector3.Distance(bp.transform.position, fp.transform.position);
                            if (pdis < mCameraDis)
                            {
                                mCameraDis = pdis;
                                FollowPlayerid = p.id;
                            }
                        }
                    }
                }

                List<int> delIDList = new List<int>();
                if (m_ScreenFollowPlayerMoveList.Count > 0)
                {
                    foreach (int key in m_ScreenFollowPlayerMoveList.Keys)
                    {
                        ScreenFollowPlayerMove value = m_ScreenFollowPlayerMoveList[key];
                        // Entries are only updated here, never added for an existing key, so the
                        // loop does not change the dictionary while enumerating its keys; removals
                        // wait until after it.
                        bool boo = updateEventPlayer(key);
                        if (!boo)
                        {
                            delIDList.Add(key);
                        }
                    }
                    for (int i = 0; i < delIDList.Count; ++i)
                    {
                        Destroy(m_ScreenFollowPlayerMoveList[delIDList[i]].gameObject);
                        m_ScreenFollowPlayerMoveList[delIDList[i]] = null;
                        m_ScreenFollowPlayerMoveList.Remove(delIDList[i]);
                    }
                }
                else if (FollowPlayerid != 0)
                {
                    addEventPlayer(FollowPlayerid);
                }
            }
        }
        else if (m_nBattleType != BATTLE_TYPE.BT_ITEM && m_nBattleType != BATTLE_TYPE.BT_SPCTATOR && TeammateID != null && TeammateID.Count > 0)
        {
            // Existing team indicators are repaired only when their objects are inactive; a count
            // mismatch rebuilds the missing ones.
            if (m_ScreenFollowPlayerMoveList.Count == TeammateID.Count)
            {
                foreach (KeyValuePair<int, ScreenFollowPlayerMove> data in m_ScreenFollowPlayerMoveList)
                {
                    if (data.Value != null && data.Value.IsFollowPlayerActive() && data.Value.IsSelfPlayerActive())
                    {

                    }
                    else
                    {
                        updateSelfAndTeamPlayer(data.Key);
                    }
                }
            }
            else
            {
                addAllTeamPlayer();
            }
        }
    }

    /// <summary>
    /// Points an existing indicator at the current own and team-mate bodies, or creates it when
    /// missing; it does nothing when either unit or body is absent.
    /// </summary>
    private void updateSelfAndTeamPlayer(int nPlayerID)
    {
        if(m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            return;
        }
        UnitInfo p = m_playerlist.Find(x => x.id == mEnterGameData.PlayerID);
        if (p == null)
        {
            return;
        }
        else
        {
            UnitInfo p1 = m_playerlist.Find(x => x.id == nPlayerID);
            if (p1 == null)
                return;

            BattlePlayer bp = p.mCelllist.Count > 0 ? p.mCelllist[0].body : null;
            if (bp != null)
            {
                BattlePlayer fp = p1.mCelllist.Count > 0 ? p1.mCelllist[0].body : null;
                if (fp != null)
                {
                    ScreenFollowPlayerMove info = null;
                    if (m_ScreenFollowPlayerMoveList.TryGetValue(nPlayerID, out info))
                    {
                        info.m_objself = bp.gameObject;
                        info.m_objFollowPlayer = fp.gameObject;
                    }
                    else
                    {
                        GameObject prefab = null;
                        if (!m_ModelDictionary.TryGetValue("prefabs/ScreenFollowPlayerMove", out prefab))
                        {
                            prefab = ResManager.LoadRes<GameObject>("prefabs/ScreenFollowPlayerMove");
                            if (prefab != null)
                            {
                                m_ModelDictionary.Add("prefabs/ScreenFollowPlayerMove", prefab);
                            }
                        }
                        GameObject g = NGUITools.AddChild(gameObject, prefab);
                        g.name = "ScreenFollowPlayerMove" + nPlayerID.ToString();
                        g.GetComponent<ScreenFollowPlayerMove>().m_objself = bp.gameObject;
                        g.GetComponent<ScreenFollowPlayerMove>().m_objFollowPlayer = fp.gameObject;
                        m_ScreenFollowPlayerMoveList.Add(nPlayerID, g.GetComponent<ScreenFollowPlayerMove>());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates an indicator for each team-mate that lacks one, skipping this character's own id,
    /// and only once the own body exists.
    /// </summary>
    private void addAllTeamPlayer()
    {
        if(m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            return;
        }
        UnitInfo p = m_playerlist.Find(x => x.id == mEnterGameData.PlayerID);
        if (p == null)
        {
            return;
        }

        BattlePlayer bp = p.mCelllist.Count > 0 ? p.mCelllist[0].body : null;
        if (bp != null && m_nBattleType == BATTLE_TYPE.BT_TEAM && TeammateID != null && TeammateID.Count > 0)
        {
            foreach (var ID in TeammateID)
            {
                if (ID == BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID)
                {
                    continue;
                }
                if (!m_ScreenFollowPlayerMoveList.ContainsKey(ID))
                {
                    UnitInfo p1 = m_playerlist.Find(x => x.id == ID);
                    if (p1 == null)
                        continue;

                    BattlePlayer fp = p1.mCelllist.Count > 0 ? p1.mCelllist[0].body : null;
                    if (fp != null)
                    {
                        GameObject prefab = null;
                        if (!m_ModelDictionary.TryGetValue("prefabs/ScreenFollowPlayerMove", out prefab))
                        {
                            prefab = ResManager.LoadRes<GameObject>("prefabs/ScreenFollowPlayerMove");
                            if (prefab != null)
                            {
                                m_ModelDictionary.Add("prefabs/ScreenFollowPlayerMove", prefab);
                            }
                        }
                        GameObject g = NGUITools.AddChild(gameObject, prefab);
                        g.name = "ScreenFollowPlayerMove" + ID.ToString();
                        g.GetComponent<ScreenFollowPlayerMove>().m_objself = bp.gameObject;
                        g.GetComponent<ScreenFollowPlayerMove>().m_objFollowPlayer = fp.gameObject;
                        m_ScreenFollowPlayerMoveList.Add(ID, g.GetComponent<ScreenFollowPlayerMove>());
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Creates an indicator for one player if none exists and both bodies exist.
    /// </summary>
    private void addEventPlayer(int nPlayerID)
    {
        if(m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            return;
        }
        UnitInfo p = m_playerlist.Find(x => x.id == mEnterGameData.PlayerID);
        if (p == null)
        {
            return;
        }
        else
        {
            BattlePlayer bp = p.mCelllist.Count > 0 ? p.mCelllist[0].body : null;
            if (bp != null && !m_ScreenFollowPlayerMoveList.ContainsKey(nPlayerID))
            {
                UnitInfo p1 = m_playerlist.Find(x => x.id == nPlayerID);
                if (p1 == null)
                    return;

                BattlePlayer fp = p1.mCelllist.Count > 0 ? p1.mCelllist[0].body : null;
                if (fp != null)
                {
                    GameObject prefab = null;
                    if (!m_ModelDictionary.TryGetValue("prefabs/ScreenFollowPlayerMove", out prefab))
                    {
                        prefab = ResManager.LoadRes<GameObject>("prefabs/ScreenFollowPlayerMove");
                        if (prefab != null)
                        {
                            m_ModelDictionary.Add("prefabs/ScreenFollowPlayerMove", prefab);
                        }
                    }
                    GameObject g = NGUITools.AddChild(gameObject, prefab);
                    g.name = "ScreenFollowPlayerMove" + nPlayerID.ToString();
                    g.GetComponent<ScreenFollowPlayerMove>().m_objself = bp.gameObject;
                    g.GetComponent<ScreenFollowPlayerMove>().m_objFollowPlayer = fp.gameObject;
                    m_ScreenFollowPlayerMoveList.Add(nPlayerID, g.GetComponent<ScreenFollowPlayerMove>());
                }
            }
        }
    }

    /// <summary>
    /// Refreshes or creates a player's indicator. It returns false when the own or followed unit is
    /// missing or either body is inactive, which tells the caller to remove the indicator; missing
    /// bodies still return true.
    /// </summary>
    private bool updateEventPlayer(int nPlayerID)
    {
        if(m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            return false;
        }
        UnitInfo p = m_playerlist.Find(x => x.id == mEnterGameData.PlayerID);
        if (p == null)
        {
            return false;
        }
        UnitInfo p1 = m_playerlist.Find(x => x.id == nPlayerID);

        if (p1 == null)
        {
            return false;
        }

        BattlePlayer bp = p.mCelllist.Count > 0 ? p.mCelllist[0].body : null;
        if (bp != null)
        {
            BattlePlayer fp = p1.mCelllist.Count > 0 ? p1.mCelllist[0].body : null;
            if (fp != null)
            {
                if (bp.gameObject.activeSelf && fp.gameObject.activeSelf)
                {
                    ScreenFollowPlayerMove bInfo = null;
                    if (m_ScreenFollowPlayerMoveList.TryGetValue(nPlayerID, out bInfo))
                    {
                        bInfo.m_objself = bp.gameObject;
                        bInfo.m_objFollowPlayer = fp.gameObject;
                    }
                    else
                    {
                        GameObject prefab = null;
                        if (!m_ModelDictionary.TryGetValue("prefabs/ScreenFollowPlayerMove", out prefab))
                        {
                            prefab = ResManager.LoadRes<GameObject>("prefabs/ScreenFollowPlayerMove");
                            if (prefab != null)
                            {
                                m_ModelDictionary.Add("prefabs/ScreenFollowPlayerMove", prefab);
                            }
                        }
                        GameObject g = NGUITools.AddChild(gameObject, prefab);
                        g.name = "ScreenFollowPlayerMove" + nPlayerID.ToString();
                        g.GetComponent<ScreenFollowPlayerMove>().m_objself = bp.gameObject;
                        g.GetComponent<ScreenFollowPlayerMove>().m_objFollowPlayer = fp.gameObject;
                        m_ScreenFollowPlayerMoveList.Add(nPlayerID, g.GetComponent<ScreenFollowPlayerMove>());
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        return true;
    }

    void OnGUI()
    {
    }

    public bool hitground
    {
        get
        {
            return m_hitground;
        }
    }

    /// <summary>
    /// Per-frame input for a playing client in the main battle state. A dying or still-born own
    /// cell suspends input. A press over NGUI is marked as a UI click and ignored. Mouse down shows
    /// the joypad at the pointer, mouse up hides it and sends the last move, and a press shorter
    /// than 0.15 s stops the unit.
    /// </summary>
    public void UpdateInput()
    {
        if (StateBattleManager.share == null)
        {
            return;
        }
        if (!(StateBattleManager.share.current is StateBattleMain))
        {
            return;
        }
        if (m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            return;
        }
        if (controllerPlayer == null || controllerPlayer.mCelllist.Count == 0)
        {
            return;
        }
        if (null != deadplayerlist.Find(x => x.cell.id == controllerPlayer.mCelllist[0].id))
        {
            if (BattleJoyPad.share != null && !BattleJoyPad.share.IsHide())
            {
                BattleJoyPad.share.Hide();
            }
            return;
        }
        if (controllerPlayer.mCelllist[0].body == null)
        {
            return;
        }
        // While the birth animation plays, input waits; when it ends, the idle animation starts.
        if (controllerPlayer.mCelllist[0].body.currentAniName == "birth")
        {
            if (!controllerPlayer.mCelllist[0].body.IsPlaying())
            {
                controllerPlayer.mCelllist[0].body.PlayIdle();
            }
            return;
        }

        if (BattleJoyPad.share != null)
        {
            BattleJoyPad.share.OnUpdate();
        }

        m_hitground = false;
        bool MouseDown = Input.GetMouseButtonDown(0);
        bool MousePress = Input.GetMouseButton(0);
        bool MouseUp = Input.GetMouseButtonUp(0);

        Vector2 vMousePos;
        vMousePos.x = Input.mousePosition.x;
        vMousePos.y = Input.mousePosition.y;

        bool hitNgui = false;
        _clickUI = false;
        _isControlPlayer = false;
        if (MousePress)
        {
            Camera uiCamera = StateManager.share.gui_2d_camera;
            if (uiCamera != null)
            {
                Ray ray = uiCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit raycasthit = new RaycastHit();
                // 2 to the power of the layer index is that layer's bit: layer 5 gives mask 32.
                LayerMask layer = (LayerMask)Mathf.Pow(2, LayerMask.NameToLayer("ngui"));
                hitNgui = Physics.Raycast(ray, out raycasthit, 1000f, layer.value);
                if (hitNgui)
                {
                    _clickUI = true;
                    return;
                }
            }
        }

        if (MouseDown)
        {
            if (BattleJoyPad.share == null)
            {
                BattleJoyPad.Create();
            }
            BattleJoyPad.share.Show();
            BattleJoyPad.share.SetPosition(Input.mousePosition);
            BattleJoyPad.share.OnUpdate();
            mousetime = Time.realtimeSinceStartup;
        }

        if (MouseUp)
        {
            if (BattleJoyPad.share != null && !BattleJoyPad.share.IsHide())
            {
                BattleJoyPad.share.Hide();
                SendPlayerMoveMsg();
            }

            // Measured from the mouse-down time: a release 0.1 s later counts as a tap and stops
            // the unit.
            float fTime = Time.realtimeSinceStartup - mousetime;
            if (fTime < 0.15f)
            {
                share.PlayerStop();
            }
        }

    }

    /// <summary>
    /// Real time of the last mouse down, used for the tap test.
    /// </summary>
    float mousetime = 0;

    /// <summary>
    /// LastMove* hold the latest input and LastSend* what was last sent; starting at -1 makes the
    /// first input differ from the last sent. lastTargetX/Y is a client-space point 40 units ahead
    /// that movement heads for.
    /// </summary>
    float LastMoveMsgTime = 0;
    float LastMoveDegangle = -1;
    float lastMoveSpeedrate = 0;
    float LastSendDegangle = -1;
    float lastSendSpeedrate = 0;
    float lastTargetX = 0;
    float lastTargetY = 0;

    /// <summary>
    /// Server updates counted since the last PlayerStop while the server controls the own unit,
    /// capped at 100.
    /// </summary>
    int StopSyncCount = 0;
    /// <summary>
    /// Forces one camera distance calculation, after which OnUpdate recalculates only when a viewed
    /// cell's radius changes.
    /// </summary>
    public bool reCheckCarmerDistance = true;

    /// <summary>
    /// Turns joypad input into a target 40 units ahead of the own unit's average drawn position and
    /// sends it when it matters. The angle is cut to one decimal: 37.56 becomes 37.5. A send
    /// happens when the target had to move, when the angle changed by more than 45 degrees since
    /// the last send, or otherwise at most once every 0.2 s.
    /// </summary>
    public void PlayerMove(float degangle, float speedrate)
    {
        int a = (int)(degangle * 10.0f);
        degangle = a * 1.0f / 10;
        float fmouseangle = Mathf.Deg2Rad * degangle;

        float x = 0;
        float y = 0;
        int cellNum = controllerPlayer.mCelllist.Count;
        for (int i = 0; i < cellNum; ++i)
        {
            CellInfo cellInfo = controllerPlayer.mCelllist[i];
            x += cellInfo.realpos.x;
            y += cellInfo.realpos.z;
        }
        x /= cellNum;
        y /= cellNum;
        bool bForceSend = false;

        // A new angle sets a new target and turns the unit at once. The same angle re-aims only
        // when the unit is within 5 units of the old target, and that forces a send.
        if (degangle != LastMoveDegangle)
        {
            lastTargetX = x + (float)(40.0 * System.Math.Sin(fmouseangle));
            lastTargetY = y + (float)(40.0 * System.Math.Cos(fmouseangle));
            controllerPlayer.ImmFaceTo(degangle);
        }
        else
        {
            Vector3 cp = new Vector3(x, 0, y);
            Vector3 tp = new Vector3(lastTargetX, 0, lastTargetY);
            float magnitude = (cp - tp).magnitude;
            if (magnitude < 5.0f)
            {
                lastTargetX = x + (float)(40.0f * System.Math.Sin(fmouseangle));
                lastTargetY = y + (float)(40.0f * System.Math.Cos(fmouseangle));
                bForceSend = true;
            }
        }

        LastMoveDegangle = degangle;
        lastMoveSpeedrate = speedrate;

        if (!bForceSend && degangle == LastSendDegangle && speedrate == lastSendSpeedrate)
        {
            return;
        }
        if (!bForceSend)
        {
            float fdis = degangle - LastSendDegangle;
            if (fdis < 0)
            {
                fdis = -fdis;
            }
            // The angle difference goes the short way round the circle: 350 against 10 gives 340,
            // then 360 - 340 = 20, which is not over 45.
            if (fdis > 180)
            {
                fdis = 360 - fdis;
            }
            if (fdis > 45)
            {
                bForceSend = true;
            }
        }
        if (!bForceSend && Time.realtimeSinceStartup - LastMoveMsgTime < 0.2f)
        {
            return;
        }
        LastMoveMsgTime = Time.realtimeSinceStartup;

        SendPlayerMoveMsg();
    }

    /// <summary>
    /// Sets the target 40 units ahead of the unit's average drawn position along cell 0's
    /// direction, which is in radians. It needs at least one cell.
    /// </summary>
    private void InitLastTarget(UnitInfo u)
    {
        float x = 0;
        float y = 0;
        int cellNum = u.mCelllist.Count;
        for (int i = 0; i < cellNum; ++i)
        {
            CellInfo cellInfo = u.mCelllist[i];
            x += cellInfo.realpos.x;
            y += cellInfo.realpos.z;
        }
        x /= cellNum;
        y /= cellNum;

        lastTargetX = x + (float)(40.0 * System.Math.Sin(u.mCelllist[0].direction));
        lastTargetY = y + (float)(40.0 * System.Math.Cos(u.mCelllist[0].direction));
    }

    /// <summary>
    /// Sends every own cell's drawn position in server coordinates, with the target and the speed
    /// rate as a percentage (0.75 becomes 75). It hands the unit to local prediction by clearing
    /// ServerControl and records what was sent for PlayerMove's comparison.
    /// </summary>
    private void SendPlayerMoveMsg()
    {
        ProtoLib.C2SPlayerMove PlayerMove = new ProtoLib.C2SPlayerMove();
        for (int i = 0, cellNum = controllerPlayer.mCelllist.Count; i < cellNum; ++i)
        {
            CellInfo cellInfo = controllerPlayer.mCelllist[i];
            ProtoLib.GameUnit cell = new ProtoLib.GameUnit();
            cell.ID = cellInfo.id;
            cell.x = share.CoodXC2S(cellInfo.realpos.x);
            cell.y = share.CoodZC2S(cellInfo.realpos.z);
            PlayerMove.cells.Add(cell);
        }
        controllerPlayer.ServerControl = false;

        PlayerMove.TargetX = share.CoodXC2S(lastTargetX);
        PlayerMove.TargetY = share.CoodZC2S(lastTargetY);
        PlayerMove.SpeedRate = (int)(lastMoveSpeedrate * 100);

        LastSendDegangle = LastMoveDegangle;
        lastSendSpeedrate = lastMoveSpeedrate;

        byte[] bytes = PlayerMove.Serialize();
        if (GameSocketIO.share != null)
            GameSocketIO.share.EmitBinary(bytes);
    }

    /// <summary>
    /// Local prediction step while the client controls movement: every own cell moves toward the
    /// target at the last speed rate. When the average position is within 5 units of the target,
    /// the target moves 40 units further along the last angle and is resent, so the unit keeps
    /// going without new input.
    /// </summary>
    private void UpdateControllerLocalMove()
    {
        if (controllerPlayer.ServerControl)
        {
            return;
        }

        if (controllerPlayer.mCelllist.Count == 0)
        {
            return;
        }

        if (null != deadplayerlist.Find(x => x.cell.id == controllerPlayer.mCelllist[0].id))
        {
            return;
        }

        int cellNum = controllerPlayer.mCelllist.Count;
        float x = 0;
        float y = 0;
        for (int i = 0; i < cellNum; ++i)
        {
            CellInfo cellInfo = controllerPlayer.mCelllist[i];
            x += cellInfo.realpos.x;
            y += cellInfo.realpos.z;
        }
        x /= cellNum;
        y /= cellNum;
        Vector3 cp = new Vector3(x, 0, y);
        Vector3 tp = new Vector3(lastTargetX, 0, lastTargetY);
        float dis = (cp - tp).magnitude;
        if (dis < 5.0f)
        {
            float mouseangle = Mathf.Deg2Rad * LastMoveDegangle;
            lastTargetX = x + (float)(40.0 * System.Math.Sin(mouseangle));
            lastTargetY = y + (float)(40.0 * System.Math.Cos(mouseangle));
            LastMoveMsgTime = Time.realtimeSinceStartup;
            SendPlayerMoveMsg();
        }

        for (int i = 0; i < cellNum; ++i)
        {
            CellInfo cellInfo = controllerPlayer.mCelllist[i];
            cellInfo.LocalMove(lastTargetX, lastTargetY, lastMoveSpeedrate);
        }
    }

    /// <summary>
    /// Stops the own unit unless cell 0 is already still: speed rate 0, every cell stopped locally,
    /// control handed back to the server, a stop request sent, and the sync counter reset.
    /// </summary>
    public void PlayerStop()
    {
        if(controllerPlayer.mCelllist[0].GetSpeed() == 0)
        {
            return;
        }
        lastMoveSpeedrate = 0;
        for (int i = 0, cellNum = controllerPlayer.mCelllist.Count; i < cellNum; ++i)
        {
            CellInfo cellInfo = controllerPlayer.mCelllist[i];
            cellInfo.LocalStop();
        }
        controllerPlayer.ServerControl = true;

        QuestStop();
        StopSyncCount = 0;
    }

    /// <summary>
    /// Like SendPlayerMoveMsg but with speed rate 0, and it leaves the recorded send values
    /// unchanged.
    /// </summary>
    private void QuestStop()
    {
        ProtoLib.C2SPlayerMove PlayerMove = new ProtoLib.C2SPlayerMove();
        for (int i = 0, cellNum = controllerPlayer.mCelllist.Count; i < cellNum; ++i)
        {
            CellInfo cellInfo = controllerPlayer.mCelllist[i];
            ProtoLib.GameUnit cell = new ProtoLib.GameUnit();
            cell.ID = cellInfo.id;
            cell.x = share.CoodXC2S(cellInfo.realpos.x);
            cell.y = share.CoodZC2S(cellInfo.realpos.z);
            PlayerMove.cells.Add(cell);
        }

        PlayerMove.TargetX = share.CoodXC2S(lastTargetX);
        PlayerMove.TargetY = share.CoodZC2S(lastTargetY);
        PlayerMove.SpeedRate = 0;

        byte[] bytes = PlayerMove.Serialize();
        GameSocketIO.share.EmitBinary(bytes);
    }

    /// <summary>
    /// Asks the server to split, sending cell positions and the current target as the split
    /// direction.
    /// </summary>
    public void QuestSplite()
    {
        ProtoLib.C2SPlayerSplit PlayerMove = new ProtoLib.C2SPlayerSplit();
        for (int i = 0, cellNum = controllerPlayer.mCelllist.Count; i < cellNum; ++i)
        {
            CellInfo cellInfo = controllerPlayer.mCelllist[i];
            ProtoLib.GameUnit cell = new ProtoLib.GameUnit();
            cell.ID = cellInfo.id;
            cell.x = share.CoodXC2S(cellInfo.realpos.x);
            cell.y = share.CoodZC2S(cellInfo.realpos.z);
            PlayerMove.cells.Add(cell);
        }

        PlayerMove.TargetX = share.CoodXC2S(lastTargetX);
        PlayerMove.TargetY = share.CoodZC2S(lastTargetY);

        byte[] bytes = PlayerMove.Serialize();
        GameSocketIO.share.EmitBinary(bytes);
    }

    /// <summary>
    /// Asks the server to fire toward the current target, then counts the shot. Reaching the
    /// configured shot count (10 when the setting is not positive) starts the cooldown, and the
    /// cooldown start time is stamped when it is still 0.
    /// </summary>
    public void QuestFire()
    {
        ProtoLib.C2SPlayerFire PlayerMove = new ProtoLib.C2SPlayerFire();
        PlayerMove.TargetX = share.CoodXC2S(lastTargetX);
        PlayerMove.TargetY = share.CoodZC2S(lastTargetY);

        byte[] bytes = PlayerMove.Serialize();
        GameSocketIO.share.EmitBinary(bytes);

        float fNum = ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("fireFood_cd_foodnumber") > 0 ? ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("fireFood_cd_foodnumber") : 10.0f;
        StateBattleMain.share.m_nBulletCount += 1;
        if (StateBattleMain.share.m_nBulletCount >= (int)fNum)
        {
            StateBattleMain.share.StartCountCDTime();
        }
        if(StateBattleMain.share.m_fStartCDTime == 0)
        {
            StateBattleMain.share.m_fStartCDTime = Time.time;
        }
    }

    /// <summary>
    /// Per-frame step: frame-rate sampling; spectator view choice or the split and fire button
    /// states; camera distance; bodies for players, traps and pickups within a budget of 3 per
    /// frame; the nearby food and bullet step; face icons; follow indicators; local movement; and
    /// the timed, rocket, bullet food, death slide, particle and departure updates.
    /// </summary>
    public void OnUpdate()
    {
        m_fTimeLeft -= Time.deltaTime;
        m_fAccum += Time.timeScale / Time.deltaTime;
        ++m_nFrames;

        if (m_fTimeLeft < 0.0f)
        {
            m_sFrames = (m_fAccum / m_nFrames).ToString("f2");
            m_fTimeLeft = m_fUpdateInterval;
            m_fAccum = 0.0f;
            m_nFrames = 0;
        }

        if (m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
        {
            if(viewPlayer == null && m_playerlist.Count > 0)
            {
                ChangeViewPlayer(m_playerlist[0].id);
            }
        }
        else
        {
            float weight = 0;
            int cellNum = controllerPlayer.mCelllist.Count;
            for (int i = 0; i < cellNum; ++i)
            {
                CellInfo cellInfo = controllerPlayer.mCelllist[i];
                weight += cellInfo.mass;
            }
            // The split button depends on average mass per cell: cells of 30 and 10 give 20, which
            // is compared with SplitMass.
            if (weight / (float)cellNum >= mEnterGameData.SplitMass)
            {
                StateBattleMain.share.ActiveSplit(cellNum);
            }
            else
            {
                StateBattleMain.share.DeactiveSplit();
            }
            // Fire needs total mass at or above BulletMass with a single cell. During the bullet
            // rush event, fire is turned off only when the unit is split, so it stays on
            // otherwise.
            if (weight >= mEnterGameData.BulletMass && controllerPlayer != null && controllerPlayer.mCelllist != null && controllerPlayer.mCelllist.Count == 1)
            {
                StateBattleMain.share.ActiveFire();
                if(EventId == (int)ProtoLib.ENUM_RANDOM_EVENT.EVENT_BULLETRUSH)
                {
                    StateBattleMain.share.ShowZidanFx();
                }
            }
            else if(EventId == (int)ProtoLib.ENUM_RANDOM_EVENT.EVENT_BULLETRUSH)
            {
                if (controllerPlayer.mCelllist.Count > 1)
                {
                    StateBattleMain.share.DeactiveFire();
                    StateBattleMain.share.HideZidanFx();
                }
            }
            else
            {
                StateBattleMain.share.DeactiveFire();
            }
        }

        if (viewPlayer != null && viewPlayer.mCelllist.Count > 0)
        {
            float maxradius = 0;
            bool change = false;
            for (int i = 0; i < viewPlayer.mCelllist.Count; ++i)
            {
                CellInfo cell = viewPlayer.mCelllist[i];
                if (cell.radius > maxradius)
                    maxradius = cell.radius;

                if (cell.radius != cell.oldradius)
                    change = true;
            }
            if (reCheckCarmerDistance || change)
            {
                if (viewPlayer.mCelllist[0].body != null)
                {
                    // Camera distances grow with the largest viewed cell: extendidx is the body's
                    // bound height times (max radius / base radius - 1), scaled by CameraScale.
                    // Height 3 with a radius twice the base gives 3 * 1 = 3 before scaling.
                    float fScale = ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("CameraScale");
                    float extend0 = viewPlayer.mCelllist[0].body.bounds.size.y;
                    float extendidx = extend0 * ((maxradius / share.playerbaseradius) - 1.0f);
                    BattleCamera.share.distance_close = 35.0f + BattleCamera.share.distance_close_fix + extendidx * fScale;
                    BattleCamera.share.distance_far = 60.0f + BattleCamera.share.distance_far_fix + extendidx * fScale;
                    BattleCamera.share.distance_to_target = BattleCamera.share.distance_close;
                    reCheckCarmerDistance = false;
                }
            }
        }

        // At most 3 bodies start per frame across players, traps and pickups, to spread the
        // loading cost.
        int changeCount = 0;
        int maxChange = 3;

        foreach (UnitInfo p in m_playerlist)
        {
            if (p == null)
            {
                continue;
            }
            if (p.update == false)
            {
                continue;
            }
            foreach (CellInfo cell in p.mCelllist)
            {
                bool NewPlayerJustNow = false;
                if ((cell.body == null) && (changeCount < maxChange))
                {
                    NewPlayerJustNow = true;
                    NewPlayer(cell);
                    changeCount++;
                }
                if (cell.body == null)
                {
                    continue;
                }
                // A body created this frame already has its scale from CreateBattlePlayerImp, so
                // only older bodies rescale on a radius change.
                if (!NewPlayerJustNow)
                {
                    if (cell.radius != cell.oldradius)
                    {
                        float s = cell.radius / share.playerbaseradius;
                        cell.body.Scale(s);
                        cell.oldradius = cell.radius;
                    }
                }

                // Other units always sync; the controlled unit syncs only when the server controls
                // it and more than one update has arrived since the last stop, which leaves local
                // prediction in charge while moving.
                bool syncpos = true;
                if (p == share.controllerPlayer)
                {
                    syncpos = false;
                    if (p.ServerControl)
                    {
                        if (StopSyncCount > 1)
                        {
                            syncpos = true;
                        }
                    }
                }

                bool canController = true;
                if (BattleJoyPad.share != null && !BattleJoyPad.share.m_bCanController && p == share.controllerPlayer)
                {
                    canController = false;
                }

                cell.OnUpdate(syncpos, canController);
            }
        }
        foreach (UnitInfo p in m_Viruslist)
        {
            if (p == null)
            {
                continue;
            }
            foreach (CellInfo cell in p.mCelllist)
            {
                if ((cell.body == null) && (cell.bodyCreated == false) && (changeCount < maxChange))
                {
                    StartCoroutine(CreateBattlePlayer(cell));
                    ++changeCount;
                }
                if (cell.body == null)
                {
                    continue;
                }
                cell.OnUpdate(true, true);
            }
        }

        foreach (UnitInfo p in m_Bulletlist)
        {
            if (p == null)
            {
                continue;
            }
            foreach (CellInfo cell in p.mCelllist)
            {
                cell.OnUpdate(true, true);
            }
        }

        foreach(BattleItemModelInfo p in m_BattleItemlist)
        {
            if(p == null || p.m_UnitInfo == null || !IsBattleItem(p.m_UnitInfo))
            {
                continue;
            }

            foreach(CellInfo cell in p.m_UnitInfo.mCelllist)
            {
                if((cell.body == null) && (cell.bodyCreated == false) && IsBattleItem(p.m_UnitInfo) && (changeCount < maxChange))
                {
                    StartCoroutine(CreateBattlePlayer(cell));
                    ++changeCount;
                }
            }
        }

        UpdateFoodAndBullet();

        UpdateEatIcon(50);

        OnPlayerArrowUpdate();
        
        if(m_nBattleType != BATTLE_TYPE.BT_SPCTATOR)
        {
            UpdateControllerLocalMove();
        }

        updateBattleItemInfo();
        updateRocketInfo();
        updateBulletFoodInfo();
        updateDeadPlayer();
        updateBulletParticle();

        UpdateDeadOldAnimals();
    }

    /// <summary>
    /// Advances death slides. A cell is removed for good when its body is gone, when its killer
    /// cell is missing, bodiless or hidden, or when it is within 0.5 units of the killer. Otherwise
    /// it moves toward the killer at (killer speed + 8) units per second: with a killer speed of 12
    /// at 60 fps, that is 20/60, about 0.33 units per frame.
    /// </summary>
    void updateDeadPlayer()
    {
        for (int i = 0; i < deadplayerlist.Count; i++)
        {
            CellInfo ci = deadplayerlist[i].cell;
            if (ci.body == null)
            {
                DelPlayerCell(ci, deadplayerlist[i].killercellid, deadplayerlist[i].isdead, true);
                deadplayerlist.RemoveAt(i);
                i--;
                continue;
            }

            CellInfo ciKill = null;
            for (int j = 0; j < m_playerlist.Count; ++j)
            {
                for (int k = 0; k < m_playerlist[j].mCelllist.Count; ++k)
                {
                    if (m_playerlist[j].mCelllist[k].id == deadplayerlist[i].killercellid)
                    {
                        ciKill = m_playerlist[j].mCelllist[k];
                        break;
                    }
                }
                if (ciKill != null)
                {
                    break;
                }
            }

            if (ciKill == null || ciKill.body == null || ciKill.IsHide() == true)
            {
                DelPlayerCell(ci, deadplayerlist[i].killercellid, deadplayerlist[i].isdead, true);
                deadplayerlist.RemoveAt(i);
                i--;
            }
            else
            {
                float fdis = Vector3.Distance(new Vector3(ciKill.realpos.x, 0, ciKill.realpos.z), new Vector3(ci.realpos.x, 0, ci.realpos.z));
                if (fdis < 0.5f)
                {
                    DelPlayerCell(ci, deadplayerlist[i].killercellid, deadplayerlist[i].isdead, true);
                    deadplayerlist.RemoveAt(i);
                    i--;
                }
                else
                {
                    float moveSpeed = Time.deltaTime * (ciKill.GetSpeed() + 8.0f);
                    Vector3 velocity = new Vector3(ciKill.realpos.x, 0, ciKill.realpos.z) - new Vector3(ci.realpos.x, 0, ci.realpos.z);
                    velocity = velocity.normalized;
                    Vector3 moveDir = velocity * moveSpeed;
                    Vector3 moveDest = new Vector3(ci.realpos.x, 0, ci.realpos.z);
                    moveDest += moveDir;
                    ci.SetRealposImmediate(moveDest.x, moveDest.z);
                }
            }
        }
    }

    /// <summary>
    /// Removes a cell from its unit, destroys it, and plays the eat effect and optional grow
    /// animation on the killer cell. When isdead is set, the whole unit is destroyed, its death
    /// count rises (capped at 6), it is added back to m_playerlist so later updates can find it for
    /// respawn, and for the viewed unit the killer's name is stored and the death UI shown.
    /// </summary>
    void DelPlayerCell(CellInfo ci, int kid, bool isdead,bool bAutoScale = false)
    {
        if(ci == null)
        {
            return;
        }
        UnitInfo u = ci.parent;
        u.mCelllist.Remove(ci);
        ci.Destroy();

        bool Bfind = false;
        foreach (UnitInfo p in m_playerlist)
        {
            foreach (CellInfo c in p.mCelllist)
            {
                if (c.id == kid)
                {
                    if(m_nBattleType != BATTLE_TYPE.BT_SPCTATOR && p.id == controllerPlayer.id)
                    {
                        AudioManager.AudioMgr.PlaySoundEffect("sound_004");
                    }
                    Bfind = true;
                    if (c.body != null)
                    {
                        c.body.PlayFxEat();

                        if (bAutoScale)
                        {
                            AutoScale at = c.body.GetComponentInChildren<AutoScale>();
                            if (at == null)
                            {
                                // The grow component goes on the body's first child when none
                                // exists yet.
                                at = c.body.transform.GetChild(0).gameObject.AddComponent<AutoScale>();
                            }
                            at.mPlayer = c.body;
                            at.Play();
                        }
                    }
                    break;
                }
            }
            if (Bfind)
            {
                break;
            }
        }

        if (isdead)
        {
            if (u != null)
            {
                u.Destroy();
                if (u.deadcount < 6)
                    u.deadcount++;
            }
            m_playerlist.Add(u);
            if (u == viewPlayer)
            {
                bool have = false;
                foreach (UnitInfo p in m_playerlist)
                {
                    foreach (CellInfo cell in p.mCelllist)
                    {
                        if (cell.id == kid)
                        {
                            BattleStatus.lasteatselfname = p.name;
                            have = true;
                            break;
                        }
                    }
                    if (have == true)
                    {
                        break;
                    }
                }
                if (BattleJoyPad.share != null)
                {
                    BattleJoyPad.share.Hide();
                }
                BattleCamera.share.ToStateIdle();
                StateBattleMain.share.ShowSelfDead();
                AudioManager.AudioMgr.PlaySoundEffect("sound_005");
            }
        }
    }

    /// <summary>
    /// A departing unit with modid/10000 == 6 being shrunk out: time is the total lifetime before
    /// destruction, otime the shrink period, oscale the starting scale.
    /// </summary>
    class DeadOldAnimal
    {
        public UnitInfo animal;
        public float otime;
        public float time;
        public Vector3 oscale;
    }
    private List<DeadOldAnimal> mDeadOldAnimals = new List<DeadOldAnimal>();

    /// <summary>
    /// Counts both timers down. In the first second the scale shrinks linearly (after 0.5 s it is
    /// half of oscale), the body then stays at that size, and at 2 s the unit is destroyed and
    /// dropped.
    /// </summary>
    void UpdateDeadOldAnimals()
    {
        if (mDeadOldAnimals.Count == 0)
            return;

        for (int i = 0; i < mDeadOldAnimals.Count; i++)
        {
            mDeadOldAnimals[i].time -= Time.deltaTime;
            mDeadOldAnimals[i].otime -= Time.deltaTime;
            if (mDeadOldAnimals[i].time <= 0)
            {
                mDeadOldAnimals[i].animal.Destroy();
                mDeadOldAnimals.RemoveAt(i);
                i -= 1;
            }
            else if (mDeadOldAnimals[i].otime >= 0)
            {
                float fratio = mDeadOldAnimals[i].otime / 1f;
                mDeadOldAnimals[i].animal.mCelllist[0].body.transform.localScale = mDeadOldAnimals[i].oscale * fratio;
            }
        }
    }

    /// <summary>
    /// Handles a whole player dying. A third kill by the controlled cells within the 5-unit server
    /// time window announces a finish. When the dead unit is the viewed one, only cell 0 slides to
    /// the killer and the other cells are removed at once; otherwise every cell slides. In both
    /// cases cell 0 carries isdead so the unit is finished when it arrives, and the unit leaves
    /// m_playerlist meanwhile.
    /// </summary>
    public void OnPlayerDead(byte[] bytes)
    {
        ProtoLib.S2CMsgPlayerDead Msg = new ProtoLib.S2CMsgPlayerDead();
        Msg.Deserialize(bytes);

        UnitInfo p = m_playerlist.Find(x => x.id == Msg.PlayerID);
        if (p != null)
        {
            bool bKill = false;
            if (controllerPlayer != null)
            {
                for (int i = 0; i < controllerPlayer.mCelllist.Count; ++i)
                {
                    if (Msg.KillerID == controllerPlayer.mCelllist[i].id)
                    {
                        bKill = true;
                        break;
                    }
                }
            }
            if(bKill)
            {
                // The window restarts once more than 5 units of server time have passed, and only
                // the exact third kill in a window is announced.
                if (BattleStatus.now_server_time - starteattime5s > 5)
                {
                    starteattime5s = BattleStatus.now_server_time;
                    cureatnum5s = 0;
                }
                cureatnum5s += 1;
                if (cureatnum5s == 3)
                {
                    UpdateBillBoard((int)BillBoardType.BT_FINISH, p.name, cureatnum5s);
                }
            }

            bool deadself = false;
            if (Msg.PlayerID == viewPlayer.id)
            {
                deadself = true;
            }
            for (int i = 0; i < p.mCelllist.Count; ++i)
            {
                if (!deadself || i == 0)
                {
                    DeadPlayer dcell = new DeadPlayer();
                    dcell.cell = p.mCelllist[i];
                    if (dcell.cell != null && dcell.cell.body != null && dcell.cell.body.modelMain != null)
                    {
                        if(dcell.cell.body.modelMain.gameObject.GetComponent<RotateSelf>() == null)
                        {
                            dcell.cell.body.modelMain.gameObject.AddComponent<RotateSelf>();
                        }
                        dcell.cell.body.m_bDeleted = true;
                    }
                    dcell.killercellid = Msg.KillerID;
                    dcell.isdead = false;
                    if (i == 0)
                        dcell.isdead = true;
                    deadplayerlist.Add(dcell);
                }
                else
                {
                    DelPlayerCell(p.mCelllist[i],Msg.KillerID,false,true);
                }
            }
            if (p.mCelllist.Count > 0)
            {
                m_playerlist.Remove(p);
            }
        }
    }

    /// <summary>
    /// A pickup has model id 40000 to 79999 (integer division by 40000 gives 1) and the
    /// "battleItem_" name from NewBattleItem.
    /// </summary>
    public static bool IsBattleItem(UnitInfo u)
    {
        if (u != null && u.modid / 40000 == 1 && u.name.Contains("battleItem_"))
            return true;
        return false;
    }

    /// <summary>
    /// An activity pickup also needs (modid / 1000) % 40 == 1: 41005 gives 41, then 1, so true;
    /// 40100 gives 40, then 0, so false.
    /// </summary>
    public static bool IsBattleItemActivity(UnitInfo u)
    {
        if (u != null && u.modid / 40000 == 1 && (u.modid / 1000) % 40 == 1 && u.name.Contains("battleItem_"))
            return true;
        return false;
    }

    void LateUpdate()
    {
    }

    /// <summary>
    /// For each cell of the unit, collects half-length unit vectors pointing away from each
    /// overlapping sibling, using server positions. A pair is skipped when one of them is dying
    /// with the other as its killer. The vectors are then summed and normalized per cell.
    /// </summary>
    public void AdjustCellPosition(UnitInfo uPlayer)
    {
        if (uPlayer == null)
        {
            return;
        }

        Dictionary<CellInfo, List<Vector2>> resistancedic = new Dictionary<CellInfo, List<Vector2>>();
        for (int i = 0; i < uPlayer.mCelllist.Count; ++i)
        {
            CellInfo c1 = uPlayer.mCelllist[i];
            if (c1 != null)
            {
                List<Vector2> resistancelist = new List<Vector2>();
                for (int j = 0; j < uPlayer.mCelllist.Count; ++j)
                {
                    CellInfo c2 = uPlayer.mCelllist[j];
                    if (c2 != null && c2 != c1)
                    {
                        Vector2 v1 = new Vector2(c1.x, c1.y);
                        Vector2 v2 = new Vector2(c2.x, c2.y);
                        bool hasresistance = true;
                        if(deadplayerlist != null)
                        {
                            DeadPlayer dead1 = deadplayerlist.Find(x => x.cell.id == c1.id);
                            DeadPlayer dead2 = deadplayerlist.Find(x => x.cell.id == c2.id);
                            if(dead1 != null && dead1.killercellid == c2.id)
                            {
                                hasresistance = false;
                            }
                            if (dead2 != null && dead2.killercellid == c1.id)
                            {
                                hasresistance = false;
                            }
                        }
                        if (hasresistance && Vector2.Distance(v1, v2) < c1.radius + c2.radius)
                        {
                            Vector2 resistance = (v1 - v2).normalized;
                            resistancelist.Add(resistance * 0.5f);
                        }
                    }
                }
                resistancedic.Add(c1, resistancelist);
            }
        }

        foreach (KeyValuePair<CellInfo, List<Vector2>> data in resistancedic)
        {
            if (data.Key != null && data.Value != null && data.Value.Count > 0)
            {
                Vector2 resistance = Vector2.zero;
                for (int i = 0; i < data.Value.Count; ++i)
                {
                    resistance += data.Value[i];
                }
                resistance = resistance.normalized;
            }
        }
    }

    /// <summary>
    /// Same calculation as AdjustCellPosition, using the drawn positions' x and y.
    /// </summary>
    public void AdjustCellRealPosition(UnitInfo uPlayer)
    {
        if (uPlayer == null)
        {
            return;
        }

        Dictionary<CellInfo, List<Vector2>> resistancedic = new Dictionary<CellInfo, List<Vector2>>();
        for (int i = 0; i < uPlayer.mCelllist.Count; ++i)
        {
            CellInfo c1 = uPlayer.mCelllist[i];
            if (c1 != null)
            {
                List<Vector2> resistancelist = new List<Vector2>();
                for (int j = 0; j < uPlayer.mCelllist.Count; ++j)
                {
                    CellInfo c2 = uPlayer.mCelllist[j];
                    if (c2 != null && c2 != c1)
                    {
                        Vector2 v1 = new Vector2(c1.realpos.x, c1.realpos.y);
                        Vector2 v2 = new Vector2(c2.realpos.x, c2.realpos.y);
                        bool hasresistance = true;
                        if (deadplayerlist != null)
                        {
                            DeadPlayer dead1 = deadplayerlist.Find(x => x.cell.id == c1.id);
                            DeadPlayer dead2 = deadplayerlist.Find(x => x.cell.id == c2.id);
                            if (dead1 != null && dead1.killercellid == c2.id)
                            {
                                hasresistance = false;
                            }
                            if (dead2 != null && dead2.killercellid == c1.id)
                            {
                                hasresistance = false;
                            }
                        }
                        if (hasresistance && Vector2.Distance(v1, v2) < c1.radius + c2.radius)
                        {
                            Vector2 resistance = (v1 - v2).normalized;
                            resistancelist.Add(resistance * 0.5f);
                        }
                    }
                }
                resistancedic.Add(c1, resistancelist);
            }
        }

        foreach (KeyValuePair<CellInfo, List<Vector2>> data in resistancedic)
        {
            if (data.Key != null && data.Value != null && data.Value.Count > 0)
            {
                Vector2 resistance = Vector2.zero;
                for (int i = 0; i < data.Value.Count; ++i)
                {
                    resistance += data.Value[i];
                }
                resistance = resistance.normalized;
            }
        }
    }

    /// <summary>
    /// Starts the attack particle on the shooting cell: it creates ball_attack scaled between 1 and
    /// 5 and tracks it, or restarts an existing one. For each player whose cell list has no
    /// matching cell with a body, a pending entry without an object is queued, which
    /// updateBulletParticle completes once the body exists.
    /// </summary>
    private void addBallAttackParticle(int nCellID)
    {
        for(int i = 0; i < m_playerlist.Count; ++i)
        {
            if(m_playerlist[i] != null && m_playerlist[i].mCelllist != null)
            {
                CellInfo cell = m_playerlist[i].mCelllist.Find(x => (x.id == nCellID));
                if(cell != null && cell.body != null && cell.body.modelMain != null)
                {
                    Transform attack = cell.body.modelMain.Find("attack");
                    Transform particle = cell.body.modelMain.Find("attack/BulletParticleAttack");
                    if (particle == null)
                    {
                        GameObject itemPrefab = null;
                        String itemModKey = "Effects/ball_attack";
                        if (!m_ModelDictionary.TryGetValue(itemModKey, out itemPrefab))
                        {
                            itemPrefab = ResManager.LoadNGUIRes("Effects/ball_attack");
                            if (itemPrefab != null)
                            {
                                AddModCache(itemModKey, itemPrefab);
                            }
                        }
                        GameObject gameObj = NGUITools.AddChild(attack != null ? attack.gameObject : cell.body.modelMain.gameObject, itemPrefab);
                        gameObj.name = "BulletParticleAttack";
                        gameObj.transform.localPosition = Vector3.zero;
                        gameObj.transform.localEulerAngles = Vector3.zero;
                        gameObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        gameObj.SetActive(true);

                        float fScale = cell.body.modelMain.localScale.x;
                        float fRatio = Mathf.Max(1.0f, fScale / 1.3f / 1.5f);
                        fRatio = Mathf.Min(5.0f, fRatio);
                        ParticleSystem[] ps = gameObj.GetComponentsInChildren<ParticleSystem>(true);
                        if (ps != null)
                        {
                            for (int i1 = 0; i1 < ps.Length; ++i1)
                            {
                                if (ps[i1] != null)
                                {
                                    ps[i1].startSize *= fRatio;
                                    ParticleSystem.ShapeModule shape = ps[i1].shape;
                                    shape.radius *= fRatio;
                                }
                            }
                        }

                        BallParicleObject attackPrticle = new BallParicleObject();
                        attackPrticle.m_nCellID = nCellID;
                        attackPrticle.m_objBallParticle = gameObj;
                        if (m_BallParticleList != null)
                        {
                            m_BallParticleList.Add(attackPrticle);
                        }
                    }
                    else
                    {
                        // Deactivating and reactivating, then Stop and Play, restarts the existing
                        // effect from the beginning.
                        particle.gameObject.SetActive(false);
                        particle.gameObject.SetActive(true);
                        
                        ParticleSystem[] ps = particle.GetComponentsInChildren<ParticleSystem>(true);
                        if (ps != null)
                        {
                            for (int i1 = 0; i1 < ps.Length; ++i1)
                            {
                                if (ps[i1] != null)
                                {
                                    ps[i1].Stop();
                                    ps[i1].Play();
                                }
                            }
                        }
                    }
                }
                else
                {
                    BallParicleObject attackPrticle = new BallParicleObject();
                    attackPrticle.m_nCellID = nCellID;
                    attackPrticle.m_objBallParticle = null;
                    if (m_BallParticleList != null)
                    {
                        m_BallParticleList.Add(attackPrticle);
                    }
                }
            }
        }
    }

    //Random Event
    public void OnRandomEvent(byte[] bytes)
    {
        // Forwards a live event message to ProcessRandomEvent, with the event type taken from the
        // message.
        ProtoLib.S2CMsgRandomEvent Msg = new ProtoLib.S2CMsgRandomEvent();
        Msg.Deserialize(bytes);

        int EventID = Msg.EventID;
        int EventParam = Msg.EventParam;
        int TimeLeft = Msg.TimeLeft;
        int Type = (int)Msg.Type;

        ProcessRandomEvent(EventID, EventParam, TimeLeft, Type);
    }

    /// <summary>
    /// Ignores ids not above EVENT_NONE or above EVENT_OLDWOMEN. A start records EventId, runs the
    /// event's setup and shows its name and time; an end resets EventId to EVENT_NONE, hides the
    /// timer and runs the event's cleanup. Other type values do nothing.
    /// </summary>
    public void ProcessRandomEvent(int EventID, int EventParam, int TimeLeft, int Type)
    {
        if (EventID <= (int)ProtoLib.ENUM_RANDOM_EVENT.EVENT_NONE || EventID > (int)ProtoLib.ENUM_RANDOM_EVENT.EVENT_OLDWOMEN)
            return;

        if(Type == (int)ProtoLib.ENUM_RANDOM_EVENT_TYPE.TYPE_START)
        {
            EventId = EventID;
            string eventname = string.Empty;
            switch ((ProtoLib.ENUM_RANDOM_EVENT)EventID)
            {
                case ProtoLib.ENUM_RANDOM_EVENT.EVENT_BULLETRUSH:
                    EventBulletRush(EventParam);
                    eventname = "子弹RUSH";
                    break;
                case ProtoLib.ENUM_RANDOM_EVENT.EVENT_OLDANIMAL:
                    EventOldAnimal(EventParam);
                    eventname = "远古神兽";
                    break;
                case ProtoLib.ENUM_RANDOM_EVENT.EVENT_EATER:
                    EventEater(EventParam);
                    eventname = "食神降临";
                    break;
                case ProtoLib.ENUM_RANDOM_EVENT.EVENT_OLDWOMEN:
                    EventOldWomen(EventParam);
                    eventname = "女巫时刻";
                    break;
            }
            StateBattleMain.share.ShowEventTime(eventname, TimeLeft);
            StateBattleMain.share.ShowEventStart(EventID);
        }
        else if(Type == (int)ProtoLib.ENUM_RANDOM_EVENT_TYPE.TYPE_END)
        {
            EventId = (int)ProtoLib.ENUM_RANDOM_EVENT.EVENT_NONE;
            StateBattleMain.share.HideEventTime();
            switch ((ProtoLib.ENUM_RANDOM_EVENT)EventID)
            {
                case ProtoLib.ENUM_RANDOM_EVENT.EVENT_BULLETRUSH:
                    EventBulletRushClose();
                    break;
                case ProtoLib.ENUM_RANDOM_EVENT.EVENT_OLDANIMAL:
                    EventOldAnimalClose();
                    break;
                case ProtoLib.ENUM_RANDOM_EVENT.EVENT_EATER:
                    EventEaterClose();
                    break;
                case ProtoLib.ENUM_RANDOM_EVENT.EVENT_OLDWOMEN:
                    EventOldWomenClose();
                    break;
            }
        }
    }

    /// <summary>
    /// Bullet rush: fire is switched on, the bullet counter hidden and the fire cooldown skipped
    /// until the close handler restores them.
    /// </summary>
    void EventBulletRush(int EventParam)
    {
        StateBattleMain.share.ActiveFire();
        StateBattleMain.share.HideBulletNum();
        StateBattleMain.share.SkipFireCD();
    }

    void EventOldAnimal(int EventParam)
    {
    }

    /// <summary>
    /// Eater event: every ordinary food is switched to its event model.
    /// </summary>
    void EventEater(int EventParam)
    {
        ChangeAllFood();
    }

    /// <summary>
    /// Witch event: every player takes the model given in the event parameter.
    /// </summary>
    void EventOldWomen(int EventParam)
    {
        ChangeAllPlayerModel(EventParam);

        StateBattleMain.share.ShowNvwushike();
    }

    void EventBulletRushClose()
    {
        StateBattleMain.share.ShowBulletNum();
        StateBattleMain.share.RestoreFireCD();
    }

    void EventOldAnimalClose()
    {
    }

    void EventEaterClose()
    {
        RestoreAllFood();
    }

    void EventOldWomenClose()
    {
        RestoreAllPlayerModel();

        StateBattleMain.share.HideNvwushike();
    }

    //nvwu
    private Dictionary<int, int> mPlayerModelBack = new Dictionary<int, int>();
    /// <summary>
    /// Original model and skin ids by player id, filled by ChangeAllPlayerModel and
    /// CheckEventWithNewPlayer and used and cleared by RestoreAllPlayerModel.
    /// </summary>
    private Dictionary<int, int> mPlayerSkinBack = new Dictionary<int, int>();

    /// <summary>
    /// Records each player's model and skin, destroys their cells' current bodies and switches them
    /// to the event model with skin -1. The controlled unit is included even when it is not in
    /// m_playerlist at the moment. A nonzero changeModid marks the event as running for players who
    /// join later.
    /// </summary>
    void ChangeAllPlayerModel(int modid)
    {
        changeModid = modid;
        mPlayerModelBack.Clear();
        mPlayerSkinBack.Clear();
        bool bControlPlayer = false;
        for (int i = 0; i < m_playerlist.Count; ++i)
        {
            for (int j = 0; j < m_playerlist[i].mCelllist.Count; ++j )
            {
                m_playerlist[i].mCelllist[j].Destroy();
            }
            mPlayerModelBack.Add(m_playerlist[i].id, m_playerlist[i].modid);
            m_playerlist[i].modid = changeModid;
            mPlayerSkinBack.Add(m_playerlist[i].id, m_playerlist[i].skinid);
            m_playerlist[i].skinid = -1;

            if (m_playerlist[i].id == controllerPlayer.id)
            {
                bControlPlayer = true;
            }
        }
        if (!bControlPlayer)
        {
            for (int i = 0; i < controllerPlayer.mCelllist.Count; ++i)
            {
                controllerPlayer.mCelllist[i].Destroy();
            }
            mPlayerModelBack.Add(controllerPlayer.id, controllerPlayer.modid);
            controllerPlayer.modid = changeModid;
            mPlayerSkinBack.Add(controllerPlayer.id, controllerPlayer.skinid);
            controllerPlayer.skinid = -1;
        }
    }

    /// <summary>
    /// Undoes the witch event for everyone with a saved entry, destroying bodies so they are
    /// rebuilt with the original model, and then clears the backups and changeModid.
    /// </summary>
    void RestoreAllPlayerModel()
    {
        changeModid = 0;
        bool bControlPlayer = false;
        for (int i = 0; i < m_playerlist.Count; ++i)
        {
            for (int j = 0; j < m_playerlist[i].mCelllist.Count; ++j)
            {
                m_playerlist[i].mCelllist[j].Destroy();
            }
            if (mPlayerModelBack.ContainsKey(m_playerlist[i].id))
            {
                m_playerlist[i].modid = mPlayerModelBack[m_playerlist[i].id];
            }
            if (mPlayerSkinBack.ContainsKey(m_playerlist[i].id))
            {
                m_playerlist[i].skinid = mPlayerSkinBack[m_playerlist[i].id];
            }

            if (m_playerlist[i].id == controllerPlayer.id)
            {
                bControlPlayer = true;
            }
        }
        if (!bControlPlayer)
        {
            for (int i = 0; i < controllerPlayer.mCelllist.Count; ++i)
            {
                controllerPlayer.mCelllist[i].Destroy();
            }
            if (mPlayerModelBack.ContainsKey(controllerPlayer.id))
            {
                controllerPlayer.modid = mPlayerModelBack[controllerPlayer.id];
            }
            if (mPlayerSkinBack.ContainsKey(controllerPlayer.id))
            {
                controllerPlayer.skinid = mPlayerSkinBack[controllerPlayer.id];
            }
        }
        mPlayerModelBack.Clear();
        mPlayerSkinBack.Clear();
    }

    /// <summary>
    /// Bullet food, recognised by its name prefix, keeps its model. Every other food loses its
    /// first cell's body and gets the event model name.
    /// </summary>
    void ChangeAllFood()
    {
        for(int i = 0; i < m_Foodlist.Count; ++i)
        {
            UnitInfo u = m_Foodlist[i];
            if(u != null && u.name.StartsWith("bulletfood_"))
            {
                //bullet food
                continue;
            }

            m_Foodlist[i].mCelllist[0].Destroy();
            SetFoodEventName(m_Foodlist[i]);
        }
    }

    /// <summary>
    /// Picks the eater-event model by weight: weight 2 uses one model per food class, weight 5 and
    /// weight 10 each have their own, and any other weight keeps its current model.
    /// </summary>
    void SetFoodEventName(UnitInfo u)
    {
        String sName = string.Empty;

        if (u.weight == 2)
        {
            switch ((ProtoLib.ENUM_MODEL_CLASS)u.modid)
            {
                case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_FOOD_1:
                    sName = "Effects/shishen01";
                    break;
                case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_FOOD_2:
                    sName = "Effects/shishen04";
                    break;
                case ProtoLib.ENUM_MODEL_CLASS.MODEL_CLASS_FOOD_3:
                    sName = "Effects/shishen05";
                    break;
            }
        }
        if (sName == string.Empty)
        {
            if (u.weight == 5)
                sName = "Effects/shishen02";
            else if (u.weight == 10)
                sName = "Effects/shishen03";
        }

        if (sName != string.Empty)
        {
            u.sModName = sName;
        }
    }

    /// <summary>
    /// Reverse of ChangeAllFood: each ordinary food's model goes back to the scene food table for
    /// the current map and weight.
    /// </summary>
    void RestoreAllFood()
    {
        for (int i = 0; i < m_Foodlist.Count; ++i)
        {
            UnitInfo u = m_Foodlist[i];
            if (u != null && u.name.StartsWith("bulletfood_"))
            {
                //bullet food
                continue;
            }

            m_Foodlist[i].mCelllist[0].Destroy();
            if (m_nBattleType == BATTLE_TYPE.BT_SPCTATOR)
            {
                m_Foodlist[i].sModName = ConfigInfoManager.CfgInfoMgr.GetSceneFoodModel(mSpectatorEnterGameData.MapID, m_Foodlist[i].weight);
            }
            else
            {
                m_Foodlist[i].sModName = ConfigInfoManager.CfgInfoMgr.GetSceneFoodModel(mEnterGameData.MapID, m_Foodlist[i].weight);
            }
        }
    }

    /// <summary>
    /// Applies the running witch event to a new player and saves the originals for restoring;
    /// nothing happens when no event is active.
    /// </summary>
    void CheckEventWithNewPlayer(UnitInfo u)
    {
        if (changeModid == 0)
            return;

        mPlayerModelBack.Add(u.id, u.modid);
        mPlayerSkinBack.Add(u.id, u.skinid);
        u.modid = changeModid;
        u.skinid = -1;
    }

    void CheckEventEatIcon(GameObject go)
    {
        if (changeModid == 0)
            return;

        go.SetActive(false);
    }

    /// <summary>
    /// Model id forced by the witch event; 0 means no such event is running.
    /// </summary>
    int changeModid = 0;

    /// <summary>
    /// Id of the running random event, read by NewFood and OnUpdate; reset to EVENT_NONE when the
    /// event ends.
    /// </summary>
    int EventId = 0;
    /// <summary>
    /// Finish-combo window start and count, used by OnPlayerDead.
    /// </summary>
    int starteattime5s = 0;
    int cureatnum5s = 0;

    /// <summary>
    /// Shows a player notice on the billboard. Unknown players are ignored; notice 9 about the
    /// controlled player is shown as a death entry instead.
    /// </summary>
    public void OnGameNotice(byte[] bytes)
    {
        ProtoLib.S2CMsgGameNotice Msg = new ProtoLib.S2CMsgGameNotice();
        Msg.Deserialize(bytes);
        string p = string.Empty;
        for (int i = 0; i < m_playerlist.Count; i++)
        {
            if (m_playerlist[i].id == Msg.PlayerID)
            {
                p = m_playerlist[i].name;
                break;
            }
        }

        if (p == string.Empty)
        {
            return;
        }

        if (Msg.NoticeID == 9 && Msg.PlayerID == controllerPlayer.id)
        {
            UpdateBillBoard((int)BillBoardType.BT_DIE, controllerPlayer.name,0);
            return;
        }

        UpdateBillBoard((int)BillBoardType.BT_STATUS, p,Msg.NoticeID);
    }

    /// <summary>
    /// Switches the spectated unit to the player with that id; returns false and leaves the view
    /// unchanged when no such player is listed.
    /// </summary>
    public bool ChangeViewPlayer(int id)
    {
        for (int i = 0; i < m_playerlist.Count; ++i)
        {
            if(m_playerlist[i].id == id)
            {
                mViewPlayer = m_playerlist[i];
                return true;
            }
        }
        return false;
    }
}
