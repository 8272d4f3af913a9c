/*
 * Runs a step-by-step tutorial through one long-lived singleton, with the numeric step value
 * choosing what each frame does. Steps below TS_10 run a scripted arena lesson, and only while the
 * tutorial state is current and loading is over. Each frame Update checks the current goal (reach
 * a marker, eat food, catch a wandering rival, split, fire) using flat XZ distances against radii
 * that grow and shrink as the bodies eat and fire. A met goal calls NextStep, which advances the
 * step, skips steps already set in a server bit field, posts that field over HTTP, and then lays
 * out either the next arena goal or a guide finger over the main-city UI. A shared "NPC is
 * talking" flag holds back input, movement and hint timing until NPCTalkOver clears it. When the
 * step reaches TS_TUTORL_OVER or TS_TUTORL_OVER2, the manager waits for the save, leaves a 3D
 * pointer arrow in the city, clears TutorialOpen and destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TutorialManager : MonoBehaviour {
    /// <summary>
    /// Numeric values matter, because code compares steps with &lt; and &gt;=. TS_1 to TS_10 are 0
    /// to 9. TS_11 to TS_17 are 10 to 16. TS_TUTORL_OVER is 17 and has no step of its own. TS_18 to
    /// TS_21 are 18 to 21, TS_TUTORL_OVER2 is 22 and TS_MAX is 23. getNextStep records step n as
    /// bit n+7 of the server flag, so TS_1 maps to bit 7.
    /// </summary>
    public enum TUTORIAL_STEP {
        TS_1 = 0,
        TS_2,
        TS_3,
        TS_4,
        TS_5,
        TS_6,
        TS_7,
        TS_8,
        TS_9,   // 展示奖励
        TS_10,
        /// <summary>
        /// The alias reuses 9, so TS_11 becomes 10 rather than 11. Update treats every value below
        /// this one as arena and every value from it on as main city.
        /// </summary>
        TS_TUTORLSCENE_OVER = TS_10, // tutorial scene

        TS_11,  // 初始化到加分地  打开精灵界面点击精灵
        TS_12,  // 点选出站按钮
        TS_13,  // 点击返回
        TS_14,
        TS_15,  // 找到擂台赛入口
        TS_16,  // 签到
        TS_17,  // 完成任务

        /// <summary>
        /// Landing exactly on 17 ends the first city run: NextStep starts tutorialOver, and
        /// openFinalArrowInMainCity puts its arrow over the arena title.
        /// </summary>
        TS_TUTORL_OVER = 17, // 全部完成新手指引

        TS_18,  // 团战
        TS_19,  // 引导使用道具
        TS_20,  // 匹配战
        TS_21,  // 领取奖励

        /// <summary>
        /// getNextStep stops incrementing at this value, and NextStep treats reaching it as the end
        /// of the second city run.
        /// </summary>
        TS_TUTORL_OVER2 = 22,

        TS_MAX = 23,
    }

    /// <summary>
    /// Static, so other code can read it without an instance. It starts true, Awake forces it true,
    /// and tutorialOver sets it false once the whole run finishes.
    /// </summary>
    public static bool TutorialOpen
    {
        set { m_bTutorialOpen = value; }
        get
        {
            return m_bTutorialOpen;
        }
    }
    private static bool m_bTutorialOpen = true;

    /// <summary>
    /// Current step. Update and NextStep route on its numeric order, not on its names.
    /// </summary>
    private TUTORIAL_STEP m_nTutorialStep;

    /// <summary>
    /// Singleton reference, overwritten by whichever instance runs Awake last.
    /// </summary>
    private static TutorialManager m_TutorialMgr = null;

    /// <summary>
    /// Flat collision radius of the main body, starting at 0.6. Eating, catching, firing and the
    /// restore in initTutorialInfo change it, and each change is followed by a collider resize.
    /// </summary>
    private float m_fPlayerRadius = 0.3f * 2;
    /// <summary>
    /// Same role for the split-off body, set by PlayerSplit or by the TS_5 restore and grown by
    /// what that body eats.
    /// </summary>
    private float m_fSPlayerRadius = 0.3f * 2;
    /// <summary>
    /// Shared radius of every food and emission ball. A hit needs the flat distance to be at most
    /// this plus the eater's radius, for example 0.45 + 0.6 = 1.05 at the start.
    /// </summary>
    private float m_fFoodBallRadius = 0.225f * 2;
    /// <summary>
    /// Divides the 0.3 of growth shared over one round of food. InitTutorial resets it to the food
    /// panel's child count, so with 12 foods each bite adds 0.025.
    /// </summary>
    private int m_nFoodNum = 12;

    private GameObject m_objPlayerController;
    private GameObject m_objRivalController;
    private GameObject m_objPSplitController;
    private BattlePlayer m_battlePlayer;
    private BattlePlayer m_battleRival;
    private GameObject m_objSmoke;
    private GameObject m_objSplitSmoke;
    private GameObject m_objRivalSmoke;
    private GameObject m_objTutorial1Arrow;
    private GameObject m_objRivalArrow;
    private GameObject m_objScreenFollowPlayerMove;
    private GameObject m_objFoodBallPanel;
    private GameObject m_objFoodBallShadowPanel;
    private GameObject m_EmissionBallPanel;
    private ParticleSystem m_RivalDeathParticle;
    private ParticleSystem m_PlayerDivideParticle;

    private GameObject m_objTutorialUIInMainCity;
    private GameObject m_objTutorialUIFinger;
    private GameObject m_objTutorialUINPC;
    private GameObject m_objTutorialUIBG;
    private GameObject m_objFingerTexture;
    private GameObject m_objFingerTexture1;

    private TutorialBulletFoodObj m_objBulletFood1;
    private TutorialBulletFoodObj m_objBulletFood2;

    private UISprite m_uiArrow;

    /// <summary>
    /// Static, so the arrow created just before the manager destroys itself can still be reached by
    /// other code afterwards.
    /// </summary>
    public static GameObject m_objLastStepArrow = null;	// 教程完成后的指引箭头
    public static GameObject m_objLastItemBattleStepArrow = null;	// 道具战斗指引

    /// <summary>
    /// Time.time at which the body was last seen standing still; 0 means no idle period is being
    /// timed. updateUIAnimation starts the hint arrow 0.5 s after it.
    /// </summary>
    private float m_fCountTime = 0;
    /// <summary>
    /// Time.time from which the NPC show/hide cycle is measured; 0 means the cycle has not started
    /// for the current idle period.
    /// </summary>
    private float m_fNPCCountTime = 0;
    /// <summary>
    /// While true, updateLogicInMainCity leaves the overlay as it is. Once false, the overlay is
    /// shown exactly while the main city state is current.
    /// </summary>
    private bool m_bTutorialHide = true;
    /// <summary>
    /// True while the NPC is speaking. Update then skips input, movement and hint timing until
    /// NPCTalkOver clears it.
    /// </summary>
    private bool m_bIsNPCSay = true;

    /// <summary>
    /// Turning state shared by FaceTo and UpdateFaceTo for both bodies: target yaw, degrees per
    /// second, and current yaw.
    /// </summary>
    private float m_fFaceToDeg = 0;
    private float m_fDeltaDeg = 0;
    private float m_fCurdeg = 0;

    /// <summary>
    /// Set once InitTutorial or InitTutorialInMainCity has laid out the current step. Update's
    /// per-step goal checks run only while it is true.
    /// </summary>
    private bool m_bInitTutorialStep = false;
    /// <summary>
    /// Set for steps taught through an on-screen button (split, fire, reward). updateInput then
    /// returns before the joypad can be shown.
    /// </summary>
    public bool m_bTutorialUIDispaly = false;

    /// <summary>
    /// Turns true when initTutorialUIInMainCity has built the city overlay and the loading screen
    /// is gone.
    /// </summary>
    private bool m_bTutorialInCity = false;

    /// <summary>
    /// LoadTutorialScene polls this until the intro animation reports done. playStartAnimation sets
    /// it true at once for any start step other than TS_1.
    /// </summary>
    private bool m_bStartAnimationPlayerOver = false;
    private const string m_sSetConfigFlagUrl = "/game/town/setconfigflag";
    /// <summary>
    /// When false, getNextStep neither records bits nor skips steps, and SaveToServer returns
    /// straight away.
    /// </summary>
    private bool m_bSaveServer;
    /// <summary>
    /// Bit field of completed steps; finishing step n adds 2 to the power n+7.
    /// </summary>
    private int m_nServerFlag = 0;
    /// <summary>
    /// Raised by NextStep and cleared when the save is skipped, fails, or its reply is handled.
    /// tutorialOver waits on it before destroying this object.
    /// </summary>
    private bool m_bSaveing = false;
    WWW m_wwwSetConfigFlag = null;


    public TUTORIAL_STEP TutorialStep
    {
        get { return m_nTutorialStep; }
    }
    public static TutorialManager TutorialMgr
    {
        get { return m_TutorialMgr; }
    }
    public float NPCCountTime
    {
        set { m_fNPCCountTime = value; }
    }
    public bool TutorialInCity
    {
        get { return m_bTutorialInCity; }
    }
    public bool NPCSay
    {
        get { return m_bIsNPCSay; }
    }

    // Use this for initialization
    protected virtual void Awake()
    {
        // The last instance to wake becomes TutorialMgr and reopens the tutorial.
        m_TutorialMgr = this;
        m_bTutorialOpen = true;
        // Keeps this object across scene loads, so one instance and its step drive both the arena
        // steps and the main-city steps.
        GameObject.DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Stores the step to resume from and the save options but starts nothing; Update and
    /// LoadTutorialScene pick the step up later. nServerFlag is the bit field already recorded,
    /// which getNextStep uses to skip steps already done.
    /// </summary>
    public void Init(TUTORIAL_STEP nCurrentStep, bool bSaveServer = false, int nServerFlag = 0)
    {
        m_nTutorialStep = nCurrentStep;
        m_bSaveServer = bSaveServer;
        m_nServerFlag = nServerFlag;
        m_bInitTutorialStep = false;
        return;
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Per-frame driver. From TS_10 on it only maintains the city overlay. Below that it checks the
    /// arena goal, moves the camera, and, unless the NPC is talking, reads input, moves and
    /// animates the bodies and times the hints.
    /// </summary>
    void Update()
    {
        if (StateManager.share == null)
            return;

        // TS_1 to TS_9 run only inside the tutorial state after loading; the arena objects are not
        // bound until LoadTutorialScene has run.
        if (m_nTutorialStep < TUTORIAL_STEP.TS_10)
        {
            if (StateManager.share.current != StateTutorial.StTutorial)
                return;
            if (!LoadingUI.IsOver())
                return;
        }
        else
        {
            updateLogicInMainCity();
            return;
        }

        // Goal checks wait for InitTutorial. For TS_8 that happens only after the NPC finishes
        // talking.
        if (m_bInitTutorialStep)
        {
            switch (m_nTutorialStep)
            {
                case TUTORIAL_STEP.TS_1:
                    if (m_objPlayerController != null && m_objTutorial1Arrow != null)
                    {
                        // Reached when the flat centre distance is at most 2.35 minus the player
                        // radius; at radius 0.6 the centres must be 1.75 apart or closer.
                        if (getFlatDistance(m_objPlayerController.transform.position, m_objTutorial1Arrow.transform.position) <= 2.35f - m_fPlayerRadius)
                        {
                            m_objTutorial1Arrow.SetActive(false);
                            if (m_objScreenFollowPlayerMove != null)
                            {
                                m_objScreenFollowPlayerMove.SetActive(false);
                            }
                            StateTutorial.StTutorial.SetTutorialAnimInfo(null, null);
                            NextStep();
                        }
                    }
                    break;
                case TUTORIAL_STEP.TS_2:
                    if (m_objPlayerController != null && m_objTutorial1Arrow != null && m_objFoodBallPanel != null && m_objFoodBallShadowPanel != null)
                    {
                        bool bFoodLeft = false;
                        List<string> listEaten = new List<string>();
                        for (int i = 0; i < m_objFoodBallPanel.transform.childCount; ++i)
                        {
                            GameObject objFood = m_objFoodBallPanel.transform.GetChild(i).gameObject;
                            if (objFood != null && objFood.activeSelf)
                            {
                                // A food counts as eaten when the flat centre distance is at most
                                // the two radii added together, for example 1.05 at radius 0.6.
                                if (getFlatDistance(m_objPlayerController.transform.position, objFood.transform.position) <= m_fFoodBallRadius + m_fPlayerRadius)
                                {
                                    objFood.SetActive(false);
                                    listEaten.Add(objFood.name);
                                    AudioManager.AudioMgr.PlaySoundEffect("sound_003", 1f, false);
                                    if (m_nFoodNum != 0)
                                    {
                                        // Growth is split so that eating the whole round adds 0.3
                                        // in total; with 12 foods, radius 0.6 becomes 0.9.
                                        m_fPlayerRadius += 0.3f / m_nFoodNum;
                                        resizePlayerCollider(m_objPlayerController, m_fPlayerRadius);
                                    }
                                }
                                // Set for every food that was active when checked, including one
                                // eaten this frame. The step therefore advances on the next frame
                                // that finds no active food.
                                bFoodLeft = true;
                            }
                        }
                        // Shadows are matched to the foods eaten this frame by name and hidden in
                        // the same frame.
                        hideFoodShadows(listEaten);

                        if (!bFoodLeft)
                        {
                            m_objTutorial1Arrow.SetActive(false);
                            if (m_objScreenFollowPlayerMove != null)
                            {
                                m_objScreenFollowPlayerMove.SetActive(false);
                            }
                            if (m_objFoodBallPanel != null)
                            {
                                m_objFoodBallPanel.SetActive(false);
                            }
                            if (m_objFoodBallShadowPanel != null)
                            {
                                m_objFoodBallShadowPanel.SetActive(false);
                            }
                            StateTutorial.StTutorial.SetTutorialAnimInfo(null, null);
                            NextStep();
                        }
                    }
                    break;
                // The rival roams near the hidden marker and dies when the player touches it.
                case TUTORIAL_STEP.TS_3:
                    if (m_battleRival != null)
                    {
                        // 2.8 is how far the rival may stray from the marker before wanderRival
                        // turns it back.
                        wanderRival(2.8000002f);

                        // The death particle must not be playing and the rival body must still be
                        // active. A catch therefore triggers once and cannot repeat while its
                        // effect runs.
                        if (m_objPlayerController != null && m_RivalDeathParticle != null && !m_RivalDeathParticle.isPlaying && m_objRivalController != null && m_objRivalController.activeSelf)
                        {
                            // A catch needs the flat distance to be at most 0.6 plus the player
                            // radius, for example 1.5 at radius 0.9.
                            if (getFlatDistance(m_objPlayerController.transform.position, m_battleRival.transform.position) <= 0.6f + m_fPlayerRadius)
                            {
                                killRival();
                                // A catch adds 0.3, so 0.9 after the food round becomes 1.2. That
                                // is the size initTutorialInfo restores for TS_4.
                                m_fPlayerRadius += 0.3f;
                                resizePlayerCollider(m_objPlayerController, m_fPlayerRadius);
                                // The step advances after the 0.5 s wait in
                                // waitDeathAnimOverToNextStep, which also tidies the round's
                                // objects.
                                StartCoroutine(waitDeathAnimOverToNextStep());
                            }
                        }
                    }
                    break;
                // Combined round after the split. Either body can eat food or catch the rival, and
                // each grows its own radius.
                case TUTORIAL_STEP.TS_5:
                    if (m_objPlayerController != null && m_objPSplitController != null && m_objTutorial1Arrow != null && m_objFoodBallPanel != null && m_objFoodBallShadowPanel != null && m_battleRival != null)
                    {
                        bool bFoodLeft = false;
                        // A rival whose body is already inactive counts as dead for this whole
                        // frame.
                        bool bRivalAlive = true;
                        if (m_objRivalController != null && !m_objRivalController.activeSelf)
                        {
                            bRivalAlive = false;
                        }
                        bool bAte = false;
                        List<string> listEaten = new List<string>();
                        for (int i = 0; i < m_objFoodBallPanel.transform.childCount; ++i)
                        {
                            GameObject objFood = m_objFoodBallPanel.transform.GetChild(i).gameObject;
                            if (objFood != null && objFood.activeSelf)
                            {
                                if (getFlatDistance(m_objPlayerController.transform.position, objFood.transform.position) <= m_fFoodBallRadius + m_fPlayerRadius)
                                {
                                    objFood.SetActive(false);
                                    listEaten.Add(objFood.name);
                                    AudioManager.AudioMgr.PlaySoundEffect("sound_003", 1f, false);
                                    bAte = true;
                                    if (m_nFoodNum != 0)
                                    {
                                        m_fPlayerRadius += 0.3f / m_nFoodNum;
                                        resizePlayerCollider(m_objPlayerController, m_fPlayerRadius);
                                    }
                                }
                                else if (getFlatDistance(m_objPSplitController.transform.position, objFood.transform.position) <= m_fFoodBallRadius + m_fSPlayerRadius)
                                {
                                    objFood.SetActive(false);
                                    listEaten.Add(objFood.name);
                                    AudioManager.AudioMgr.PlaySoundEffect("sound_003", 1f, false);
                                    bAte = true;
                                    if (m_nFoodNum != 0)
                                    {
                                        m_fSPlayerRadius += 0.3f / m_nFoodNum;
                                        resizePlayerCollider(m_objPSplitController, m_fSPlayerRadius);
                                    }
                                }
                                else
                                {
                                    // Unlike TS_2, only foods that neither body reached count as
                                    // left.
                                    bFoodLeft = true;
                                }
                            }
                        }
                        // Nothing left, nothing eaten and no rival means the finishing frame has
                        // already passed. Stopping here keeps waitDeathAnimOverToNextStep from
                        // being started again on every later frame.
                        if (!bFoodLeft && !bAte && !bRivalAlive)
                        {
                            break;
                        }
                        hideFoodShadows(listEaten);

                        // Wider roaming range of 5.8 around the marker for this round.
                        wanderRival(5.7999997f);

                        // Same catch test as TS_3, tried on the main body first and then on the
                        // split body, which takes the 0.3 growth if it made the catch.
                        if (m_objPlayerController != null && m_objPSplitController != null && m_RivalDeathParticle != null && !m_RivalDeathParticle.isPlaying && m_objRivalController != null && m_objRivalController.activeSelf)
                        {
                            if (getFlatDistance(m_objPlayerController.transform.position, m_battleRival.transform.position) <= 0.6f + m_fPlayerRadius)
                            {
                                killRival();
                                m_fPlayerRadius += 0.3f;
                                resizePlayerCollider(m_objPlayerController, m_fPlayerRadius);
                                bRivalAlive = false;
                            }
                            else if (getFlatDistance(m_objPSplitController.transform.position, m_battleRival.transform.position) <= 0.6f + m_fSPlayerRadius)
                            {
                                killRival();
                                m_fSPlayerRadius += 0.3f;
                                resizePlayerCollider(m_objPSplitController, m_fSPlayerRadius);
                                bRivalAlive = false;
                            }
                        }
                        // Finishes on the frame the last food or the rival goes; both must be
                        // gone.
                        if (!bFoodLeft && !bRivalAlive)
                        {
                            StartCoroutine(waitDeathAnimOverToNextStep());
                        }
                    }
                    break;
                // Fire lesson. The rival is pinned ahead of the player, and the first emission
                // ball flies at it once PlayerFire has activated that ball.
                case TUTORIAL_STEP.TS_6:
                    if (m_EmissionBallPanel != null)
                    {
                        bool bBallFlying = false;
                        if (m_objPlayerController != null && m_objRivalController != null)
                        {
                            // Re-placed every frame, so however the player turns, the rival stays
                            // 7 units straight ahead and faces the same way.
                            m_objRivalController.SetActive(true);
                            m_objRivalController.transform.forward = m_objPlayerController.transform.forward;
                            m_objRivalController.transform.position = m_objPlayerController.transform.position + m_objPlayerController.transform.forward * 7.0f;
                        }
                        if (m_objPlayerController != null)
                        {
                            GameObject objBall = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball1", true);
                            if (objBall.activeSelf)
                            {
                                // The ball moves 0.2 per frame along the player's forward, keeping
                                // its height, until it is within 0.2 of the rival. Starting at the
                                // player with the rival 7 ahead and nothing moving, that takes
                                // about 35 frames.
                                if (m_objRivalController != null && getFlatDistance(m_objRivalController.transform.position, objBall.transform.position) > 0.2f)
                                {
                                    Vector3 oldpos = objBall.transform.position;
                                    Vector3 newpos = oldpos + m_objPlayerController.transform.forward.normalized * 0.2f;
                                    objBall.transform.position = new Vector3(newpos.x, oldpos.y, newpos.z);
                                    bBallFlying = true;
                                }
                                else if (m_objRivalController != null && (m_objBulletFood1 == null || m_objBulletFood2 == null))
                                {
                                    // On arrival the ball becomes two foods placed to the rival's
                                    // left and right. The null check makes this happen once per
                                    // InitTutorial, which clears both references.
                                    m_objBulletFood1 = createBulletFood("Food1", -m_objRivalController.transform.right * 2.0f);
                                    m_objBulletFood2 = createBulletFood("Food2", m_objRivalController.transform.right * 2.0f);
                                    objBall.SetActive(false);
                                }
                            }
                        }
                        // The step ends only after the ball has landed and both food objects
                        // report IsOver.
                        if (!bBallFlying && m_objBulletFood1 != null && m_objBulletFood1.IsOver() && m_objBulletFood2 != null && m_objBulletFood2.IsOver())
                        {
                            NextStep();
                        }
                    }
                    // The bullet food objects are created with new and advanced by these explicit
                    // Update calls, which run even when the panel is missing.
                    if (m_objBulletFood1 != null)
                    {
                        m_objBulletFood1.Update();
                    }
                    if (m_objBulletFood2 != null)
                    {
                        m_objBulletFood2.Update();
                    }
                    break;
                // Pickup lesson. Every active child of the emission panel, whether a fired ball or
                // one of the two foods, must be eaten by either body.
                case TUTORIAL_STEP.TS_7:
                    if (m_objPlayerController != null && m_objPSplitController != null && m_EmissionBallPanel != null)
                    {
                        bool bBallLeft = false;
                        for (int i = 0; i < m_EmissionBallPanel.transform.childCount; ++i)
                        {
                            GameObject objBall = m_EmissionBallPanel.transform.GetChild(i).gameObject;
                            if (objBall != null && objBall.activeSelf)
                            {
                                if (getFlatDistance(m_objPlayerController.transform.position, objBall.transform.position) <= m_fFoodBallRadius + m_fPlayerRadius)
                                {
                                    objBall.SetActive(false);
                                    AudioManager.AudioMgr.PlaySoundEffect("sound_003", 1f, false);
                                    // Growth here is 5% per ball, for example 0.75 becomes 0.7875.
                                    m_fPlayerRadius *= 1.05f;
                                    resizePlayerCollider(m_objPlayerController, m_fPlayerRadius);
                                }
                                else if (getFlatDistance(m_objPSplitController.transform.position, objBall.transform.position) <= m_fFoodBallRadius + m_fSPlayerRadius)
                                {
                                    objBall.SetActive(false);
                                    AudioManager.AudioMgr.PlaySoundEffect("sound_003", 1f, false);
                                    m_fSPlayerRadius *= 1.05f;
                                    resizePlayerCollider(m_objPSplitController, m_fSPlayerRadius);
                                }
                                else
                                {
                                    bBallLeft = true;
                                }
                            }
                        }
                        // A ball eaten this frame no longer counts as left, so the step can
                        // advance on the very frame of the last pickup.
                        if (!bBallLeft)
                        {
                            m_objTutorial1Arrow.SetActive(false);
                            if (m_objScreenFollowPlayerMove != null)
                            {
                                m_objScreenFollowPlayerMove.SetActive(false);
                            }
                            if (m_EmissionBallPanel != null)
                            {
                                m_EmissionBallPanel.SetActive(false);
                            }
                            StateTutorial.StTutorial.SetTutorialAnimInfo(null, null);
                            NextStep();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        // Camera follow runs in every arena step, even before the step is initialised and while
        // the NPC talks.
        updateInfo();
        // While the NPC speaks, nothing below runs: no joypad, no movement, no idle or hint
        // timers.
        if (!m_bIsNPCSay)
        {
            updateInput();
            updatePlayerPosAndAnim();
            updateUIAnimation();
        }
    }

    /// <summary>
    /// Every goal check and button callback in this class ends here. It advances past the finished
    /// step, starts saving the new progress, and prepares whatever the new step needs.
    /// </summary>
    public void NextStep()
    {
        getNextStep();

        // The flag is raised before the coroutine starts. tutorialOver, started later in this same
        // call, therefore already sees a save in progress.
        m_bSaveing = true;
        StartCoroutine(SaveToServer());

        // Entering TS_10 leaves the arena, so the offline joypad and the follow object are
        // destroyed.
        if (m_nTutorialStep == TUTORIAL_STEP.TS_10)
        {
            if (BattleJoyPadOffLine.share != null)
            {
                BattleJoyPadOffLine.share.DestroyMyself();
            }
            if (m_objScreenFollowPlayerMove != null)
            {
                DestroyImmediate(m_objScreenFollowPlayerMove);
            }


        }

        // Routing by value: below TS_10 re-arms the arena, TS_10 to TS_17 and TS_18 to TS_21 arm
        // the next city finger, and 17 or 22 and above finish the run.
        if (m_nTutorialStep < TUTORIAL_STEP.TS_10)
        {
            initObject();
        }
        else if (m_nTutorialStep >= TUTORIAL_STEP.TS_10 && m_nTutorialStep < TUTORIAL_STEP.TS_TUTORL_OVER)
        {
            initObjectInMainCity();
        }
        else if (m_nTutorialStep > TUTORIAL_STEP.TS_TUTORL_OVER && m_nTutorialStep < TUTORIAL_STEP.TS_TUTORL_OVER2)
        {
            initObjectInMainCity();
        }
        else
        {
            StartCoroutine(tutorialOver());
        }
    }

    /// <summary>
    /// Ends the run without saving or clearing TutorialOpen. It destroys the joypad, the follow
    /// object, the city overlay and this manager's object at once.
    /// </summary>
    public void stoptutorial()
    {
        if (BattleJoyPadOffLine.share != null)
        {
            BattleJoyPadOffLine.share.DestroyMyself();
        }

        if (m_objScreenFollowPlayerMove != null)
        {
            DestroyImmediate(m_objScreenFollowPlayerMove);
        }

        DestroyImmediate(m_objTutorialUIInMainCity);
        DestroyImmediate(TutorialMgr.gameObject);
    }

    /// <summary>
    /// Advances by one unless already at TS_TUTORL_OVER2. When saving is on, it then marks the
    /// finished step in the bit field and skips past every following step whose bit is already set.
    /// </summary>
    void getNextStep()
    {
        int nCurStep = (int)m_nTutorialStep;
        if (m_nTutorialStep < TUTORIAL_STEP.TS_TUTORL_OVER2)
            ++m_nTutorialStep;
        if (!m_bSaveServer)
            return;
        // Bit n+7 marks step n as done. Finishing TS_1 (0) adds 128, and finishing TS_5 (4) adds
        // 2048.
        m_nServerFlag += 1 * (int)Mathf.Pow(2, nCurStep + 7);

        //本步骤的引导有服务器记录，直接跳过
        for (int i = 7 + (int)m_nTutorialStep; i < 30; i++)
        {
            // Bits are read upward from the new step and the loop stops at the first clear one.
            // Example: after TS_1 the step is TS_2; if bit 8 is set it moves to TS_3, and if bit 9
            // is clear it stays there.
            if ((((m_nServerFlag >> i) & 1) == 1))
            {
                ++m_nTutorialStep;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Posts the whole progress bit field to the town server. m_bSaveing is cleared on every path
    /// that makes no request.
    /// </summary>
    public IEnumerator SaveToServer()
    {
        if (!m_bSaveServer)
        {
            m_bSaveing = false;
            yield break;
        }
        // StartCoroutine runs a coroutine up to its first yield at once. This yield lets NextStep
        // finish preparing the new step before the request is built.
        yield return new WaitForSeconds(0.0f);

        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            // The sequence value is read before the shared counter is incremented, so each request
            // carries its own number.
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());
            // The body is a single form field, for example flag=640 when the bits for TS_1 and
            // TS_3 are set.
            string sParams = "flag=" + m_nServerFlag;
            byte[] post_data = System.Text.Encoding.UTF8.GetBytes(sParams);

            // Built from the town server address and port plus the fixed path in
            // m_sSetConfigFlagUrl.
            string sSetConfigFlag = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_sSetConfigFlagUrl;
            // Passing post data makes WWW send a POST. The reply is awaited in WaitForConfigFlag.
            m_wwwSetConfigFlag = new WWW(sSetConfigFlag, post_data, headers);

            StartCoroutine(WaitForConfigFlag());
        }
        else
        {
            Debug.LogWarning("TutorialManager no session!");
            m_bSaveing = false;
        }
    }

    /// <summary>
    /// Handles the save reply. A transport error clears m_bSaveing with a warning. A reply that
    /// GameEntry.CheckLoginAnotherPlace accepts ends the coroutine there. Otherwise the saved bit
    /// field is also copied into BattleStatus.settingsFlag.
    /// </summary>
    private IEnumerator WaitForConfigFlag()
    {
        // Yielding a WWW resumes this coroutine once the request has finished.
        yield return m_wwwSetConfigFlag;

        if (m_wwwSetConfigFlag.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwSetConfigFlag.error);
            m_bSaveing = false;
        }
        else if (m_wwwSetConfigFlag.isDone)
        {
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(m_wwwSetConfigFlag.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }
            m_bSaveing = false;
            BattleStatus.settingsFlag = m_nServerFlag;
        }
    }

    /// <summary>
    /// Final teardown: waits for the last save, leaves the city pointer arrow, closes the tutorial,
    /// and removes this manager and its overlay.
    /// </summary>
    IEnumerator tutorialOver()
    {
        // Destroying this object would stop the save coroutines running on it, so teardown waits
        // until the request has been handled.
        while (m_bSaveing)
        {
            yield return null;
        }

        // Must run before destruction, because it reads m_nTutorialStep to choose which arrow to
        // place.
        openFinalArrowInMainCity();

        TutorialOpen = false;
        DestroyImmediate(m_objTutorialUIInMainCity);
        DestroyImmediate(TutorialMgr.gameObject);
        AudioManager.AudioMgr.StopSoundEffect();

        // Reports completion as a one-off analytics event whose single field has the same key as
        // the event name.
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("新手引导完成", 1);
        TalkingDataGA.OnEvent("新手引导完成", dic);
    }

    /// <summary>
    /// Re-arms an arena step after a change. The NPC talks first, the state flags are cleared, the
    /// bodies stop and the timers reset.
    /// </summary>
    void initObject()
    {
        m_bIsNPCSay = true;
        m_bInitTutorialStep = false;
        m_bTutorialUIDispaly = false;
        // Hides the NPC and then lays out steps below TS_8 at once; TS_8 waits for NPCTalkOver.
        StateTutorial.StTutorial.ShowNPC(false);
        // 先显示NPC说话内容，关闭摇杆
        if (TutorialMgr.TutorialStep < TUTORIAL_STEP.TS_8)
            InitTutorial();

        if (BattleJoyPadOffLine.share != null)
            BattleJoyPadOffLine.share.Hide();
        if (m_battlePlayer != null)
        {
            m_battlePlayer.PlayIdle();
        }
        if(m_objSmoke != null)
        {
            m_objSmoke.SetActive(false);
        }
        if (m_objPSplitController != null && m_objPSplitController.activeSelf && m_objSplitSmoke != null)
        {
            m_objSplitSmoke.SetActive(false);
        }

        // Dropping the pending move stops the body from carrying on into the next step.
        m_fDistance = 0;
        m_fCountTime = 0;
        m_fNPCCountTime = 0;
    }

    /// <summary>
    /// City counterpart of initObject. It also hides the finger and dims the background before
    /// pointing at the next target.
    /// </summary>
    void initObjectInMainCity()
    {
        m_bIsNPCSay = true;
        m_bInitTutorialStep = false;
        m_bTutorialUIDispaly = false;
        StateTutorial.StTutorial.ShowNPC(false);
        closeFingerInMainCity();
        m_fCountTime = 0;
        m_fNPCCountTime = 0;

        InitTutorialInMainCity();
    }

    /// <summary>
    /// Coroutine run when the arena scene loads. It waits for the stage root, binds objects by
    /// scene path or name, hides what later steps reveal, and restores the layout for the resumed
    /// step. It then plays the intro and starts the step.
    /// </summary>
    public IEnumerator LoadTutorialScene()
    {
        // Waits for the stage root, which initCamera also anchors the camera on.
        while (GameObject.Find("stage03") == null)
        {
            yield return null;
        }

        m_objPlayerController = GameObject.Find("BattlePlayer/buicklion");
        m_objPSplitController = GameObject.Find("BattlePlayer/buicklionSplit");
        m_objRivalController = GameObject.Find("BattleRival/bird");
        m_battlePlayer = GameObject.Find("BattlePlayer").GetComponent<BattlePlayer>();
        m_battleRival = GameObject.Find("BattleRival").GetComponent<BattlePlayer>();
        // The rival stays hidden until InitTutorial for TS_3 or TS_5 shows it.
        m_battleRival.gameObject.SetActive(false);

        //初始化player
        m_battlePlayer.Init();
        m_battlePlayer.InitAnimation();
        m_battlePlayer.ToStateIdle();
        // The split body stays hidden until PlayerSplit or the TS_5 restore turns it on.
        m_objPSplitController.SetActive(false);

        //初始化rival，先隐藏
        m_battleRival.Init();
        m_battleRival.InitAnimation();
        m_battleRival.ToStateIdle();

        m_objSmoke = GenericHelper.FindChildByName(m_battlePlayer.gameObject, "move_smoke", true);
        m_objSplitSmoke = GenericHelper.FindChildByName(m_objPSplitController, "move_smoke", true);
        m_objRivalSmoke = GenericHelper.FindChildByName(m_battleRival.gameObject, "move_smoke", true);

        m_objTutorial1Arrow = GameObject.Find("zhixiang");
        // The marker already exists in the scene; InitTutorial moves it and shows it per step.
        m_objTutorial1Arrow.SetActive(false);

        m_objRivalArrow = GenericHelper.FindChildByName(m_battleRival.gameObject, "arrow", true);
        // Loaded as a prefab, then replaced by the instance added under the tutorial UI root.
        m_objScreenFollowPlayerMove = ResManager.LoadRes<GameObject>("prefabs/ScreenFollowPlayerMove");
        if (m_objScreenFollowPlayerMove != null)
        {
            m_objScreenFollowPlayerMove = NGUITools.AddChild(StateTutorial.StTutorial.uiroot, m_objScreenFollowPlayerMove);
            m_objScreenFollowPlayerMove.name = "ScreenFollowPlayerMove";
            m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objself = m_objPlayerController.gameObject;
            m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objFollowPlayer = m_objTutorial1Arrow;
            m_objScreenFollowPlayerMove.SetActive(false);
        }

        m_objFoodBallPanel = GameObject.Find("FoodBall");
        m_objFoodBallShadowPanel = GameObject.Find("FoodBallShadow");
        // Food and shadows stay hidden until TS_2 or TS_5.
        m_objFoodBallPanel.SetActive(false);
        m_objFoodBallShadowPanel.SetActive(false);

        GameObject objDeath = GameObject.Find("die");
        // killRival moves this particle's parent to the rival, so only the ring particle itself is
        // kept here.
        m_RivalDeathParticle = GenericHelper.FindChildByName(objDeath, "ring_01", true).GetComponent<ParticleSystem>();
        if (m_RivalDeathParticle != null)
        {
            m_RivalDeathParticle.Stop();
            m_RivalDeathParticle.gameObject.SetActive(false);
        }

        m_PlayerDivideParticle = GenericHelper.FindChildByName(m_battlePlayer.gameObject, "divide_player_line", true).GetComponent<ParticleSystem>();
        if (m_PlayerDivideParticle != null)
        {
            m_PlayerDivideParticle.Stop();
            m_PlayerDivideParticle.gameObject.SetActive(false);
        }

        // Every fired ball and both foods start hidden. PlayerFire and the TS_6 and TS_7 code turn
        // them on one by one.
        m_EmissionBallPanel = GameObject.Find("EmissionBall");
        GameObject objBall = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball1", true);
        objBall.SetActive(false);
        objBall = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball2", true);
        objBall.SetActive(false);
        objBall = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball3", true);
        objBall.SetActive(false);
        objBall = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball4", true);
        objBall.SetActive(false);
        objBall = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball5", true);
        objBall.SetActive(false);
        objBall = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball6", true);
        objBall.SetActive(false);
        objBall = GenericHelper.FindChildByName(m_EmissionBallPanel, "Food1", true);
        objBall.SetActive(false);
        objBall = GenericHelper.FindChildByName(m_EmissionBallPanel, "Food2", true);
        objBall.SetActive(false);
        if (m_EmissionBallPanel != null)
        {
            m_EmissionBallPanel.SetActive(false);
        }
        // Restores positions, radii and buttons for a step resumed from saved progress.
        initTutorialInfo();

        LoadingUI.SetProgress(1.0f);
        StartCoroutine(LoadingUI.Clear());

        // Input and goal checks stay off until the intro is done and initObject runs.
        m_bIsNPCSay = true;
        m_bInitTutorialStep = false;
        m_bTutorialUIDispaly = false;
        while (!LoadingUI.IsOver())
        {
            yield return null;
        }
        // The camera is built only after the loading screen is gone.
        initCamera();
        playStartAnimation();
        // For any start step other than TS_1 the loop body never runs, because playStartAnimation
        // already set the flag.
        while (!m_bStartAnimationPlayerOver)
        {
            m_bStartAnimationPlayerOver = StateTutorial.StTutorial.IsPlayerStartAnimationOver();
            yield return null;
        }

		AudioManager.AudioMgr.PlayAudio("bgm_002",true);
        // Starts the resumed or first step as if it had just been reached.
        initObject();
    }

    /// <summary>
    /// Only a start at TS_1 plays the intro. The player is hidden and turned to 180°, to be shown
    /// and turned back by the two PlayStartAnimation methods below.
    /// </summary>
    void playStartAnimation()
    {
        if (m_nTutorialStep == TUTORIAL_STEP.TS_1)
        {
            if (m_battlePlayer != null)
            {
                m_battlePlayer.transform.localEulerAngles = new Vector3(0, 180, 0);
                m_battlePlayer.gameObject.SetActive(false);
            }
            m_bStartAnimationPlayerOver = false;
            StateTutorial.StTutorial.PlayerStartAnimation();
            AudioManager.AudioMgr.StopAudio();
        }
        else
        {
            m_bStartAnimationPlayerOver = true;
        }
    }

    public void PlayStartAnimationShowPlayer()
    {
        if (m_battlePlayer != null)
        {
            m_battlePlayer.gameObject.SetActive(true);
        }
    }
    public void PlayStartAnimationRotatePlayer()
    {
        if (m_battlePlayer != null)
        {
            m_battlePlayer.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Creates the battle camera on the stage. It copies angle, offset, distance, FOV and configged
    /// from the first Zone found under the stage, if there is one.
    /// </summary>
    void initCamera()
    {
        GameObject objBattlePlane = GameObject.Find("stage03");
        BattleCamera.Create(objBattlePlane, Vector3.zero);
        // 出生点朝向
        // or 关卡配置
        Zone zone = objBattlePlane.GetComponentInChildren<Zone>();
        if (zone != null)
        {
            BattleCamera.share.degree_to_target = zone.cameraAngle;
            BattleCamera.share.degree_main = zone.cameraAngle;
            BattleCamera.share.transform.eulerAngles = zone.cameraAngle;
            BattleCamera.share.distance_offset = zone.cameraOffset;
            BattleCamera.share.distance_to_main = zone.dist;
            BattleCamera.share.distance_to_target = zone.dist;
            BattleCamera.share.FOV = zone.FOV;
            BattleCamera.share.configged = zone.configged;

        }
        BattleCamera.share.ToStateMain();
    }
    /// <summary>
    /// Keeps the battle camera on the main body every frame and sets its near and far distances
    /// from the body's collider height.
    /// </summary>
    void updateInfo()
    {
        if (m_objPlayerController != null && BattleCamera.share != null)
        {
            // The old distance is clamped and noted before the limits are recomputed below.
            BattleCamera.share.distance_to_target = Mathf.Clamp(BattleCamera.share.distance_to_target, BattleCamera.share.distance_close, BattleCamera.share.distance_far);
            BattleCamera.distance_note = BattleCamera.share.distance_to_target;
            BattleCamera.share.distance_to_main = BattleCamera.share.distance_to_target;
            float fScale = ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("CameraScale");
            float fNowSize = m_objPlayerController.transform.GetComponent<BoxCollider>().size.y;
            // This equals minus 0.2 times the collider height, so with a positive CameraScale a
            // bigger body lowers both limits. Example: at radius 0.6 the height is 1.3, and a
            // CameraScale of 10 gives a near limit of 35 - 2.6 = 32.4.
            float fSizeDis = fNowSize * 0.8f - fNowSize;
            BattleCamera.share.distance_close = 35 + fSizeDis * fScale;
            BattleCamera.share.distance_far = 60 + fSizeDis * fScale;
            // The target distance is then pinned to the near limit every frame.
            BattleCamera.share.distance_to_target = BattleCamera.share.distance_close;

            // First pass only: hooks up the target point, jumps it to the player and starts
            // following.
            if (BattleCamera.share.cameraTargetPoint == null)
            {
                if (m_objPlayerController != null)
                {
                    BattleCamera.share.cameraTargetPoint = BattleCamera.share.currentTarget.GetComponent<CameraTargetPoint>();
                    BattleCamera.share.currentTarget.position = m_objPlayerController.transform.position;

                    BattleCamera.share.cameraTargetPoint.UpdateCollision(BattleCamera.share.battleCamera, BattleCamera.share.currentTarget.position);
                    if (!BattleCamera.share.configged)
                        BattleCamera.share.ChangeDistance(BattleCamera.share.distance_close, m_fPlayerRadius, iTween.EaseType.easeInExpo);
                    BattleCamera.share.Follow();
                }
                else
                    return;
            }

            // Resets the camera's animated child whenever no camera animation is playing.
            if (!BattleCamera.share.realAnimation.isPlaying)
            {
                BattleCamera.share.realAnimation.transform.localPosition = Vector3.zero;
                BattleCamera.share.realAnimation.transform.localEulerAngles = Vector3.zero;
            }

            Vector3 p = m_objPlayerController.transform.position;

            BattleCamera.share.currentTarget.position = p;
            BattleCamera.share.cameraTargetPoint.UpdateCollision(BattleCamera.share.battleCamera, p);
            BattleCamera.share.cameraTargetPoint.UpdatePassThrough(BattleCamera.share.battleCamera, p);
            BattleCamera.share.Follow();
        }
    }

    /// <summary>
    /// City-phase frame work. It creates the overlay once, then shows it exactly while the main
    /// city state is current, after the hidden flag has cleared.
    /// </summary>
    void updateLogicInMainCity()
    {
        // initTutorialUIInMainCity assigns the overlay before its first yield, and StartCoroutine
        // runs up to that yield at once, so this starts only one build.
        if (m_objTutorialUIInMainCity == null)
            StartCoroutine(initTutorialUIInMainCity());

        if (!m_bTutorialHide)
        {
            if (StateManager.share.current != StateMainCity.share)
                m_objTutorialUIInMainCity.SetActive(false);
            else
                m_objTutorialUIInMainCity.SetActive(true);
        }
        else
        {
            // The first time the battle state is current the hidden flag clears, and from then on
            // the overlay follows the main city state.
            if (StateManager.share.current == StateBattleManager.share)
            {
                m_bTutorialHide = false;
            }
        }
    }

    /// <summary>
    /// Mouse button 0 shows the joypad at the press point and hides it on release. It does nothing
    /// when the press lands on the NGUI layer or a button step is showing.
    /// </summary>
    void updateInput()
    {
        bool down = Input.GetMouseButtonDown(0);
        bool press = Input.GetMouseButton(0);
        bool release = Input.GetMouseButtonUp(0);

        Vector2 p;
        p.x = Input.mousePosition.x;
        p.y = Input.mousePosition.y;

        bool op_2d = false;
        if (press)
        {
            RaycastHit hit_info;
            var cam = StateManager.share.gui_2d_camera;
            if (cam != null)
            {
                var ray = cam.ScreenPointToRay(Input.mousePosition);
                // Turns the layer index into a single-bit mask, for example layer 8 gives 256.
                LayerMask gui_2dMask = (int)Mathf.Pow(2, LayerMask.NameToLayer("ngui"));

                op_2d = Physics.Raycast(ray, out hit_info, 1000, gui_2dMask);

                // A press over UI returns before the joypad code. The button also reads as held on
                // its down frame, so this covers the down case as well.
                if (op_2d)
                    return;
            }
        }

        if (TutorialMgr.m_bTutorialUIDispaly)
        {
            return;
        }

        if (down)
        {
            // Created on the first press and bound to both bodies.
            if (BattleJoyPadOffLine.share == null)
            {
                BattleJoyPadOffLine.Create();
                BattleJoyPadOffLine.share.SetPlayer(m_objPlayerController, m_objPSplitController, null, null, null, null);
            }
            BattleJoyPadOffLine.share.Show();
            BattleJoyPadOffLine.share.SetPosition(Input.mousePosition);
        }
        if (release)
        {
            if (BattleJoyPadOffLine.share != null)
                BattleJoyPadOffLine.share.Hide();
        }
    }

    #region 本地移动逻辑
    /// <summary>
    /// Heading in degrees and stick amount last passed to PlayerMove; the amount is used as a
    /// per-frame speed.
    /// </summary>
    float m_fDegree;
    float m_fDistance;

    /// <summary>
    /// Turns both bodies toward the stick heading and moves them, keeping them inside the arena and
    /// apart from each other. It also switches walk or idle animation and smoke, and starts or
    /// cancels idle timing.
    /// </summary>
    public void updatePlayerPosAndAnim()
    {
        if (m_battlePlayer == null)
        {
            return;
        }

        // FaceTo and UpdateFaceTo share one set of turning fields, so each body is set up and
        // turned before the next body calls FaceTo.
        FaceTo(m_objPlayerController, m_fDegree);
        UpdateFaceTo(m_objPlayerController);
        if (m_objPSplitController != null && m_objPSplitController.activeSelf)
        {
            FaceTo(m_objPSplitController, m_fDegree);
            UpdateFaceTo(m_objPSplitController);
        }

        if (m_fDistance != 0 && m_objPlayerController != null)
        {
            Vector3 oldpos = m_objPlayerController.transform.position;
            // Each frame moves a tenth of the stick amount, for example 0.5 moves 0.05 units.
            Vector3 dir = m_objPlayerController.transform.forward.normalized * m_fDistance * 0.1f;
            Vector3 newpos = oldpos + dir;

            // Clamped to a square of half-width 36 minus the radius, for example ±35.4 at radius
            // 0.6.
            if (newpos.x > 36 - m_fPlayerRadius)
            {
                newpos.x = 36 - m_fPlayerRadius;
            }
            else if (newpos.x < -36 + m_fPlayerRadius)
            {
                newpos.x = -36 + m_fPlayerRadius;
            }

            if (newpos.z > 36 - m_fPlayerRadius)
            {
                newpos.z = 36 - m_fPlayerRadius;
            }
            else if (newpos.z < -36 + m_fPlayerRadius)
            {
                newpos.z = -36 + m_fPlayerRadius;
            }

            if (m_objPSplitController != null && m_objPSplitController.activeSelf)
            {
                Vector3 oldsppos = m_objPSplitController.transform.position;
                Vector3 dirsp = m_objPSplitController.transform.forward.normalized * m_fDistance * 0.1f;
                Vector3 newsppos = oldsppos + dirsp;

                if (newsppos.x > 36 - m_fSPlayerRadius)
                {
                    newsppos.x = 36 - m_fSPlayerRadius;
                }
                else if (newsppos.x < -36 + m_fSPlayerRadius)
                {
                    newsppos.x = -36 + m_fSPlayerRadius;
                }

                if (newsppos.z > 36 - m_fSPlayerRadius)
                {
                    newsppos.z = 36 - m_fSPlayerRadius;
                }
                else if (newsppos.z < -36 + m_fSPlayerRadius)
                {
                    newsppos.z = -36 + m_fSPlayerRadius;
                }

                // When the two bodies' flat circles touch or overlap, each is pushed 0.1 units
                // apart along the line between their centres, on top of its own move.
                if (Vector3.Distance(new Vector3(m_objPlayerController.transform.position.x, 0, m_objPlayerController.transform.position.z), new Vector3(m_objPSplitController.transform.position.x, 0, m_objPSplitController.transform.position.z)) <= m_fPlayerRadius + m_fSPlayerRadius)
                {
                    Vector3 vDistance = new Vector3(m_objPlayerController.transform.position.x, 0, m_objPlayerController.transform.position.z) - new Vector3(m_objPSplitController.transform.position.x, 0, m_objPSplitController.transform.position.z);
                    newsppos = -vDistance.normalized * 0.1f + newsppos;
                    newpos = vDistance.normalized * 0.1f + newpos;
                }

                m_objPSplitController.transform.position = new Vector3(newsppos.x, oldsppos.y, newsppos.z);
            }

            m_objPlayerController.transform.position = new Vector3(newpos.x, oldpos.y, newpos.z);

            // Below 0.25 the stick counts as released. The body idles, and the amount is zeroed so
            // the next frame takes the standing branch.
            if (m_fDistance < 0.25f)
            {
                m_battlePlayer.PlayIdle();
                if(m_objSmoke != null)
                {
                    m_objSmoke.SetActive(false);
                }
                if (m_objPSplitController != null && m_objPSplitController.activeSelf && m_objSplitSmoke != null)
                {
                    m_objSplitSmoke.SetActive(false);
                }
                m_fDistance = 0f;
                if (m_bInitTutorialStep && m_fCountTime == 0)
                {
                    m_fCountTime = Time.time;
                }
            }
            else
            {
                m_battlePlayer.PlayWalk();
                if (m_objSmoke != null)
                {
                    m_objSmoke.SetActive(true);
                }
                if (m_objPSplitController != null && m_objPSplitController.activeSelf && m_objSplitSmoke != null)
                {
                    m_objSplitSmoke.SetActive(true);
                }
                // Moving again cancels a running idle period: the timers reset and the hint arrow
                // and NPC are hidden.
                if (m_bInitTutorialStep && m_fCountTime != 0)
                {
                    m_fCountTime = 0;
                    m_fNPCCountTime = 0;
                    StateTutorial.StTutorial.StopTutorialAnimArrow();
                    StateTutorial.StTutorial.HideNPC();
                }
            }
        }
        else
        {
            m_battlePlayer.PlayIdle();
            if (m_objSmoke != null)
            {
                m_objSmoke.SetActive(false);
            }
            if (m_objPSplitController != null && m_objPSplitController.activeSelf && m_objSplitSmoke != null)
            {
                m_objSplitSmoke.SetActive(false);
            }
            // Standing still starts the idle clock even before the step is initialised.
            if (m_fCountTime == 0)
            {
                m_fCountTime = Time.time;
            }
        }
    }

    /// <summary>
    /// Drives hint timing from the idle clock. Example: standing from t=10 shows the arrow after
    /// 10.5, shows the NPC just after 13, hides it after 17.5 (after 21 in TS_1), and shows it
    /// again 3 s later.
    /// </summary>
    void updateUIAnimation()
    {
        if (m_fCountTime != 0 && m_fNPCCountTime == 0)
        {
            m_fNPCCountTime = Time.time;
        }

        if (m_fCountTime != 0 && Time.time - m_fCountTime > 0.5f)
        {
            StateTutorial.StTutorial.PlayTutorialAnimArrow();
            // NPC说话 
            if (Time.time - m_fNPCCountTime > 3 && !StateTutorial.StTutorial.IsNPCShow() && m_nTutorialStep < TUTORIAL_STEP.TS_8)
            {
                // In TS_6 the NPC is not shown while StateTutorial's m_nFireCount is above zero.
                if (m_nTutorialStep != TUTORIAL_STEP.TS_6 || StateTutorial.StTutorial.m_nFireCount <= 0)
                {
                    StateTutorial.StTutorial.ShowNPC(true);
                    m_fNPCCountTime = Time.time;
                }
            }
            if (Time.time - m_fNPCCountTime > 4.5f && StateTutorial.StTutorial.IsNPCShow() && m_nTutorialStep < TUTORIAL_STEP.TS_8)
            {
                if (m_nTutorialStep == TUTORIAL_STEP.TS_1)
                {
                    if (Time.time - m_fNPCCountTime > 8)
                    {
                        StateTutorial.StTutorial.HideNPC();
                        m_fNPCCountTime = Time.time;
                    }
                }
                else
                {
                    StateTutorial.StTutorial.HideNPC();
                    m_fNPCCountTime = Time.time;
                }
            }
        }
    }

    /// <summary>
    /// Stores heading and amount for the next updatePlayerPosAndAnim; nothing moves until that runs
    /// with the NPC silent.
    /// </summary>
    public void PlayerMove(float fDegree, float fDisrate)
    {
        m_fDegree = fDegree;
        m_fDistance = fDisrate;
    }

    /// <summary>
    /// Called when the NPC finishes. It re-enables control, then lays out TS_8, which initObject
    /// deferred, or shows the add-pet button for TS_9.
    /// </summary>
    public void NPCTalkOver()
    {
        m_bIsNPCSay = false;
        if (TutorialMgr.TutorialStep == TUTORIAL_STEP.TS_8)
            InitTutorial();
        if (TutorialMgr.TutorialStep == TUTORIAL_STEP.TS_9)
        {
            StateTutorial.StTutorial.DisplayAddPetBtn();
        }
    }
    #endregion

    #region 引导逻辑
    /// <summary>
    /// Lays out the current arena step. It places the marker and sets its particle size, points the
    /// follow object and hint arrow, and shows the step's objects or buttons. Finally it marks the
    /// step initialised.
    /// </summary>
    public void InitTutorial()
    {
        switch (m_nTutorialStep)
        {
            case TUTORIAL_STEP.TS_1:
                if (m_objTutorial1Arrow != null)
                {
                    // Marker at local (0,0,15); TS_1 ends when the player reaches it.
                    m_objTutorial1Arrow.transform.localPosition = new Vector3(0, 0, 15);
                    ParticleSystem particle = m_objTutorial1Arrow.GetComponentInChildren<ParticleSystem>();
                    if (particle != null)
                        particle.startSize = 6;
                    m_objTutorial1Arrow.SetActive(true);
                }
                if (m_objScreenFollowPlayerMove != null)
                {
                    m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objself = m_objPlayerController.gameObject;
                    m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objFollowPlayer = m_objTutorial1Arrow;
                    m_objScreenFollowPlayerMove.SetActive(true);
                }
                StateTutorial.StTutorial.SetTutorialAnimInfo(m_objPlayerController.gameObject, m_objTutorial1Arrow);
                m_fCountTime = Time.time;
                break;
            case TUTORIAL_STEP.TS_2:
                if (m_objTutorial1Arrow != null)
                {
                    m_objTutorial1Arrow.transform.localPosition = new Vector3(-15, 0, 15);
                    ParticleSystem particle = m_objTutorial1Arrow.GetComponentInChildren<ParticleSystem>();

                    if (particle != null)
                        particle.startSize = 12;
                    m_objTutorial1Arrow.SetActive(true);
                }

                if (m_objScreenFollowPlayerMove != null)
                {
                    m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objself = m_objPlayerController.gameObject;
                    m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objFollowPlayer = m_objTutorial1Arrow;
                    m_objScreenFollowPlayerMove.SetActive(true);
                }
                if (m_objFoodBallPanel != null)
                {
                    m_objFoodBallPanel.SetActive(true);
                }
                if (m_objFoodBallShadowPanel != null)
                {
                    m_objFoodBallShadowPanel.SetActive(true);
                }
                // Recounted from the panel so that the TS_2 growth totals 0.3, however many foods
                // the scene holds.
                m_nFoodNum = m_objFoodBallPanel.transform.childCount;
                StateTutorial.StTutorial.SetTutorialAnimInfo(m_objPlayerController.gameObject, m_objTutorial1Arrow);
                m_fCountTime = Time.time;
                break;
            case TUTORIAL_STEP.TS_3:
                if (m_objTutorial1Arrow != null)
                {
                    // The marker is placed where the rival appears but stays hidden; wanderRival
                    // still uses its position as the roaming centre.
                    m_objTutorial1Arrow.transform.localPosition = new Vector3(-6, 0, 17);
                    ParticleSystem particle = m_objTutorial1Arrow.GetComponentInChildren<ParticleSystem>();

                    if (particle != null)
                        particle.startSize = 8;
                    m_objTutorial1Arrow.SetActive(false);
                }

                if (m_objScreenFollowPlayerMove != null)
                {
                    m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objself = m_objPlayerController.gameObject;
                    // For this step the follow object points at the rival instead of the marker.
                    m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objFollowPlayer = m_battleRival.gameObject;
                    m_objScreenFollowPlayerMove.SetActive(true);
                }
                if (m_battleRival != null)
                {
                    m_battleRival.gameObject.transform.localPosition = new Vector3(-6, 0, 17);
                    m_battleRival.gameObject.SetActive(true);
                    m_battleRival.PlayWalk();
                    if (m_objRivalSmoke != null)
                    {
                        m_objRivalSmoke.SetActive(true);
                    }
                    if (m_objRivalController != null)
                    {
                        m_objRivalController.SetActive(true);
                    }
                }

                // The hint arrow animation targets the rival's own arrow child.
                StateTutorial.StTutorial.SetTutorialAnimInfo(m_objPlayerController.gameObject, m_objRivalArrow);
                m_fCountTime = Time.time;
                break;
            // The split is taught by a button. This step has no per-frame goal and ends through
            // PlayerSplit.
            case TUTORIAL_STEP.TS_4:
                StateTutorial.StTutorial.DisplaySpliteBotton(true);
                StateTutorial.StTutorial.EnableSpliteBotton(true);
                m_bTutorialUIDispaly = true;
                break;
            case TUTORIAL_STEP.TS_5:
                if (m_objTutorial1Arrow != null)
                {
                    m_objTutorial1Arrow.transform.localPosition = new Vector3(-15, 0, 15);
                    ParticleSystem particle = m_objTutorial1Arrow.GetComponentInChildren<ParticleSystem>();

                    if (particle != null)
                        particle.startSize = 15;
                    m_objTutorial1Arrow.SetActive(true);
                }
                if (m_objScreenFollowPlayerMove != null)
                {
                    m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objself = m_objPlayerController.gameObject;
                    m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objFollowPlayer = m_objTutorial1Arrow;
                    m_objScreenFollowPlayerMove.SetActive(true);
                }
                if (m_objFoodBallPanel != null)
                {
                    m_objFoodBallPanel.SetActive(true);
                }
                // TS_2 left every food and shadow inactive, so the whole hierarchy is reactivated
                // for the second round.
                SetChildObjsActive(m_objFoodBallPanel, true);
                if (m_objFoodBallShadowPanel != null)
                {
                    m_objFoodBallShadowPanel.SetActive(true);
                }
                SetChildObjsActive(m_objFoodBallShadowPanel, true);
                m_nFoodNum = m_objFoodBallPanel.transform.childCount;
                StateTutorial.StTutorial.SetTutorialAnimInfo(m_objPlayerController.gameObject, m_objTutorial1Arrow);

                if (m_battleRival != null)
                {
                    // The rival's own arrow is hidden; the marker leads this round.
                    GameObject objArrow = GenericHelper.FindChildByName(m_battleRival.gameObject, "arrow", true);
                    if (objArrow != null)
                    {
                        objArrow.SetActive(false);
                    }
                    m_battleRival.gameObject.transform.localPosition = new Vector3(-15, 0, 15);
                    m_battleRival.gameObject.SetActive(true);
                    m_battleRival.PlayWalk();
                    if (m_objRivalSmoke != null)
                    {
                        m_objRivalSmoke.SetActive(true);
                    }
                    if (m_objRivalController != null)
                    {
                        m_objRivalController.SetActive(true);
                    }
                }
                m_fCountTime = Time.time;
                break;
            // Fire lesson set-up: the rival stands idle 7 units ahead of the player, facing the
            // same way.
            case TUTORIAL_STEP.TS_6:
                if (m_EmissionBallPanel != null)
                {
                    m_EmissionBallPanel.SetActive(true);
                }
                if (m_battleRival != null)
                {
                    GameObject objArrow = GenericHelper.FindChildByName(m_battleRival.gameObject, "arrow", true);
                    if (objArrow != null)
                    {
                        objArrow.SetActive(false);
                    }
                    m_battleRival.gameObject.SetActive(true);
                    m_battleRival.PlayIdle();
                    if (m_objRivalSmoke != null)
                    {
                        m_objRivalSmoke.SetActive(false);
                    }
                    if (m_objRivalController != null)
                    {
                        m_objRivalController.SetActive(true);
                        Vector3 vPos = new Vector3(-15, 0, 15);
                        if (m_objPlayerController != null)
                        {
                            Vector3 vStart = m_objPlayerController.gameObject.transform.position;
                            Vector3 vfoward = m_objPlayerController.gameObject.transform.forward;
                            vPos = vStart + vfoward * 7.0f;
                            m_objRivalController.transform.forward = m_objPlayerController.gameObject.transform.forward;
                        }
                        m_objRivalController.transform.position = vPos;
                    }
                }
                StateTutorial.StTutorial.DisplayFireBotton(true);
                StateTutorial.StTutorial.EnableFireBotton(true);
                m_bTutorialUIDispaly = true;
                // Cleared so that the TS_6 frame code builds fresh bullet foods for this step.
                m_objBulletFood1 = null;
                m_objBulletFood2 = null;
                break;
            // Pickup set-up: the rival is hidden, and the two foods go 5 units ahead and 2 to each
            // side, with the marker between them.
            case TUTORIAL_STEP.TS_7:
                if (m_EmissionBallPanel != null)
                {
                    m_EmissionBallPanel.SetActive(true);
                }
                Vector3 vTargetPos = new Vector3(-15, 0, 15);
                Vector3 vFoodPos1 = Vector3.zero;
                Vector3 vFoodPos2 = Vector3.zero;
                if (m_objPlayerController != null)
                {
                    Vector3 vStart = m_objPlayerController.gameObject.transform.position;
                    Vector3 vfoward = m_objPlayerController.gameObject.transform.forward;
                    // Example: a player at the origin facing +z with right +x gives target
                    // (0,0,7), Food1 (2,0,5), Food2 (-2,0,5) and marker (0,0,5).
                    vTargetPos = vStart + vfoward * 7.0f;
                    vFoodPos1 = vTargetPos - vfoward * 2.0f + m_objPlayerController.transform.right * 2.0f;
                    vFoodPos2 = vTargetPos - vfoward * 2.0f - m_objPlayerController.transform.right * 2.0f;
                }
                if (m_battleRival != null)
                {
                    m_battleRival.gameObject.SetActive(false);
                    if (m_objRivalController != null)
                    {
                        m_objRivalController.SetActive(false);
                    }
                }
                if (m_objTutorial1Arrow != null)
                {
                    GameObject objFood1 = GenericHelper.FindChildByName(m_EmissionBallPanel, "Food1", true);
                    if (objFood1 != null)
                    {
                        objFood1.transform.position = vFoodPos1;
                    }
                    GameObject objFood2 = GenericHelper.FindChildByName(m_EmissionBallPanel, "Food2", true);
                    if (objFood2 != null)
                    {
                        objFood2.transform.position = vFoodPos2;
                    }
                    Vector3 vDirection = objFood1.transform.position - objFood2.transform.position;
                    float fdirection = Vector3.Distance(objFood1.transform.position, objFood2.transform.position);
                    // Half the distance along the normalised direction from Food2 to Food1 lands
                    // on their midpoint.
                    Vector3 vArrowPos = objFood2.transform.position + vDirection.normalized * fdirection / 2.0f;

                    m_objTutorial1Arrow.transform.localPosition = vArrowPos;

                    ParticleSystem particle = m_objTutorial1Arrow.GetComponentInChildren<ParticleSystem>();

                    if (particle != null)
                        particle.startSize = 8;
                    m_objTutorial1Arrow.SetActive(true);
                }
                if (m_objScreenFollowPlayerMove != null)
                {
                    m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objself = m_objPlayerController.gameObject;
                    m_objScreenFollowPlayerMove.GetComponent<ScreenFollowPlayerMove>().m_objFollowPlayer = m_objTutorial1Arrow;
                    m_objScreenFollowPlayerMove.SetActive(true);
                }
                StateTutorial.StTutorial.SetTutorialAnimInfo(m_objPlayerController.gameObject, m_objTutorial1Arrow);
                break;
            // Reward step, shown by DisplayReward; the joypad stays blocked.
            case TUTORIAL_STEP.TS_8:
                StateTutorial.StTutorial.DisplayReward();

                m_bTutorialUIDispaly = true;

                break;
            case TUTORIAL_STEP.TS_9:

                m_bTutorialUIDispaly = true;

                break;

            default:
                break;
        }

        // Marks the step ready for Update's goal checks and refreshes the tutorial UI.
        m_bInitTutorialStep = true;
        StateTutorial.StTutorial.InitTutorialUI();
    }
    #endregion


    #region 引导在主城中的逻辑
    /// <summary>
    /// Chooses the UI element the finger points at for each city step. false marks scene titles
    /// that must be projected from the 3D camera. A passed state makes the finger wait for that
    /// screen's animation. TS_17 and TS_21 point at nothing.
    /// </summary>
    public void InitTutorialInMainCity()
    {
        switch (m_nTutorialStep)
        {
            case TUTORIAL_STEP.TS_10:
                StartCoroutine(openFingerInMainCity("jiaose_title", false));
                break;
            case TUTORIAL_STEP.TS_11:
                StartCoroutine(openFingerInMainCity("ButtonPet", true, StateRoleInfo.share));
                break;
            // TS_12 also turns on the to-battle button and re-lays the pet list.
            case TUTORIAL_STEP.TS_12:
                StartCoroutine(openFingerInMainCity("ButtonToBattle", true, StateRoleInfo.share));
                StateRoleInfo.share.SetToBattleButton(true);
                StateRoleInfo.share.AdjustPetListPos();
                break;
            case TUTORIAL_STEP.TS_13:
                StartCoroutine(openFingerInMainCity("ButtonReturn", true, StateRoleInfo.share));
                break;
            case TUTORIAL_STEP.TS_14:
                StartCoroutine(openFingerInMainCity("jinjichang_title", false));
                break;
            case TUTORIAL_STEP.TS_15:
                StartCoroutine(openFingerInMainCity("btn_mathfight", true, StatePve.share));
                break;
            case TUTORIAL_STEP.TS_16:
                StartCoroutine(openFingerInMainCity("Signin", true, StateSignin.share));
                break;
            case TUTORIAL_STEP.TS_17:
                break;
            case TUTORIAL_STEP.TS_18:
                StartCoroutine(openFingerInMainCity("tuanzhan_title", false));
                break;
            case TUTORIAL_STEP.TS_19:
                StartCoroutine(openFingerInMainCity("Tutorial", true, StateProp.share));
                break;
            case TUTORIAL_STEP.TS_20:
                StartCoroutine(openFingerInMainCity("MatchBattle", true, StateProp.share));
                break;
            case TUTORIAL_STEP.TS_21:
                break;

            default:
                break;
        }

        m_bInitTutorialStep = true;
        StateTutorial.StTutorial.InitTutorialUI();
    }
    #endregion

    #region 玩家逻辑
    /// <summary>
    /// Runs after the last goal of TS_3 or TS_5. It waits 0.5 s so the death effect can play, then
    /// clears that round's arena objects and advances.
    /// </summary>
    IEnumerator waitDeathAnimOverToNextStep()
    {
        yield return new WaitForSeconds(0.5f);
        m_objTutorial1Arrow.SetActive(false);
        if (m_objScreenFollowPlayerMove != null)
        {
            m_objScreenFollowPlayerMove.SetActive(false);
        }
        if (m_objFoodBallPanel != null)
        {
            m_objFoodBallPanel.SetActive(false);
        }
        if (m_objFoodBallShadowPanel != null)
        {
            m_objFoodBallShadowPanel.SetActive(false);
        }
        if (m_EmissionBallPanel != null)
        {
            m_EmissionBallPanel.SetActive(false);
        }
        // Re-enabled here while the rival root is hidden, ready for the next time the root is
        // shown.
        if (m_objRivalController != null)
        {
            m_objRivalController.SetActive(true);
        }
        if (m_battleRival != null)
        {
            m_battleRival.gameObject.SetActive(false);
        }
        if (m_RivalDeathParticle != null)
        {
            m_RivalDeathParticle.Stop();
            m_RivalDeathParticle.gameObject.SetActive(false);
        }
        StateTutorial.StTutorial.SetTutorialAnimInfo(null, null);
        if (m_objPSplitController != null)
        {
            m_objPSplitController.SetActive(false);
        }
        NextStep();
    }

    /// <summary>
    /// Split button handler. It spawns the split body on top of the main one, sets both radii to
    /// 0.75 and resizes the colliders. waitDivideAnimOverToNextStep then pushes the two bodies
    /// apart.
    /// </summary>
    public void PlayerSplit()
    {
        if (m_objPSplitController != null)
        {
            m_objPSplitController.SetActive(true);
            m_objPSplitController.transform.position = m_objPlayerController.transform.position;
            m_objPSplitController.transform.eulerAngles = m_objPlayerController.transform.eulerAngles;
            if (m_battlePlayer != null)
            {
                m_fPlayerRadius = 0.75f;
                m_fSPlayerRadius = 0.75f;
                // Both bodies are reached this way because the split body sits under the
                // BattlePlayer root. Radius 0.75 gives scale 1.5 and collider size 1.6.
                BoxCollider[] objBoxColliders = m_battlePlayer.GetComponentsInChildren<BoxCollider>();
                for (int i = 0; i < objBoxColliders.Length; ++i)
                {
                    if (objBoxColliders[i] != null)
                    {
                        objBoxColliders[i].gameObject.transform.localScale = new Vector3(m_fPlayerRadius * 2, m_fPlayerRadius * 2, m_fPlayerRadius * 2);
                        objBoxColliders[i].size = new Vector3((m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2);
                    }
                }                
            }
            if (m_PlayerDivideParticle != null)
            {
                m_PlayerDivideParticle.gameObject.SetActive(true);
                m_PlayerDivideParticle.Play();
            }
            // 0.25 is not below the idle threshold, so the walk animation and smoke keep going
            // while the bodies separate.
            m_fDistance = 0.25f;
            StartCoroutine(waitDivideAnimOverToNextStep());
        }
    }

    /// <summary>
    /// Moves the split body 0.08 units per frame until the flat gap exceeds 4, which takes about 50
    /// frames from that push alone. It then stops the walk, waits 0.3 s and advances.
    /// </summary>
    IEnumerator waitDivideAnimOverToNextStep()
    {
        if (m_objPSplitController != null && m_objPSplitController.activeSelf && m_objPlayerController != null)
        {
            while (Vector3.Distance(new Vector3(m_objPlayerController.transform.position.x, 0, m_objPlayerController.transform.position.z), new Vector3(m_objPSplitController.transform.position.x, 0, m_objPSplitController.transform.position.z)) <= 4.0f)
            {
                Vector3 oldpos = m_objPSplitController.transform.position;
                Vector3 dir = m_objPSplitController.transform.forward.normalized * 0.8f * 0.1f;
                Vector3 newpos = oldpos + dir;
                if (newpos.x > 36 - m_fSPlayerRadius)
                {
                    newpos.x = 36 - m_fSPlayerRadius;
                }
                else if (newpos.x < -36 + m_fSPlayerRadius)
                {
                    newpos.x = -36 + m_fSPlayerRadius;
                }

                if (newpos.z > 36 - m_fSPlayerRadius)
                {
                    newpos.z = 36 - m_fSPlayerRadius;
                }
                else if (newpos.z < -36 + m_fSPlayerRadius)
                {
                    newpos.z = -36 + m_fSPlayerRadius;
                }
                m_objPSplitController.transform.position = new Vector3(newpos.x, oldpos.y, newpos.z);
                yield return null;
            }
            // Zeroing the amount lets the next frame idle the body.
            m_fDistance = 0f;
            yield return new WaitForSeconds(0.3f);
            if (m_RivalDeathParticle != null)
            {
                m_RivalDeathParticle.Stop();
                m_RivalDeathParticle.gameObject.SetActive(false);
            }
            NextStep();
        }
    }

    /// <summary>
    /// Fire button handler. Each body launches its first inactive ball from its own position (1 to
    /// 3 for the main body, 4 to 6 for the split body) and shrinks 5% per ball. The attack particle
    /// then plays.
    /// </summary>
    public void PlayerFire()
    {
        if (m_EmissionBallPanel == null)
        {
            return;
        }
        if (m_objPlayerController != null)
        {
            GameObject objBall1 = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball1", true);
            GameObject objBall2 = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball2", true);
            GameObject objBall3 = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball3", true);
            if (!objBall1.activeSelf)
            {
                objBall1.transform.position = m_objPlayerController.transform.position;
                objBall1.SetActive(true);
                // Example: 0.875 shrinks to 0.83125 after one shot.
                m_fPlayerRadius *= 0.95f;
            }
            else if (!objBall2.activeSelf)
            {
                objBall2.transform.position = m_objPlayerController.transform.position;
                objBall2.SetActive(true);
                m_fPlayerRadius *= 0.95f;
            }
            else if(!objBall3.activeSelf)
            {
                objBall3.transform.position = m_objPlayerController.transform.position;
                objBall3.SetActive(true);
                m_fPlayerRadius *= 0.95f;
            }

            // The collider is resized even when all three balls were already out and the radius
            // did not change.
            if (m_objPlayerController != null)
            {
                BoxCollider objBoxCollider = m_objPlayerController.GetComponentInChildren<BoxCollider>();
                if (objBoxCollider != null)
                {
                    objBoxCollider.gameObject.transform.localScale = new Vector3(m_fPlayerRadius * 2, m_fPlayerRadius * 2, m_fPlayerRadius * 2);
                    objBoxCollider.size = new Vector3((m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2);
                }
            }
        }

        if (m_objPSplitController != null && m_objPSplitController.activeSelf)
        {
            GameObject objBall1 = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball4", true);
            GameObject objBall2 = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball5", true);
            GameObject objBall3 = GenericHelper.FindChildByName(m_EmissionBallPanel, "Emissionball6", true);
            if (!objBall1.activeSelf)
            {
                objBall1.transform.position = m_objPSplitController.transform.position;
                objBall1.SetActive(true);
                m_fSPlayerRadius *= 0.95f;
            }
            else if (!objBall2.activeSelf)
            {
                objBall2.transform.position = m_objPSplitController.transform.position;
                objBall2.SetActive(true);
                m_fSPlayerRadius *= 0.95f;
            }
            else if (!objBall3.activeSelf)
            {
                objBall3.transform.position = m_objPSplitController.transform.position;
                objBall3.SetActive(true);
                m_fSPlayerRadius *= 0.95f;
            }
            if (m_objPSplitController != null)
            {
                BoxCollider objBoxCollider = m_objPSplitController.GetComponentInChildren<BoxCollider>();
                if (objBoxCollider != null)
                {
                    objBoxCollider.gameObject.transform.localScale = new Vector3(m_fSPlayerRadius * 2, m_fSPlayerRadius * 2, m_fSPlayerRadius * 2);
                    objBoxCollider.size = new Vector3((m_fSPlayerRadius + 0.05f) * 2, (m_fSPlayerRadius + 0.05f) * 2, (m_fSPlayerRadius + 0.05f) * 2);
                }
            }
        }
        AddAttackParticle();
    }

    #endregion

    #region NPC逻辑
    /// <summary>
    /// Sets up a turn from the object's current yaw to fDegree, going the short way round and
    /// finishing in 0.15 s.
    /// </summary>
    public void FaceTo(GameObject obj, float fDegree)
    {
        if (obj == null)
            return;

        float fSrcDeg = obj.transform.eulerAngles.y;

        m_fFaceToDeg = fDegree;

        float dd = m_fFaceToDeg - fSrcDeg;

        // Example: current 350 and target 10 give -340, so the target becomes 370 and the turn is
        // +20. Current 10 and target 350 give a source of 370 and a turn of -20.
        if (dd > 180.0f)
        {
            fSrcDeg += 360.0f;
            dd = m_fFaceToDeg - fSrcDeg;
        }
        else if (dd < -180.0f)
        {
            m_fFaceToDeg += 360.0f;
            dd = m_fFaceToDeg - fSrcDeg;
        }

        // Rate in degrees per second; a turn of +20 gives about 133.3°/s.
        m_fDeltaDeg = dd / 0.15f;
        m_fCurdeg = fSrcDeg;
    }

    /// <summary>
    /// Advances the current yaw by one frame's share and stops exactly on the target. It then wraps
    /// the yaw to 0–360 and writes a yaw-only rotation.
    /// </summary>
    public void UpdateFaceTo(GameObject obj)
    {
        if (obj == null)
            return;

        if (m_fDeltaDeg != 0.0f)
        {
            // Example: 133.3°/s at 60 frames per second adds about 2.2° per frame.
            m_fCurdeg += m_fDeltaDeg * Time.deltaTime;
            if (m_fDeltaDeg < 0.0f)
            {
                if (m_fCurdeg < m_fFaceToDeg)
                {
                    m_fCurdeg = m_fFaceToDeg;
                    m_fDeltaDeg = 0.0f;
                }
            }
            else if (m_fDeltaDeg > 0.0f)
            {
                if (m_fCurdeg > m_fFaceToDeg)
                {
                    m_fCurdeg = m_fFaceToDeg;
                    m_fDeltaDeg = 0.0f;
                }
            }

            float fDegree = m_fCurdeg;

            if (fDegree < 0)
                fDegree += 360;
            else if (fDegree > 360)
                fDegree -= 360;

            // Pitch and roll are overwritten with 0.
            obj.transform.eulerAngles = new Vector3(0, fDegree, 0);
        }
    }
    #endregion

    #region 工具逻辑
    /// <summary>
    /// Recursive: sets the active state of every descendant, but not of obj itself.
    /// </summary>
    void SetChildObjsActive(GameObject obj, bool bActive)
    {
        if (obj != null)
        {
            int width = obj.transform.childCount;
            for (int i = 0; i < width; ++i)
            {
                Transform childTrans = obj.transform.GetChild(i);
                if (childTrans != null && childTrans.gameObject != null)
                {
                    childTrans.gameObject.SetActive(bActive);

                    if (childTrans.childCount > 0)
                    {
                        SetChildObjsActive(childTrans.gameObject, bActive);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ignores height, so bodies and balls at different y can still meet.
    /// </summary>
    float getFlatDistance(Vector3 vFrom, Vector3 vTo)
    {
        return Vector3.Distance(new Vector3(vFrom.x, 0, vFrom.z), new Vector3(vTo.x, 0, vTo.z));
    }

    /// <summary>
    /// Uses the first BoxCollider found under the object. The scale is twice the radius and the box
    /// size is twice the radius plus 0.05, so radius 0.6 gives scale 1.2 and size 1.3.
    /// </summary>
    void resizePlayerCollider(GameObject objPlayer, float fRadius)
    {
        BoxCollider objBoxCollider = objPlayer.GetComponentInChildren<BoxCollider>();
        if (objBoxCollider != null)
        {
            objBoxCollider.gameObject.transform.localScale = new Vector3(fRadius * 2, fRadius * 2, fRadius * 2);
            objBoxCollider.size = new Vector3((fRadius + 0.05f) * 2, (fRadius + 0.05f) * 2, (fRadius + 0.05f) * 2);
        }
    }

    /// <summary>
    /// Shadows pair with foods by name: the shadow of food X is X_Shadow.
    /// </summary>
    void hideFoodShadows(List<string> listEaten)
    {
        for (int i = 0; i < m_objFoodBallShadowPanel.transform.childCount; ++i)
        {
            GameObject objShadow = m_objFoodBallShadowPanel.transform.GetChild(i).gameObject;
            if (objShadow != null && objShadow.activeSelf)
            {
                for (int j = 0; j < listEaten.Count; ++j)
                {
                    if (objShadow.name == listEaten[j] + "_Shadow")
                    {
                        objShadow.SetActive(false);
                    }
                }
            }
        }
    }

    void moveForward(Transform trans, float fStep)
    {
        Vector3 oldpos = trans.position;
        Vector3 newpos = oldpos + trans.forward.normalized * fStep;
        trans.position = new Vector3(newpos.x, oldpos.y, newpos.z);
    }

    // 对手在指引点附近随机游走
    void wanderRival(float fMaxDistance)
    {
        // Outside fMaxDistance of the marker, the rival turns a random 120 to 180 degrees and
        // takes a 0.12 step. Inside it, the rival walks straight on at 0.04 per frame.
        Transform transRival = m_battleRival.transform;
        if (getFlatDistance(transRival.position, m_objTutorial1Arrow.transform.position) > fMaxDistance)
        {
            long lTicks = System.DateTime.Now.Ticks;
            // Seeded from the clock's tick count on every call, with the low and high 32-bit
            // halves ORed together.
            System.Random random = new System.Random((int)(lTicks & 0xffffffffL) | (int)(lTicks >> 32));
            float fRotate = 120f + (float)random.NextDouble() * 60f;
            transRival.Rotate(new Vector3(0, fRotate, 0));
            moveForward(transRival, 0.12f);
        }
        else
        {
            moveForward(transRival, 0.04f);
        }
    }

    /// <summary>
    /// Moves the death effect to where the rival body stands, hides the body and plays the effect.
    /// Both callers check that the body and the particle exist first.
    /// </summary>
    void killRival()
    {
        m_RivalDeathParticle.transform.parent.position = m_objRivalController.transform.position;
        m_objRivalController.SetActive(false);
        m_RivalDeathParticle.gameObject.SetActive(true);
        m_RivalDeathParticle.Play();
        AudioManager.AudioMgr.PlaySoundEffect("sound_004", 1f, false);
    }

    /// <summary>
    /// Wraps one of the two named foods in a TutorialBulletFoodObj aimed at the rival. The stored
    /// last position is 2 units behind the rival plus the side offset.
    /// </summary>
    TutorialBulletFoodObj createBulletFood(string sFoodName, Vector3 vSideOffset)
    {
        TutorialBulletFoodObj objBulletFood = new TutorialBulletFoodObj();
        objBulletFood.m_objTarget = m_objRivalController;
        objBulletFood.m_objFood = GenericHelper.FindChildByName(m_EmissionBallPanel, sFoodName, true);
        objBulletFood.m_objFood.SetActive(true);
        objBulletFood.m_objShadow = GenericHelper.FindChildByName(objBulletFood.m_objFood, "shadow", true);
        // Example: a rival at (0,0,7) facing +z with right +x gives (-2,0,5) for Food1 and (2,0,5)
        // for Food2.
        objBulletFood.m_vLastPosition = m_objRivalController.transform.position - m_objRivalController.transform.forward * 2.0f + vSideOffset;
        return objBulletFood;
    }

    /// <summary>
    /// Runs once when the arena loads. It rebuilds the state a resumed step expects: player
    /// position, radii, the split body, and which buttons are shown or enabled.
    /// </summary>
    void initTutorialInfo()
    {
        if (m_nTutorialStep == TUTORIAL_STEP.TS_2)
        {
            if (m_objPlayerController != null)
            {
                m_objPlayerController.transform.position = new Vector3(0, 0, 15);
            }
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_3)
        {
            // Restores the size reached after TS_2, where 0.6 grows by half to 0.9. The guard
            // skips this when the radius is already that large.
            if (m_objPlayerController != null && m_fPlayerRadius < 0.90000004f)
            {
                m_objPlayerController.transform.position = new Vector3(-15, 0, 15);
                m_fPlayerRadius += 0.5f * m_fPlayerRadius;
                BoxCollider objBoxCollider = m_objPlayerController.GetComponentInChildren<BoxCollider>();
                if (objBoxCollider != null)
                {
                    objBoxCollider.gameObject.transform.localScale = new Vector3(m_fPlayerRadius * 2, m_fPlayerRadius * 2, m_fPlayerRadius * 2);
                    objBoxCollider.size = new Vector3((m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2);
                }
            }
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_4)
        {
            // Doubling 0.6 gives 1.2, the size after the food round and the first catch.
            if (m_objPlayerController != null && m_fPlayerRadius < 1.2f)
            {
                m_objPlayerController.transform.position = new Vector3(-6, 0, 17);
                m_fPlayerRadius += 1.0f * m_fPlayerRadius;
                BoxCollider objBoxCollider = m_objPlayerController.GetComponentInChildren<BoxCollider>();
                if (objBoxCollider != null)
                {
                    objBoxCollider.gameObject.transform.localScale = new Vector3(m_fPlayerRadius * 2, m_fPlayerRadius * 2, m_fPlayerRadius * 2);
                    objBoxCollider.size = new Vector3((m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2);
                }
            }
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_5)
        {
            // From TS_5 on, the split button is shown but disabled; from TS_7 on the fire button
            // is treated the same way.
            StateTutorial.StTutorial.DisplaySpliteBotton(true);
            StateTutorial.StTutorial.EnableSpliteBotton(false);
            if (m_battlePlayer != null && m_objPlayerController != null)
            {
                m_objPlayerController.transform.position = new Vector3(-6, 0, 17);
                if (m_objPSplitController != null)
                {
                    // The split body is placed 4 units along z from the main body, the same gap at
                    // which waitDivideAnimOverToNextStep stops.
                    m_objPSplitController.transform.position = new Vector3(-6, 0, 21);
                    m_objPSplitController.SetActive(true);
                }
                m_fPlayerRadius = 0.75f;
                m_fSPlayerRadius = 0.75f;
                BoxCollider[] objBoxColliders = m_battlePlayer.GetComponentsInChildren<BoxCollider>();
                for (int i = 0; i < objBoxColliders.Length; ++i)
                {
                    if (objBoxColliders[i] != null)
                    {
                        objBoxColliders[i].gameObject.transform.localScale = new Vector3(m_fPlayerRadius * 2, m_fPlayerRadius * 2, m_fPlayerRadius * 2);
                        objBoxColliders[i].size = new Vector3((m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2);
                    }
                }
            }
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_6)
        {
            StateTutorial.StTutorial.DisplaySpliteBotton(true);
            StateTutorial.StTutorial.EnableSpliteBotton(false);
            if (m_objPlayerController != null)
            {
                m_objPlayerController.transform.position = new Vector3(-15, 0, 15);
                // 0.875 is used for TS_6, TS_8 and TS_9; TS_7 uses 0.75.
                m_fPlayerRadius = 0.875f;
                BoxCollider objBoxCollider = m_objPlayerController.GetComponentInChildren<BoxCollider>();
                if (objBoxCollider != null)
                {
                    objBoxCollider.gameObject.transform.localScale = new Vector3(m_fPlayerRadius * 2, m_fPlayerRadius * 2, m_fPlayerRadius * 2);
                    objBoxCollider.size = new Vector3((m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2);
                }
            }
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_7)
        {
            StateTutorial.StTutorial.DisplaySpliteBotton(true);
            StateTutorial.StTutorial.EnableSpliteBotton(false);
            StateTutorial.StTutorial.DisplayFireBotton(true);
            StateTutorial.StTutorial.EnableFireBotton(false);
            if (m_objPlayerController != null)
            {
                m_objPlayerController.transform.position = new Vector3(-15, 0, 15);
                m_fPlayerRadius = 0.75f;
                BoxCollider objBoxCollider = m_objPlayerController.GetComponentInChildren<BoxCollider>();
                if (objBoxCollider != null)
                {
                    objBoxCollider.gameObject.transform.localScale = new Vector3(m_fPlayerRadius * 2, m_fPlayerRadius * 2, m_fPlayerRadius * 2);
                    objBoxCollider.size = new Vector3((m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2);
                }

                // Both foods are switched on here, and InitTutorial for TS_7 places them.
                GameObject objBall1 = GenericHelper.FindChildByName(m_EmissionBallPanel, "Food1", true);
                if (objBall1 != null)
                {
                    objBall1.SetActive(true);
                }
                GameObject objBall2 = GenericHelper.FindChildByName(m_EmissionBallPanel, "Food2", true);
                if (objBall2 != null)
                {
                    objBall2.SetActive(true);
                }
            }
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_8)
        {
            StateTutorial.StTutorial.DisplaySpliteBotton(true);
            StateTutorial.StTutorial.EnableSpliteBotton(false);
            StateTutorial.StTutorial.DisplayFireBotton(true);
            StateTutorial.StTutorial.EnableFireBotton(false);
            if (m_objPlayerController != null)
            {
                m_objPlayerController.transform.position = new Vector3(0, 0, 0);
                m_fPlayerRadius = 0.875f;
                BoxCollider objBoxCollider = m_objPlayerController.GetComponentInChildren<BoxCollider>();
                if (objBoxCollider != null)
                {
                    objBoxCollider.gameObject.transform.localScale = new Vector3(m_fPlayerRadius * 2, m_fPlayerRadius * 2, m_fPlayerRadius * 2);
                    objBoxCollider.size = new Vector3((m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2);
                }
            }
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_9)
        {
            StateTutorial.StTutorial.DisplaySpliteBotton(true);
            StateTutorial.StTutorial.EnableSpliteBotton(false);
            StateTutorial.StTutorial.DisplayFireBotton(true);
            StateTutorial.StTutorial.EnableFireBotton(false);
            if (m_objPlayerController != null)
            {
                m_objPlayerController.transform.position = new Vector3(0, 0, 0);
                m_fPlayerRadius = 0.875f;
                BoxCollider objBoxCollider = m_objPlayerController.GetComponentInChildren<BoxCollider>();
                if (objBoxCollider != null)
                {
                    objBoxCollider.gameObject.transform.localScale = new Vector3(m_fPlayerRadius * 2, m_fPlayerRadius * 2, m_fPlayerRadius * 2);
                    objBoxCollider.size = new Vector3((m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2, (m_fPlayerRadius + 0.05f) * 2);
                }
            }
            // TS_9 starts the pet reward display straight away.
            StartCoroutine(StateTutorial.StTutorial.DisplayerPetReward());
        }
    }
    #endregion

    #region 主城引导相关操作
    /// <summary>
    /// Builds the city overlay and finds its finger, arrow, NPC, background and finger textures. It
    /// waits for the city to exist and opens the screen the current step needs. It then places the
    /// finger and clears the loading screen.
    /// </summary>
    IEnumerator initTutorialUIInMainCity()
    {
        // Assigned before the first yield, so updateLogicInMainCity sees it at once and does not
        // start this coroutine again.
        m_objTutorialUIInMainCity = NGUITools.AddChildEx(StateManager.share.gui_2d_root, "ui_tutorial_inCity");
        m_objTutorialUIInMainCity.SetActive(true);
        m_objTutorialUIFinger = GenericHelper.FindChildByName(m_objTutorialUIInMainCity, "PlayerArrow", true);
        m_objTutorialUIFinger.SetActive(false);
        // The arrow sprite stays hidden until displayFinger sees the finger animation end.
        m_uiArrow = m_objTutorialUIFinger.transform.Find("Animation/Sprite/Arrow").GetComponent<UISprite>();
        m_objTutorialUINPC = GenericHelper.FindChildByName(m_objTutorialUIInMainCity, "TutorialNPC", true);
        m_objTutorialUINPC.SetActive(false);
        m_objTutorialUIBG = GenericHelper.FindChildByName(m_objTutorialUIInMainCity, "BgBoxCollider", true);
        m_objFingerTexture = GenericHelper.FindChildByName(m_objTutorialUIInMainCity, "Texture", true);
        m_objFingerTexture1 = GenericHelper.FindChildByName(m_objTutorialUIInMainCity, "Texture1", true);
        m_objFingerTexture1.SetActive(false);

        StateTutorial.StTutorial.InitNPCInMainCity(m_objTutorialUIInMainCity);
        StateTutorial.StTutorial.ShowNPC(false);
        if (TutorialMgr.TutorialStep < TUTORIAL_STEP.TS_8)
            InitTutorial();
        // Waits for a city object to exist before switching screens.
        while (GameObject.Find("start_building") == null)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        // The overlay stays hidden until the battle state has been current or
        // DisplayTutorialInMainCity is called.
        m_bTutorialHide = true;
        // Steps whose target is inside another screen open that screen here first.
        if (m_nTutorialStep == TUTORIAL_STEP.TS_11)
        {
            StateMainCity.share.ToRoleInfo();
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_12)
        {
            StateMainCity.share.ToRoleInfo();
            StateRoleInfo.share.ShowPetInfo(null);
            GameObject obj3DPetModelPanel = GameObject.Find("3DPetModel");
            if (obj3DPetModelPanel)
            {
                // The pet model moves onto the NGUI layer, is placed and scaled in UI units, and
                // gets render queue 5000; its shadow gets the same queue.
                GameObject objModel = obj3DPetModelPanel.GetComponentInChildren<BoxCollider>().gameObject;
                StateRoleInfo.setObjectChildLayer(objModel, LayerMask.NameToLayer("ngui"));
                objModel.transform.localPosition = new Vector3(-220, -145, 500);
                objModel.transform.localScale = new Vector3(150, 150, 150);
                RenderQueueSetting setting01 = objModel.AddComponent<RenderQueueSetting>();
                setting01.renderQueue = 5000;
                Transform transShadow = objModel.transform.Find("shadow");
                if (transShadow != null)
                {
                    transShadow.localPosition = new Vector3(transShadow.localPosition.x, 0, transShadow.localPosition.z);
                    transShadow.eulerAngles = new Vector3(-80, 180, 0);
                    // Setting parent keeps the shadow's world position, so the local position read
                    // next is relative to the new parent.
                    transShadow.parent = objModel.transform.parent;
                    transShadow.localPosition = new Vector3(transShadow.localPosition.x, transShadow.localPosition.x + 55, transShadow.localPosition.z);
                    RenderQueueSetting setting = transShadow.gameObject.AddComponent<RenderQueueSetting>();
                    setting.renderQueue = 5000;
                }
            }
            yield return new WaitForSeconds(0.5f);
            StateRoleInfo.share.AdjustPetListPos();
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_13)
        {
            StateMainCity.share.ToRoleInfo();
            StateRoleInfo.share.ShowPetInfo(null);

            //此处为了显示精灵模型
            GameObject obj3DPetModelPanel = GameObject.Find("3DPetModel");
            if (obj3DPetModelPanel)
            {
                GameObject objModel = obj3DPetModelPanel.GetComponentInChildren<BoxCollider>().gameObject;
                StateRoleInfo.setObjectChildLayer(objModel, LayerMask.NameToLayer("ngui"));
                objModel.transform.localPosition = new Vector3(-220, -145, 500);
                objModel.transform.localScale = new Vector3(150, 150, 150);
                RenderQueueSetting setting01 = objModel.AddComponent<RenderQueueSetting>();
                setting01.renderQueue = 5000;
                Transform transShadow = objModel.transform.Find("shadow");
                if (transShadow != null)
                {
                    transShadow.localPosition = new Vector3(transShadow.localPosition.x, 0, transShadow.localPosition.z);
                    transShadow.eulerAngles = new Vector3(-80, 180, 0);
                    transShadow.parent = objModel.transform.parent;
                    transShadow.localPosition = new Vector3(transShadow.localPosition.x, transShadow.localPosition.x + 55, transShadow.localPosition.z);
                    RenderQueueSetting setting = transShadow.gameObject.AddComponent<RenderQueueSetting>();
                    setting.renderQueue = 5000;
                }
            }

            yield return new WaitForSeconds(0.5f);
            StateRoleInfo.share.AdjustPetListPos();
            // TS_13 also switches the to-battle button off and sets the pet's battle status.
            StateRoleInfo.share.SetToBattleButton(false);
            StateRoleInfo.share.SetBattleStatusToBattle();
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_15)
        {
            StateMainCity.share.ToPve();
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_19)
        {
            StateMainCity.share.ToProp();
        }
        else if (m_nTutorialStep == TUTORIAL_STEP.TS_20)
        {
            StateMainCity.share.ToProp();
        }

        // The finger is placed half a second after the screen change.
        yield return new WaitForSeconds(0.5f);
        InitTutorialInMainCity();

        LoadingUI.SetProgress(1.0f);
        StartCoroutine(LoadingUI.Clear());
        while (!LoadingUI.IsOver())
        {
            yield return null;
        }
        m_bTutorialInCity = true;
    }

    /// <summary>
    /// Shows the finger over a target found by name, after waiting for the given state's animation
    /// if one is passed. 2D targets use their UI position, while 3D targets are projected from
    /// Camera3d into UI space. Both end 62.5 local units below the target.
    /// </summary>
    IEnumerator openFingerInMainCity(string sTargetName = null, bool bIn2DCamera = true, SceneState state = null)
    {
        if (state != null)
        {
            while (!state.IsAnimationOver())
            {
                yield return null;
            }
        }

        if (m_objTutorialUIBG != null && m_objTutorialUIFinger != null)
        {
            // The background drops to alpha 1/255 while the finger shows; closeFingerInMainCity
            // sets it back to 183/255.
            m_objTutorialUIBG.GetComponent<UISprite>().alpha = 1.0f / 255;
            m_objTutorialUIFinger.SetActive(true);
            if (m_uiArrow != null)
            {
                m_uiArrow.gameObject.SetActive(false);
            }

            if (sTargetName != null)
            {
                GameObject objTarget = GameObject.Find(sTargetName);
                if (objTarget != null)
                {
                    if (bIn2DCamera)
                    {
                        m_objTutorialUIFinger.transform.position = objTarget.transform.position;
                        m_objTutorialUIFinger.transform.localPosition = m_objTutorialUIFinger.transform.localPosition - new Vector3(0, 62.5f, 0);
                    }
                    else
                    {
                        // Waits for both the 3D camera and an active NGUI camera before
                        // projecting.
                        while (GameObject.Find("Camera3d") == null)
                            yield return null;
                        while (UICamera.currentCamera == null)
                            yield return null;

                        Camera camera3D = GameObject.Find("Camera3d").GetComponent<Camera>();
                        if (objTarget != null && m_objTutorialUIFinger != null)
                        {
                            Vector3 vTitlePos = objTarget.transform.position;
                            // Aims at the bottom of the target, half its local y scale below its
                            // centre.
                            vTitlePos.y = vTitlePos.y - objTarget.transform.localScale.y / 2.0f;

                            Vector3 vPos = camera3D.WorldToScreenPoint(vTitlePos);

                            // z is zeroed before the point is converted back through the UI
                            // camera.
                            vPos.z = 0;
                            m_objTutorialUIFinger.transform.position = UICamera.currentCamera.ScreenToWorldPoint(vPos);
                            m_objTutorialUIFinger.transform.localPosition = m_objTutorialUIFinger.transform.localPosition - new Vector3(0, 62.5f, 0);
                        }
                    }
                }
            }

            // Texture1 is shown for 2D targets and Texture for 3D ones.
            if (bIn2DCamera)
            {
                if (m_objFingerTexture != null)
                {
                    m_objFingerTexture.SetActive(false);
                }
                if (m_objFingerTexture1 != null)
                {
                    m_objFingerTexture1.SetActive(true);
                }
            }
            else
            {
                if (m_objFingerTexture != null)
                {
                    m_objFingerTexture.SetActive(true);
                }
                if (m_objFingerTexture1 != null)
                {
                    m_objFingerTexture1.SetActive(false);
                }
            }
            StartCoroutine(displayFinger());
        }
    }

    /// <summary>
    /// Leaves a persistent 3D arrow once the tutorial ends. It goes over the arena title when
    /// ending at TS_TUTORL_OVER and over Map_Zhucheng_liwuhe otherwise.
    /// </summary>
    void openFinalArrowInMainCity()
    {
        if (m_nTutorialStep == TUTORIAL_STEP.TS_TUTORL_OVER)
        {
            GameObject Map_Zhucheng_jingjichang = GameObject.Find("jinjichang_title");
            if (Map_Zhucheng_jingjichang != null)
            {
                Camera camera3D = GameObject.Find("Camera3d").GetComponent<Camera>();

                Vector3 vPos = Map_Zhucheng_jingjichang.transform.position;
                GameObject objFinger = ResManager.LoadRes<GameObject>("Effects/zhixiang_02");
                m_objLastStepArrow = GameObject.Instantiate(objFinger);
                // Placed 0.3 above the title with yaw 150 and scale 0.6; the other arrow sits 3
                // above at scale 1.
                m_objLastStepArrow.transform.position = vPos + new Vector3(0, 0.3f, 0);
                m_objLastStepArrow.transform.localEulerAngles = new Vector3(0, 150, 0);
                m_objLastStepArrow.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            }
        }
        else // TUTORIAL_STEP.TS_TUTORL_OVER2
        {
            GameObject Map_Zhucheng_liwuhe = GameObject.Find("Map_Zhucheng_liwuhe");
            if (Map_Zhucheng_liwuhe != null)
            {
                Camera camera3D = GameObject.Find("Camera3d").GetComponent<Camera>();

                Vector3 vPos = Map_Zhucheng_liwuhe.transform.position;
                GameObject objFinger = ResManager.LoadRes<GameObject>("Effects/zhixiang_02");
                m_objLastItemBattleStepArrow = GameObject.Instantiate(objFinger);
                m_objLastItemBattleStepArrow.transform.position = vPos + new Vector3(0, 3f, 0);
                m_objLastItemBattleStepArrow.transform.localEulerAngles = new Vector3(0, 150, 0);
                m_objLastItemBattleStepArrow.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }
    /// <summary>
    /// Waits for the shown finger texture's animator to finish its first pass of layer 0
    /// (normalized time 1), then shows the arrow sprite.
    /// </summary>
    IEnumerator displayFinger()
    {
        if (m_objFingerTexture != null && m_objFingerTexture.activeSelf)
        {
            Animator anim = m_objFingerTexture.GetComponent<Animator>();
            if (anim != null)
            {
                while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
                {
                    yield return null;
                }
                if (m_uiArrow != null)
                {
                    m_uiArrow.gameObject.SetActive(true);
                }
            }
        }
        if (m_objFingerTexture1 != null && m_objFingerTexture1.activeSelf)
        {
            Animator anim = m_objFingerTexture1.GetComponent<Animator>();
            if (anim != null)
            {
                while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
                {
                    yield return null;
                }
                if (m_uiArrow != null)
                {
                    m_uiArrow.gameObject.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Between city steps the finger hides and the background returns to 183/255 alpha.
    /// </summary>
    void closeFingerInMainCity()
    {
        if (m_objTutorialUIBG != null)
        {
            m_objTutorialUIBG.GetComponent<UISprite>().alpha = 183.0f / 255;
        }
        if (m_objTutorialUIFinger != null)
        {
            m_objTutorialUIFinger.SetActive(false);
        }
    }

    void hideTutorialNPCInMainCity()
    {
        if (m_objTutorialUINPC != null)
        {
            m_objTutorialUINPC.SetActive(false);
        }
    }
    void displayTutorialNPCInMainCity()
    {
        if (m_objTutorialUINPC != null)
        {
            m_objTutorialUINPC.SetActive(true);
        }
    }
    public void HideTutorialInMainCity()
    {
        // Sets the hidden flag so that updateLogicInMainCity stops driving the overlay, then hides
        // the overlay now.
        m_bTutorialHide = true;
        if (m_objTutorialUIInMainCity != null)
        {
            m_objTutorialUIInMainCity.SetActive(false);
        }
    }
    public void DisplayTutorialInMainCity()
    {
        // Clears the hidden flag. From the next frame the overlay is shown exactly while the main
        // city state is current.
        m_bTutorialHide = false;
        if (m_objTutorialUIInMainCity != null)
        {
            m_objTutorialUIInMainCity.SetActive(true);
        }
    }
    #endregion

    /// <summary>
    /// Plays a shot effect on the main body. The first time, it builds the effect from the model
    /// cache or from resources and sizes it to the body. Otherwise it restarts the existing effect.
    /// </summary>
    public void AddAttackParticle()
    {
        if (null == m_objPlayerController)
            return;

        Transform PlayerMonster_attack = m_objPlayerController.transform.Find("attack");
        Transform PlayerBulletParticle = m_objPlayerController.transform.Find("attack/BulletParticleAttack");

        if (null == PlayerBulletParticle)
        {
            GameObject BulletModel = null;

            // Checks the cache first; a fresh load is stored in BattleManager's model cache for
            // later shots.
            if (!BattleManager.m_ModelDictionary.TryGetValue("Effects/ball_attack", out BulletModel))
            {
                BulletModel = ResManager.LoadNGUIRes("Effects/ball_attack");
                if (null != BulletModel)
                {
                    BattleManager.AddModCache("Effects/ball_attack", BulletModel);
                }
            }

            GameObject AttackObj = NGUITools.AddChild(m_objPlayerController, BulletModel);

            AttackObj.name = "BulletParticleAttack";
            AttackObj.transform.localPosition = Vector3.zero;
            AttackObj.transform.localEulerAngles = Vector3.zero;
            AttackObj.transform.localScale = new Vector3(1, 1, 1);
            AttackObj.SetActive(true);

            float fPlayerScale = m_objPlayerController.transform.localScale.x;
            // The body scale divided by 1.95, clamped to 1..5. Body scale 1.2 gives 1, 3.9 gives 2
            // and 12 gives 5.
            float fParticleScale = Mathf.Max(1.0f, fPlayerScale / 1.3f / 1.5f);
            fParticleScale = Mathf.Min(5.0f, fParticleScale);

            // Includes inactive particle systems, and scales both start size and shape radius.
            ParticleSystem[] phyParticles = AttackObj.GetComponentsInChildren<ParticleSystem>(true);
            if (null != phyParticles)
            {
                for (int i = 0; i < phyParticles.Length; i++)
                {
                    if (null != phyParticles[i])
                    {
                        phyParticles[i].startSize *= fParticleScale;

                        ParticleSystem.ShapeModule shape = phyParticles[i].shape;
                        shape.radius *= fParticleScale;
                    }
                }
            }
        }
        else
        {
            // Toggling active and then calling Stop and Play on every system restarts the effect
            // for this shot.
            PlayerBulletParticle.gameObject.SetActive(false);
            PlayerBulletParticle.gameObject.SetActive(true);

            ParticleSystem[] phyParticles = PlayerBulletParticle.GetComponentsInChildren<ParticleSystem>(true);
            if (null != phyParticles)
            {
                for (int i = 0; i < phyParticles.Length; i++)
                {
                    if (null != phyParticles[i])
                    {
                        phyParticles[i].Stop();
                        phyParticles[i].Play(); // 发射一次
                    }
                }
            }
        }

    }
}
