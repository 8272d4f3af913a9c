/*
 * Drives the match notice screen as a scene state. On entry it builds its UI from a named root and
 * pages through six notice images downloaded into an indexed list. It then asks the town server
 * for the sign-up state and fills three reward grids from config. Each server call passes a reply
 * coroutine to HttpHandler.instance.Send; the reply takes its WWW from
 * HttpHandler.instance.currentWWW, parses it with LitJson, stops if CheckLoginAnotherPlace reports
 * true, and branches on "rt". The sign-up reply turns server Type and a time window into a
 * MatchNowState, and UpdateBtnState rebinds the match buttons from it. The rewards panel keeps
 * per-tab rank and claimed arrays, filled by the rank reply and read by UpdateRewardsGetState to
 * decide whether the claim button works.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ProtoLib;
using System;
using System.IO;

public class StateMatchNotice:SceneState
{
	/// <summary>
	/// Set only in receiveGetSignUpState, from the server Type and whether ServerTime lies inside
	/// [Begin, End]. UpdateBtnState has no case for Null, so while the state is Null the match
	/// buttons stay hidden as CreateUI left them.
	/// </summary>
	public enum MatchNowState
	{
		Null = -1,
		SignUp = 0, // 报名开始---无比赛  -- 参加比赛
		SignUpOver = 1,// 报名结束---无比赛 -- 报名缺失
		Matching = 2,// 比赛开始---有比赛 -- 报名缺失
		MatchOver = 3,// 比赛结束---有比赛
		FinalMatching = 4,// 决赛开始---有比赛
		FinalMatchOver = 5,// 决赛结束---有比赛
	}
	/// <summary>
	/// Lives on the instance and is not reset by Init, so a reply that leaves it untouched (Type 1
	/// outside the time window) keeps the value from an earlier visit.
	/// </summary>
	private MatchNowState _currentState = MatchNowState.Null;

	/// <summary>
	/// Assigned in OnEnter only while still null and not cleared in OnLeave, so it keeps the first
	/// instance that entered.
	/// </summary>
	protected static StateMatchNotice mShare = null;
	public static StateMatchNotice Share{ get {return mShare;} }

	/// <summary>
	/// Read by BtnClose to pick the screen to return to, and reset to false in OnLeave, so a caller
	/// has to set it again before each entry.
	/// </summary>
	public static bool isFromHuodong;

	public string strwwwSignUp = "/game/town/enrollmatch";
	public WWW wwwSignUp;

	public string strwwwblnSignUp = "/game/town/openmatchdlg";
	public WWW wwwblnSignUp;

	private const string strwwwStartBattle = "/game/town/startbattle";
    private WWW wwwStartBattle;

	public string strwwwRankRewards = "/game/town/getmatchrank";
	public WWW wwwRankRewards;

	public string strwwwGetReward = "/game/town/getmatchaward";
	public WWW wwwGetReward;

	//=======
	private CharacterBaseInfoType _playerType;

	private GameObject _btnclose;

	private GameObject _root_zhengba;
	private GameObject _root_di;

	private UITexture _txnoticebg;
	
	private GameObject _btnpre;
	private GameObject _btnnext;

	private GameObject _btnstartgame;
	private GameObject _btnsignup;
	private GameObject _btngameover;
	private GameObject _btntoMatchLobby;
	private GameObject _btntoMatchRank;
	private GameObject _btntoMatchRewards;
	private GameObject _btnHelp;
	private GameObject _btnHelpClose;
	private GameObject _btnRewardsClose;
	private GameObject _btnRewardsGet;
	private GameObject _btnyuxuan;
	private GameObject _btnyuxuan1;
	private GameObject _btnjinji;
	private GameObject _btnjinji1;
	private GameObject _btntaotai;
	private GameObject _btntaotai1;
	private GameObject _btnCloseGetRewardsTips;
	private UISprite _spRewardGet;
	
	private GameObject _panelhelp;
	private GameObject _panelsignup;
	private GameObject _panelRewards;
	private GameObject _panelGetRewardsTips;
	private UILabel _labelRewardCoinNums;
	private UILabel _labelRewardJewelNums;


	private GameObject _objScrollView1;
	private GameObject _objScrollView2;
	private GameObject _objScrollView3;
	private GameObject _objUIGrid1;
	private GameObject _objUIGrid2;
	private GameObject _objUIGrid3;
	private GameObject _objRewardTemplate1;
	private GameObject _objRewardTemplate2;
	private GameObject _objRewardTemplate3;
	private GameObject _objRewardIndex00;
	private GameObject _objRewardIndex01;
	private GameObject _objRewardIndex10;
	private GameObject _objRewardIndex11;
	private GameObject _objRewardIndex20;
	private GameObject _objRewardIndex21;

	/// <summary>
	/// One image source per notice page. The array index is also the slot in _listTex and the page
	/// number used by ChangeTexture.
	/// </summary>
	private string[] _paths = {
		"http://203.0.113.10:8888/1.jpg?id=0",
		"http://203.0.113.10:8888/2.jpg?id=0",
		"http://203.0.113.10:8888/3.jpg?id=0",
		"http://203.0.113.10:8888/4.jpg?id=0",
		"http://203.0.113.10:8888/5.jpg?id=0",
		"http://203.0.113.10:8888/6.jpg?id=0"
	};
	/// <summary>
	/// Index of the texture last applied by ChangeTexture; -1 until one has been applied.
	/// </summary>
	private int _txIndex = -1;

	//按钮
	private GameObject _btnsignupBg;
	private UILabel _labelsignup;
	private GameObject _btnsignupnow;

	/// <summary>
	/// Built once, on the first OnEnter, with one null slot per path, then filled by DownLoadTex in
	/// whatever order the downloads finish. It survives OnLeave, so later visits reuse it instead
	/// of downloading again.
	/// </summary>
	private List<Texture2D> _listTex;
	private int _currentpage;
	/// <summary>
	/// PageNext clamps to _maxpage - 1, which gives pages 0 to 5, matching the six entries in
	/// _paths.
	/// </summary>
	private int _maxpage = 6;//最大页码


	#region public override function

	/// <summary>
	/// The order matters. CreateUIRoot must run first because every lookup searches mUIRoot. Init
	/// must come before CreateUI, which reads _currentpage to set the arrows. InitRewadsList needs
	/// the grids and template clones that CreateUI finds.
	/// </summary>
	public override void OnEnter()
	{
		if(mShare == null)
		{
			mShare = this;
		}
		CreateUIRoot("ui_matchnotice");

		Init();
    	CreateUI();

		//第一次创建Texture列表
		if(_listTex == null)
		{
			// Null placeholders let each DownLoadTex write to its own index no matter when it
			// completes.
			_listTex = new List<Texture2D>();
			for (int i = 0; i < _paths.Length; ++i)
			{
				_listTex.Add(null);
			}
			for (int i =0;i<_paths.Length;i++)
			{
				StartCoroutine(DownLoadTex(_paths[i],i));
			}
		}
		else
		{
			// Init has just reset _currentpage to 0, so a repeat visit always opens on the first
			// image.
			ChangeTexture(_currentpage);
		}
		// The match buttons stay hidden until this request's reply reaches UpdateBtnState.
		GetSignUpState();

		InitRewadsList();
	}

	public override void OnUpdate()
	{
	}

	/// <summary>
	/// The template clones were made with Instantiate without a parent, so they are not children of
	/// the UI root and are destroyed here explicitly, together with every generated row.
	/// </summary>
	public override void OnLeave()
	{
		clearGridObjs(_objUIGrid1);
		clearGridObjs(_objUIGrid2);
		clearGridObjs(_objUIGrid3);

		if(_objRewardTemplate1 != null)
		{
			GameObject.DestroyImmediate(_objRewardTemplate1);
		}
		if(_objRewardTemplate2 != null)
		{
			GameObject.DestroyImmediate(_objRewardTemplate2);
		}
		if(_objRewardTemplate3 != null)
		{
			GameObject.DestroyImmediate(_objRewardTemplate3);
		}

		isFromHuodong = false;
		base.OnLeave();
	}

	/// <summary>
	/// The arrays have length 3, one slot per reward tab, matching the three entries read from the
	/// server's Rank and Award arrays.
	/// </summary>
	private void Init()
	{
		_currentpage = 0;
		_playerType = BattleStatus.mSelfCharacterBaseInfo.m_type;

		//每个界面的参数
		_currentRewardsIndex = 0;
		_lastRewardsIndex = 0;
		_currentRewardsRanks = new int[3];
		_currentRewardsRanksGetted = new bool[3];
	}
	
	/// <summary>
	/// Looks up every widget by child name and binds click handlers that play a sound. The match
	/// action buttons start hidden, and UpdateBtnState later shows them and attaches their
	/// handlers.
	/// </summary>
	private void CreateUI()
	{
		//根节点
		_btnclose = GenericHelper.FindChildByName(mUIRoot, "btn_close");//关闭按钮
		GenericHelper.NGUIOnClickSound(_btnclose,BtnClose,"sound_001");

		_root_zhengba = GenericHelper.FindChildByName(mUIRoot, "zhengba");
		_root_di = GenericHelper.FindChildByName(mUIRoot, "didd");

		_txnoticebg = GenericHelper.FindChildWidgetByName<UITexture>(_root_zhengba, "noticebg");

		_btnpre = GenericHelper.FindChildByName(_root_zhengba, "left");
		GenericHelper.NGUIOnClickSound(_btnpre,PagePre,"sound_001");

		_btnnext = GenericHelper.FindChildByName(_root_zhengba, "right");
		GenericHelper.NGUIOnClickSound(_btnnext,PageNext,"sound_001");

		_btnpre.SetActive(true);
		_btnnext.SetActive(true);
		// Init has just set _currentpage to 0, so here the previous arrow is hidden and the next
		// arrow stays visible.
		if(_currentpage == 0)
		{
			_btnpre.SetActive(false);
		}
		if(_currentpage == _maxpage)
		{
			_btnnext.SetActive(false);
		}


		_btnHelp = GenericHelper.FindChildByName(_root_di, "btnhelp");
		GenericHelper.NGUIOnClickSound(_btnHelp,btnHelp,"sound_001");
		_panelhelp =GenericHelper.FindChildByName(_root_di, "uihelp",true);
		_btnHelpClose = GenericHelper.FindChildByName(_panelhelp, "btn_helpclose",true);
		GenericHelper.NGUIOnClickSound(_btnHelpClose,btnCloseHelp,"sound_001");

		// The start, game-over and sign-up buttons get no handler here; which one appears, and
		// what a click does, depends on the server state.
		_btnstartgame = GenericHelper.FindChildByName(_root_zhengba, "btnkaishibisai");
		_btnstartgame.SetActive(false);
		_btngameover = GenericHelper.FindChildByName(_root_zhengba, "btnbisaijieshu");
		_btngameover.SetActive(false);
		_btnsignup = GenericHelper.FindChildByName(_root_zhengba, "btnbaoming");
		_btnsignup.SetActive(false);

		// Rank and lobby buttons are likewise bound later. The rewards button is bound now because
		// viewing rewards does not depend on the match state.
		_btntoMatchLobby =  GenericHelper.FindChildByName(_root_zhengba, "btnsaishi");
		_btntoMatchLobby.SetActive(false);
		_btntoMatchRank = GenericHelper.FindChildByName(_root_zhengba, "btnjifen");
		_btntoMatchRank.SetActive(false);
		_btntoMatchRewards = GenericHelper.FindChildByName(_root_zhengba, "btnjiangpin");
		GenericHelper.NGUIOnClickSound(_btntoMatchRewards,btnToMatchRewards,"sound_001");

		//报名面板
		_panelsignup = GenericHelper.FindChildByName(_root_zhengba, "baoming",true);

		// Tapping the panel background closes the sign-up panel and resets the phone label,
		// through BtnSignUpBg.
		_btnsignupBg = GenericHelper.FindChildByName(_panelsignup, "baomingbg",true);
		GenericHelper.NGUIOnClickSound(_btnsignupBg,BtnSignUpBg,"sound_001");

		_labelsignup = GenericHelper.FindChildWidgetByName<UILabel>(_panelsignup, "labelbaoming",true);

		_btnsignupnow = GenericHelper.FindChildByName(_panelsignup, "btn_ok",true);
		GenericHelper.NGUIOnClickSound(_btnsignupnow,BtnSignUpNowByPhoneNums,"sound_001");

		//奖励相关
		//主面板
		_panelRewards = GenericHelper.FindChildByName(_root_zhengba, "jiangpin",true);
		// The background object named SceneBackground2 serves as the close control for the rewards
		// panel.
		_btnRewardsClose = GenericHelper.FindChildByName(_panelRewards, "SceneBackground2",true);
		GenericHelper.NGUIOnClickSound(_btnRewardsClose,btnCloseMatchRewards,"sound_001");
		_btnRewardsGet = GenericHelper.FindChildByName(_panelRewards, "btn_linqu",true);
		// The claim button's sprite is greyed or restored by UpdateRewardsGetState to show whether
		// a claim is possible.
		_spRewardGet = _btnRewardsGet.GetComponent<UISprite>();
		//切换tab标签
		_objRewardIndex00 = GenericHelper.FindChildByName(_panelRewards, "yuxuan",true);
		_objRewardIndex01 = GenericHelper.FindChildByName(_panelRewards, "yuxuan1",true);
		_objRewardIndex10 = GenericHelper.FindChildByName(_panelRewards, "jinji",true);
		_objRewardIndex11 = GenericHelper.FindChildByName(_panelRewards, "jinji1",true);
		_objRewardIndex20 = GenericHelper.FindChildByName(_panelRewards, "taotai",true);
		_objRewardIndex21 = GenericHelper.FindChildByName(_panelRewards, "taotai1",true);
		GenericHelper.NGUIOnClickSound(_objRewardIndex00,btnRewardsIndex0,"sound_001");
		GenericHelper.NGUIOnClickSound(_objRewardIndex10,btnRewardsIndex1,"sound_001");
		GenericHelper.NGUIOnClickSound(_objRewardIndex20,btnRewardsIndex2,"sound_001");
		//滚动面板
		_objScrollView1 = GenericHelper.FindChildByName(_panelRewards, "Scroll View1",true);
		_objScrollView2 = GenericHelper.FindChildByName(_panelRewards, "Scroll View2",true);
		_objScrollView3 = GenericHelper.FindChildByName(_panelRewards, "Scroll View3",true);

		_objUIGrid1 = GenericHelper.FindChildByName(_objScrollView1, "UIGrid",true);
		_objUIGrid2 = GenericHelper.FindChildByName(_objScrollView2, "UIGrid",true);
		_objUIGrid3 = GenericHelper.FindChildByName(_objScrollView3, "UIGrid",true);

		// The template found inside the grid is cloned, and the clone is hidden and kept as the
		// source for NGUITools.AddChild. The original is then removed with the rest of the grid's
		// children by clearGridObjs, so only generated rows remain.
		_objRewardTemplate1 = GenericHelper.FindChildByName(_objUIGrid1, "Template_Item1",true);
		_objRewardTemplate1 = GameObject.Instantiate(_objRewardTemplate1) as GameObject;
		_objRewardTemplate1.SetActive(false);
		_objRewardTemplate2 = GenericHelper.FindChildByName(_objUIGrid2, "Template_Item2",true);
		_objRewardTemplate2 = GameObject.Instantiate(_objRewardTemplate2) as GameObject;
		_objRewardTemplate2.SetActive(false);
		_objRewardTemplate3 = GenericHelper.FindChildByName(_objUIGrid3, "Template_Item3",true);
		_objRewardTemplate3 = GameObject.Instantiate(_objRewardTemplate3) as GameObject;
		_objRewardTemplate3.SetActive(false);

		//领取奖励
		_panelGetRewardsTips = GenericHelper.FindChildByName(mUIRoot, "GetRewardTips",true);
		_labelRewardCoinNums =  GenericHelper.FindChildWidgetByName<UILabel>(_panelGetRewardsTips, "Amount1",true);
		_labelRewardJewelNums =  GenericHelper.FindChildWidgetByName<UILabel>(_panelGetRewardsTips, "Amount2",true);
		_btnCloseGetRewardsTips = GenericHelper.FindChildByName(_panelGetRewardsTips, "BlackSprite",true);
		GenericHelper.NGUIOnClickSound(_btnCloseGetRewardsTips,btnCloseGetMatchRewards,"sound_001");

	}

	/// <summary>
	/// Collects the children first and destroys them afterwards. DestroyImmediate detaches a child
	/// at once, so destroying inside the index loop would shift the later children down and skip
	/// every other one. A null grid leaves the list empty and nothing is destroyed.
	/// </summary>
	public void clearGridObjs(GameObject objUIGrid)
	{
		List<GameObject> objs = new List<GameObject> ();
		if (objUIGrid != null) {
			for (int i = 0; i < objUIGrid.transform.childCount; i++) {
				Transform tf = objUIGrid.transform.GetChild (i);
				if (tf != null && tf.gameObject != null) {
					objs.Add (tf.gameObject);
				}
			}
		}
		for (int i = 0; i < objs.Count; i++) {
			GameObject.DestroyImmediate (objs [i]);
		}
	}
	/// <summary>
	/// Indexing the dictionary throws if any of the three reward types is missing from config. For
	/// each list the grid is cleared and then gets one row per reward, named by its id. The row and
	/// its effect child are stored back on the MatchRewards entry, so UpdateRewardsGetState can
	/// light the right row later.
	/// </summary>
	private void InitRewadsList()
	{
		Dictionary<MatchRewardType, List<MatchRewards>> dic = ConfigInfoManager.CfgInfoMgr.m_MatchRewards;
		List<MatchRewards> ls0 = dic[MatchRewardType.MATCH];
		List<MatchRewards> ls1 = dic[MatchRewardType.FIANLMATCH1];
		List<MatchRewards> ls2 = dic[MatchRewardType.FIANLMATCH2];

		clearGridObjs(_objUIGrid1);
		clearGridObjs(_objUIGrid2);
		clearGridObjs(_objUIGrid3);

		for (int i = 0; i < ls0.Count; i++)
		{
			GameObject tmpobj = NGUITools.AddChild(_objUIGrid1, _objRewardTemplate1);
			tmpobj.SetActive(true);
			tmpobj.name = ls0[i].id.ToString(); 
			
			UILabel LabelCoin = GenericHelper.FindChildWidgetByName<UILabel>(tmpobj, "numfushi",true);
			LabelCoin.text = ls0[i].money.ToString();
			UILabel LabelJewel = GenericHelper.FindChildWidgetByName<UILabel>(tmpobj, "numshuijing",true);
			LabelJewel.text = ls0[i].jewel.ToString();
			UILabel LabelRank = GenericHelper.FindChildWidgetByName<UILabel>(tmpobj, "Rank",true);
			// The effect reference lives on the shared config object, so each rebuild overwrites
			// it with the new row's child.
			ls0[i].effect = GenericHelper.FindChildByName(tmpobj,"ui_effect_rank",true);
			ls0[i].o = tmpobj;
			// Rank label rules: a range of [4, 10] shows "4~10", [11, 99999] shows "11+", and [1,
			// 1] shows "1". When the first value is not below the second, only the first value is
			// shown.
			if(ls0[i].rankrange[0] < ls0[i].rankrange[1])
			{
				if(ls0[i].rankrange[1] >= 99999)
				{
					LabelRank.text = ls0[i].rankrange[0]+"+";
				}
				else
				{
					LabelRank.text = ls0[i].rankrange[0] + "~"+ls0[i].rankrange[1];
				}
			}
			else
			{
				LabelRank.text = ls0[i].rankrange[0].ToString();
			}
		}
		// Asks the UIGrid to lay out the newly added rows on its next update.
		_objUIGrid1.GetComponent<UIGrid>().repositionNow = true;

		// Same row building as above, for the second reward list into the second grid.
		for (int i = 0; i < ls1.Count; i++)
		{
			GameObject tmpobj = NGUITools.AddChild(_objUIGrid2, _objRewardTemplate2);
			tmpobj.SetActive(true);
			tmpobj.name = ls1[i].id.ToString(); 
			
			UILabel LabelCoin = GenericHelper.FindChildWidgetByName<UILabel>(tmpobj, "numfushi",true);
			LabelCoin.text = ls1[i].money.ToString();
			UILabel LabelJewel = GenericHelper.FindChildWidgetByName<UILabel>(tmpobj, "numshuijing",true);
			LabelJewel.text = ls1[i].jewel.ToString();
			UILabel LabelRank = GenericHelper.FindChildWidgetByName<UILabel>(tmpobj, "Rank",true);
			ls1[i].effect = GenericHelper.FindChildByName(tmpobj,"ui_effect_rank",true);
			ls1[i].o = tmpobj;
			if(ls1[i].rankrange[0] < ls1[i].rankrange[1])
			{
				if(ls1[i].rankrange[1] >= 99999)
				{
					LabelRank.text = ls1[i].rankrange[0]+"+";
				}
				else
				{
					LabelRank.text = ls1[i].rankrange[0] + "~"+ls1[i].rankrange[1];
				}
			}
			else
			{
				LabelRank.text = ls1[i].rankrange[0].ToString();
			}
		}
		_objUIGrid2.GetComponent<UIGrid>().repositionNow = true;

		// Same row building again, for the third reward list into the third grid.
		for (int i = 0; i < ls2.Count; i++)
		{
			GameObject tmpobj = NGUITools.AddChild(_objUIGrid3, _objRewardTemplate3);
			tmpobj.SetActive(true);
			tmpobj.name = ls2[i].id.ToString(); 
			
			UILabel LabelCoin = GenericHelper.FindChildWidgetByName<UILabel>(tmpobj, "numfushi",true);
			LabelCoin.text = ls2[i].money.ToString();
			UILabel LabelJewel = GenericHelper.FindChildWidgetByName<UILabel>(tmpobj, "numshuijing",true);
			LabelJewel.text = ls2[i].jewel.ToString();
			UILabel LabelRank = GenericHelper.FindChildWidgetByName<UILabel>(tmpobj, "Rank",true);
			ls2[i].effect = GenericHelper.FindChildByName(tmpobj,"ui_effect_rank",true);
			ls2[i].o = tmpobj;
			if(ls2[i].rankrange[0] < ls2[i].rankrange[1])
			{
				if(ls2[i].rankrange[1] >= 99999)
				{
					LabelRank.text = ls2[i].rankrange[0]+"+";
				}
				else
				{
					LabelRank.text = ls2[i].rankrange[0] + "~"+ls2[i].rankrange[1];
				}
			}
			else
			{
				LabelRank.text = ls2[i].rankrange[0].ToString();
			}
		}
		_objUIGrid3.GetComponent<UIGrid>().repositionNow = true;
	}

	private void btnHelp(GameObject o)
	{
		_panelhelp.SetActive(true);
	}
	
	private void btnCloseHelp(GameObject o)
	{
		_panelhelp.SetActive(false);
	}

	//前一页
	private void PagePre(GameObject o)
	{
		// Clamped at 0. Going back always leaves a later page, so the next arrow is shown again
		// and only the previous arrow can be hidden. For example, moving from page 1 to page 0
		// hides the previous arrow.
		_currentpage -=1;
		if(_currentpage < 0)
		{
			_currentpage = 0;
		}
		
		ChangeTexture(_currentpage);
		
		_btnpre.SetActive(true);
		_btnnext.SetActive(true);
		if(_currentpage == 0)
		{
			_btnpre.SetActive(false);
		}
	}
	
	//后一页
	private void PageNext(GameObject o)
	{
		// Clamped at _maxpage - 1, which is 5. Moving from page 4 to page 5 hides the next arrow.
		// Going forward always leaves an earlier page, so the previous arrow is shown again.
		_currentpage +=1;
		if(_currentpage > _maxpage - 1)
		{
			_currentpage = _maxpage - 1;
		}
		ChangeTexture(_currentpage);
		_btnnext.SetActive(true);
		_btnpre.SetActive(true);
		if(_currentpage == _maxpage - 1)
		{
			_btnnext.SetActive(false);
		}
	}

	//切换贴图
	private void ChangeTexture(int index)
	{
		if(_txnoticebg!=null)
		{
			// The slot is still null while its download is pending, so the page shows no image
			// until it arrives. Only the arrival of slot 0 triggers a redraw.
			_txnoticebg.mainTexture = _listTex[index];
			
			// Toggling enabled off and back on makes the widget refresh with the texture it has
			// just been given.
			_txnoticebg.enabled = false;
			_txnoticebg.enabled = true;
			
			// 记录所用Texture
			_txIndex = index;
		}
	}

	/// <summary>
	/// Yields until the request finishes. On an error the slot stays null. Only the first image's
	/// arrival redraws, and it redraws the current page, which may not be page 0 if the user has
	/// already paged.
	/// </summary>
	private IEnumerator DownLoadTex(string path,int i)
	{
		WWW www = new WWW(path);
		yield return www;
		if (www.isDone && www.error == null) {
			Texture2D t =  www.texture;
			_listTex[i] = t;
			if(i==0)
			{
				ChangeTexture(_currentpage);
			}
		}
	}

	
	private void BtnClose(GameObject o)
	{
		// Return target: the huodong screen when the flag is set, otherwise
		// StateMainCity.share.ToNull(true).
		if(isFromHuodong)
		{
			StateMainCity.share.ToStartHuodong();
		}
		else
		{
			StateMainCity.share.ToNull(true);
		}
	}

	/// <summary>
	/// Sets the battle type before any request, and requires a non-empty session. The seq header
	/// sends the current NetSeqID and then increments it, so each request gets the next number. The
	/// reply goes to ReceiveStartBattleToServer.
	/// </summary>
	public void startBattle()
	{
		BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_MATCH;
		if (GameEntry.m_sSession != string.Empty)
        {
            Debug.Log("[http]玩家开始游戏");

            
            Dictionary<string,string> headers = new Dictionary<string, string> ();
			headers.Add ("Cookie",GameEntry.m_sSession);
			
			headers.Add ("seq",(GameEntry.NetSeqID++).ToString());
			
			// The body is the form field "type=3".
			string sendstring = "type="+3.ToString() ;  
			
			byte[] data = System.Text.Encoding.UTF8.GetBytes(sendstring);  
			
			string sURL = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + strwwwStartBattle;
			
			HttpHandler.instance.Send (wwwStartBattle, sURL, data, headers, ReceiveStartBattleToServer ());   

        }
        else
        {
            Debug.LogWarning("StateStartup in function startBattle no session!");
        }
	}
	
	/// <summary>
	/// Takes its request from HttpHandler.instance.currentWWW at its first step, so the reply it
	/// handles is whichever request the handler exposes at that moment.
	/// </summary>
	private IEnumerator ReceiveStartBattleToServer()
	{
		wwwStartBattle = HttpHandler.instance.currentWWW;
						
		yield return wwwStartBattle;
		if (wwwStartBattle.error != null)
		{
			Debug.LogWarning("fail to request: " + wwwStartBattle.error);
		}
		else
		{
			if(wwwStartBattle.text != null && wwwStartBattle.text != string.Empty)
			{
				var jd = LitJson.JsonMapper.ToObject(wwwStartBattle.text);
				// When this check reports true, the coroutine stops without touching the battle
				// state.
				if(GameEntry.CheckLoginAnotherPlace(jd))
				{
					yield break;
				}
				int nResult = (int)jd["rt"];
				if(nResult == 0)
				{
					Debug.Log("[http]玩家开始游戏成功");
	                
	                // On rt 0, the battle server URL comes from the reply. It is stored before
	                // GameSocketIO.Create, and EnterPersonGame then waits for that socket.
	                GameEntry.m_sServerURL = (string)jd["BattleUrl"];
	                Debug.LogWarning("m_sServerURL=" + GameEntry.m_sServerURL);

	                GameEntry.mSocketIO = GameSocketIO.Create();
	                StartCoroutine(EnterPersonGame());
				}
				else
				{
					// Any nonzero rt only shows a tip with the code, and the screen stays as it
					// is.
					TipsBox.Create("[http]玩家开始游戏失败"+nResult, 2.0f);
				}
			}
		}
	}

	/// <summary>
	/// Polls once per frame until the socket reports it is open, so the enter message is never sent
	/// on a socket that is not yet connected.
	/// </summary>
	private IEnumerator EnterPersonGame()
	{
		while(!GameEntry.mSocketIO.isopened){
			yield return null;
		}
		
        QuestEnterGame();
	}

	
	/// <summary>
	/// Serializes a C2SPlayerEnter holding the player's character ID and emits it as binary through
	/// GameSocketIO.share.
	/// </summary>
	private void QuestEnterGame()
	{
		C2SPlayerEnter req = new C2SPlayerEnter();

		req.PlayerID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;

		byte[] buf = req.Serialize();
		GameSocketIO.share.EmitBinary(buf);
	}

	private void BtnStartGame(GameObject o)
	{
		startBattle();
	}
	/// <summary>
	/// Attached by UpdateBtnState to the greyed start button when the player is signed up but play
	/// is not open yet.
	/// </summary>
	private void BtnGrayStartGame1(GameObject o)
	{
		TipsBox.Create("比赛时间未到", 2.0f);
	}
	/// <summary>
	/// Attached to the greyed start button when the player has not signed up.
	/// </summary>
	private void BtnGrayStartGame2(GameObject o)
	{

		TipsBox.Create("您未参加报名，无法加入比赛！", 2.0f);
	}
	
	private void BtnSignUp(GameObject o)
	{
		_panelsignup.SetActive(true);
	}
	
	/// <summary>
	/// Shared by the background tap, by a successful sign-up and by SignUpSucess. It resets the
	/// label to its prompt text and hides the panel.
	/// </summary>
	private void BtnSignUpBg(GameObject o)
	{
		_labelsignup.text = "请输入手机号码";
		_panelsignup.SetActive(false);
	}
	private void btnToMatchLobby(GameObject o)
	{
		StateMainCity.share.ToMatchLobby();
	}
	private void btnGreyToMatchLobby1(GameObject o)
	{
		TipsBox.Create("海选赛结束后精英赛开启，敬请期待！", 2.0f);
	}
	private void btnGreyToMatchLobby2(GameObject o)
	{
		TipsBox.Create("精英赛已结束", 2.0f);
	}
	private void btnToMatchRank(GameObject o)
	{
		// The flag is set before switching, so StateRank can tell that it was opened from this
		// screen.
		StateRank.isFromMatchNotice = true;
		StateMainCity.share.ToRank();
	}
	private void btnGreyToMatchRank1(GameObject o)
	{
		TipsBox.Create("不在活动时间内！", 2.0f);
	}
	private void BtnSignUpNowByPhoneNums(GameObject o)
	{
		// Only the length is checked: a 10-character entry is rejected and an 11-character one
		// goes on to the request.
		if(_labelsignup.text.Length < 11)
		{
			TipsBox.Create("号码错误，请输入正确的11位手机号码！", 2.0f);
			return;
		}
		if (GameEntry.m_sSession != string.Empty)
        {
            Debug.Log("[http]请求报名 "+_labelsignup.text);

            
            Dictionary<string,string> headers = new Dictionary<string, string> ();
			headers.Add ("Cookie",GameEntry.m_sSession);
			
			headers.Add ("seq",(GameEntry.NetSeqID++).ToString());
			
			// The label text itself is sent as the form field phoneno.
			string sendstring = "phoneno="+_labelsignup.text ;  
			
			byte[] data = System.Text.Encoding.UTF8.GetBytes(sendstring);  
			
			string sURL = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + strwwwSignUp;
			
			HttpHandler.instance.Send (wwwSignUp, sURL, data, headers, receiveSignUpNowByPhoneNums ());   
        }
        else
        {
            Debug.LogWarning("StateMatchNotice no session!");
        }
	}
	
	/// <summary>
	/// On rt 0 it closes the panel and asks for the sign-up state again, so the buttons move out of
	/// the sign-up layout.
	/// </summary>
	private IEnumerator receiveSignUpNowByPhoneNums()
	{
		wwwSignUp = HttpHandler.instance.currentWWW;
						
		yield return wwwSignUp;
		if (wwwSignUp.error != null)
		{
			Debug.LogWarning("fail to request: " + wwwSignUp.error);
		}
		else
		{
			if(wwwSignUp.text != null && wwwSignUp.text != string.Empty)
			{
				var jd = LitJson.JsonMapper.ToObject(wwwSignUp.text);
				if(GameEntry.CheckLoginAnotherPlace(jd))
				{
					yield break;
				}
				int nResult = (int)jd["rt"];
				if(nResult == 0)
				{
					Debug.Log("[http]请求报名成功");
					TipsBox.Create("报名成功", 2.0f);
					BtnSignUpBg(null);
					GetSignUpState();
				}
				else
				{
					TipsBox.Create("[http]请求报名错误"+nResult, 2.0f);
				}
			}
		}
	}

	/// <summary>
	/// Same header scheme as the other requests, with a null body. The reply decides _currentState
	/// and the button layout.
	/// </summary>
	private void GetSignUpState()
	{
		if (GameEntry.m_sSession != string.Empty)
        {
            Debug.Log("[http]请求报名状态");

            
            Dictionary<string,string> headers = new Dictionary<string, string> ();
			headers.Add ("Cookie",GameEntry.m_sSession);
			
			headers.Add ("seq",(GameEntry.NetSeqID++).ToString());
			
			
			// null
			byte[] data = null;
			
			string sURL = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + strwwwblnSignUp;
			
			HttpHandler.instance.Send (wwwblnSignUp, sURL, data, headers, receiveGetSignUpState ());   
        }
        else
        {
            Debug.LogWarning("StateMatchNotice no session!");
        }
	}
	
	private IEnumerator receiveGetSignUpState()
	{
		wwwblnSignUp = HttpHandler.instance.currentWWW;
						
		yield return wwwblnSignUp;
		if (wwwblnSignUp.error != null)
		{
			Debug.LogWarning("fail to request: " + wwwblnSignUp.error);
		}
		else
		{
			if(wwwblnSignUp.text != null && wwwblnSignUp.text != string.Empty)
			{
				var jd = LitJson.JsonMapper.ToObject(wwwblnSignUp.text);
				if(GameEntry.CheckLoginAnotherPlace(jd))
				{
					yield break;
				}
				int n = (int)jd["rt"];
				// rt 0 and rt 1 both count as success; the value is then passed to UpdateBtnState
				// as n == 0 for the signed-up flag. Any other rt shows a tip and leaves the screen
				// through ToNull.
				if(n == 0 || n == 1)
				{
					Debug.Log("[http]请求报名状态成功");
					int ntype = (int)jd["Type"];// 赛事状态
					long begin = (long)jd["Begin"];
					long end = (long)jd["End"];
					long servertime = (long)jd["ServerTime"];
					bool inTime = false;
					// inTime is true only when Begin <= ServerTime <= End. For example, with Begin
					// 100 and End 200, a ServerTime of 150 gives true and 250 gives false.
					if(servertime <= end && servertime >= begin)
					{
						inTime = true;
					}
					else if(servertime < begin)
					{
						inTime = false;
					}

					// Type 1 sets SignUp only inside the window. Type 2 gives Matching inside the
					// window and SignUpOver outside it. Type 3 gives FinalMatching or MatchOver.
					// Type 4 always gives FinalMatchOver. Any other Type leaves _currentState
					// unchanged.
					switch(ntype)
					{
						case 1: // 无赛,报名
							if(inTime)
							{
								_currentState = MatchNowState.SignUp;
							}
							break;
						case 2: // 有赛，海选
							if(inTime)
							{
								_currentState = MatchNowState.Matching;
							}
							else
							{
								_currentState = MatchNowState.SignUpOver;
							}
							break;
						case 3: // 有赛，精英赛
							if(inTime)
							{
								_currentState = MatchNowState.FinalMatching;
							}
							else
							{
								_currentState = MatchNowState.MatchOver;
							}
							break;
						case 4: // 无赛
							_currentState = MatchNowState.FinalMatchOver;
							break;
					}

					UpdateBtnState(n==0);// 0 \1 是否已经报名

					// Every successful state reply also runs the chat server bind from StateLogin
					// and reconnects ChatSocketIO.
					StartCoroutine(StateLogin.share.sendBindToServer());//链接ChatServer
					ChatSocketIO.share.reConnectSocket();
				}
				else
				{
					TipsBox.Create("[http]请求报名状态错误"+n, 2.0f);
					StateMainCity.share.ToNull(true);
				}
			}
		}
	}

	/// <summary>
	/// Shows the buttons for the current state and rebinds their click handlers. Greyed buttons
	/// stay clickable, and their handlers only show a tip. The Null state matches no case and
	/// changes nothing.
	/// </summary>
	private void UpdateBtnState(bool signuped)
	{
		switch(_currentState)
		{
			// Sign-up open. A signed-up player sees a greyed start button with the "not time yet"
			// tip; otherwise the sign-up button opens the phone panel. Rank and lobby are greyed
			// tips.
			case MatchNowState.SignUp:
				if(signuped)
				{
					_btnsignup.SetActive(false);
					_btnstartgame.SetActive(true);
					_btnstartgame.GetComponentInChildren<UISprite>().SetGrey();
					GenericHelper.NGUIOnClickSound(_btnstartgame,BtnGrayStartGame1,"sound_001");
				}
				else
				{
					_btnstartgame.SetActive(false);
					_btnsignup.SetActive(true);
					GenericHelper.NGUIOnClickSound(_btnsignup,BtnSignUp,"sound_001");
				}
				_btntoMatchRank.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchRank,btnGreyToMatchRank1,"sound_001");

				_btntoMatchLobby.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchLobby,btnGreyToMatchLobby1,"sound_001");
				break;
			// Sign-up closed. The start button is always greyed, and its tip depends on whether
			// the player signed up.
			case MatchNowState.SignUpOver:
				_btnstartgame.SetActive(true);
				_btnstartgame.GetComponentInChildren<UISprite>().SetGrey();
				if(signuped)
				{
					GenericHelper.NGUIOnClickSound(_btnstartgame,BtnGrayStartGame1,"sound_001");
				}
				else
				{
					GenericHelper.NGUIOnClickSound(_btnstartgame,BtnGrayStartGame2,"sound_001");
				}

				_btntoMatchRank.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchRank,btnGreyToMatchRank1,"sound_001");

				_btntoMatchLobby.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchLobby,btnGreyToMatchLobby1,"sound_001");
				break;
			// The preliminary is running. Start works only for signed-up players, rank opens for
			// real, and lobby is still a greyed tip.
			case MatchNowState.Matching:
				_btnstartgame.SetActive(true);
				if(signuped)
				{
					GenericHelper.NGUIOnClickSound(_btnstartgame,BtnStartGame,"sound_001");
				}
				else
				{
					GenericHelper.NGUIOnClickSound(_btnstartgame,BtnGrayStartGame2,"sound_001");
				}
				_btntoMatchRank.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchRank,btnToMatchRank,"sound_001");

				_btntoMatchLobby.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchLobby,btnGreyToMatchLobby1,"sound_001");
				break;
			// The preliminary is over. Game-over is shown greyed, rank is live, and lobby shows
			// the same tip as before.
			case MatchNowState.MatchOver:
				_btngameover.SetActive(true);
				_btngameover.GetComponentInChildren<UISprite>().SetGrey();

				_btntoMatchRank.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchRank,btnToMatchRank,"sound_001");

				_btntoMatchLobby.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchLobby,btnGreyToMatchLobby1,"sound_001");
				break;
			// The final is running. Both rank and lobby are live, and game-over is shown greyed.
			case MatchNowState.FinalMatching:

				_btntoMatchRank.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchRank,btnToMatchRank,"sound_001");

				_btntoMatchLobby.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchLobby,btnToMatchLobby,"sound_001");

				_btngameover.SetActive(true);
				_btngameover.GetComponentInChildren<UISprite>().SetGrey();
				break;
			// The final is over. Rank stays live, and lobby shows the second greyed tip.
			case MatchNowState.FinalMatchOver:
				_btntoMatchRank.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchRank,btnToMatchRank,"sound_001");

				_btntoMatchLobby.SetActive(true);
				GenericHelper.NGUIOnClickSound(_btntoMatchLobby,btnGreyToMatchLobby2,"sound_001");

				_btngameover.SetActive(true);
				_btngameover.GetComponentInChildren<UISprite>().SetGrey();
				break;
		}
	}

	private void SignUpSucess()
	{
		BtnSignUpBg(null);
	}

	#endregion

	#region 奖励相关

	/// <summary>
	/// The selected reward tab, 0 to 2. It indexes both arrays below, is cast to MatchRewardType in
	/// UpdateRewardsGetState, and is sent as index + 1 by GetReward.
	/// </summary>
	private int _currentRewardsIndex;// 0，1， 2
	private int _lastRewardsIndex;

	/// <summary>
	/// One rank per tab, filled from the reply's Rank array. Each rank is 0 until that reply
	/// arrives.
	/// </summary>
	private int[] _currentRewardsRanks;//每个排名
	/// <summary>
	/// One flag per tab, true where the reply's Award entry equals 1.
	/// </summary>
	private bool[] _currentRewardsRanksGetted;//每个奖励是否领取


	/// <summary>
	/// 在比赛规则界面点击查看奖励，
	/// </summary>
	private void btnToMatchRewards(GameObject o)
	{
		// Clears the ranks and claimed flags and selects the first tab, then asks for ranks. The
		// last two steps force the claim button grey with the silent handler, which overrides
		// anything btnRewardsIndex0 set from rank 0, until receiveGetRankToRewards refreshes it
		// with real ranks.
		_currentRewardsIndex = 0;
		_lastRewardsIndex = 0;
		for(int i = 0;i<_currentRewardsRanks.Length;i++)
		{
			_currentRewardsRanks[i] = 0;
		}
		for(int i =0;i<_currentRewardsRanksGetted.Length;i++)
		{
			_currentRewardsRanksGetted[i] = false;
		}
		btnRewardsIndex0(null);
		GetRankToRewards();

		_panelRewards.SetActive(true);
		_objScrollView1.SetActive(true);


		_spRewardGet.SetGrey();
		GenericHelper.NGUIOnClickSound(_btnRewardsGet,GetRewardError2,"sound_001");
	}

	private void btnCloseMatchRewards(GameObject o)
	{
		_panelRewards.SetActive(false);
	}
	private void btnCloseGetMatchRewards(GameObject o)
	{
		_panelGetRewardsTips.SetActive(false);
	}

	private void btnRewardsIndex0(GameObject o)
	{
		// Tab 0 shows the 01 marker and hides 00; tabs 1 and 2 do the reverse.
		_objRewardIndex01.SetActive(true);
		_objRewardIndex00.SetActive(false);

		// Moves the scroll view and its clip offset back to y = 0, so the list opens at its top.
		_objScrollView1.transform.localPosition = new Vector3(_objScrollView1.transform.localPosition.x,0,_objScrollView1.transform.localPosition.z);
		_objScrollView1.GetComponent<UIPanel>().clipOffset = new Vector2 (_objScrollView1.GetComponent<UIPanel>().clipOffset.x, 0f); 
		_objScrollView1.SetActive(true);
		_objScrollView2.SetActive(false );
		_objScrollView3.SetActive(false);

		_currentRewardsIndex = 0;
		UpdateRewardsGetState();
	}
	private void btnRewardsIndex1(GameObject o)
	{
		_objRewardIndex01.SetActive(false);
		_objRewardIndex00.SetActive(true);

		_objScrollView1.SetActive(false);
		// Same reset to the top, for the second list.
		_objScrollView2.transform.localPosition = new Vector3(_objScrollView2.transform.localPosition.x,0,_objScrollView2.transform.localPosition.z);
		_objScrollView2.GetComponent<UIPanel>().clipOffset = new Vector2 (_objScrollView2.GetComponent<UIPanel>().clipOffset.x, 0f); 
		_objScrollView2.SetActive(true );
		_objScrollView3.SetActive(false);

		_currentRewardsIndex = 1;
		UpdateRewardsGetState();
	}
	private void btnRewardsIndex2(GameObject o)
	{
		_objRewardIndex01.SetActive(false);
		_objRewardIndex00.SetActive(true);

		_objScrollView1.SetActive(false);
		_objScrollView2.SetActive(false );
		// Same reset to the top, for the third list.
		_objScrollView3.transform.localPosition = new Vector3(_objScrollView3.transform.localPosition.x,0,_objScrollView3.transform.localPosition.z);
		_objScrollView3.GetComponent<UIPanel>().clipOffset = new Vector2 (_objScrollView3.GetComponent<UIPanel>().clipOffset.x, 0f); 
		_objScrollView3.SetActive(true);

		_currentRewardsIndex = 2;
		UpdateRewardsGetState();
	}

	/// <summary>
	/// The effect lit by the previous refresh. It is hidden at the start of each refresh, so this
	/// path keeps at most one row lit.
	/// </summary>
	private GameObject lasteffect;
	private void UpdateRewardsGetState()
	{
		if(lasteffect!=null)
			lasteffect.SetActive(false);
		// A claimed tab always gets a grey button with the silent GetRewardError2 handler.
		if(_currentRewardsRanksGetted[_currentRewardsIndex])
		{
			_spRewardGet.SetGrey();
			GenericHelper.NGUIOnClickSound(_btnRewardsGet,GetRewardError2,"sound_001"); 
		}
		else
		{
			// The tab index is cast straight to MatchRewardType, so the tab order has to follow
			// that enum's numbering.
			List<MatchRewards> ls = ConfigInfoManager.CfgInfoMgr.m_MatchRewards[(MatchRewardType)_currentRewardsIndex];
			for(int i = 0; i < ls.Count; i++)
			{
				// The first entry whose isInRank accepts the tab's rank wins. Its row effect is
				// lit, the button becomes live with GetReward, and the method returns.
				if(ls[i].isInRank(_currentRewardsRanks[_currentRewardsIndex]))
				{
					_spRewardGet.SetNormal();
					ls[i].effect.SetActive(true);
					lasteffect = ls[i].effect;
					GenericHelper.NGUIOnClickSound(_btnRewardsGet,GetReward,"sound_001"); 
					return;
				}
			}
			// No entry matched the rank, so the button is greyed with the handler that shows a
			// tip.
			_spRewardGet.SetGrey();
			GenericHelper.NGUIOnClickSound(_btnRewardsGet,GetRewardError,"sound_001");
		}
	}



	private void GetReward(GameObject o)
	{
		if (GameEntry.m_sSession != string.Empty)
        {
            Debug.Log("[http]请求领取奖励"+_currentRewardsIndex);

            
            Dictionary<string,string> headers = new Dictionary<string, string> ();
			headers.Add ("Cookie",GameEntry.m_sSession);
			
			headers.Add ("seq",(GameEntry.NetSeqID++).ToString());
			
			// The server type is one-based: tab 0 sends "type=1" and tab 2 sends "type=3".
			string sendstring = "type="+(_currentRewardsIndex + 1); 
			
			byte[] data = System.Text.Encoding.UTF8.GetBytes(sendstring);  
			
			string sURL = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + strwwwGetReward;
			
			HttpHandler.instance.Send (wwwGetReward, sURL, data, headers, receiveGetReward ());   

        }
        else
        {
            Debug.LogWarning("StateMatchNotice no session!");
        }
	}
	
	private IEnumerator receiveGetReward()
	{
		wwwGetReward = HttpHandler.instance.currentWWW;
						
		yield return wwwGetReward;
		if (wwwGetReward.error != null)
		{
			Debug.LogWarning("fail to request: " + wwwGetReward.error);
		}
		else
		{
			if(wwwGetReward.text != null && wwwGetReward.text != string.Empty)
			{
				var jd = LitJson.JsonMapper.ToObject(wwwGetReward.text);
				if(GameEntry.CheckLoginAnotherPlace(jd))
				{
					yield break;
				}
				int nResult = (int)jd["rt"];
				if(nResult == 0)
				{
					// Diamond and Coin are the new totals and overwrite the local player values.
					// AddDiamond and AddCoin are the amounts gained, and only they appear in the
					// tips panel.
					int jewel = (int)jd["Diamond"];
					int money = (int)jd["Coin"];
					
					int jeweloffset = (int)jd["AddDiamond"];
					int moneyoffset = (int)jd["AddCoin"];


					BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = jewel;
					BattleStatus.mSelfCharacterBaseInfo.m_nCoin = money;

					// Refreshes the shared currency display after both totals are written.
					StateCommon.share.UpdateCoinAndDimond();

					_panelGetRewardsTips.SetActive(true);
					_labelRewardCoinNums.text = moneyoffset.ToString();
					_labelRewardJewelNums.text = jeweloffset.ToString();
					Debug.Log("[http]请求领取奖励成功: " +jeweloffset+","+moneyoffset+" all:"+jewel+","+money);

					// Marks the tab claimed and refreshes, which greys the button so the same tab
					// cannot be claimed again in this view.
					_currentRewardsRanksGetted[_currentRewardsIndex] = true;
					UpdateRewardsGetState();
				}
				else if(nResult == 4)
				{
					TipsBox.Create("海选赛结束后领取！", 2.0f);
				}
				else
				{
					TipsBox.Create("[http]请求领取奖励错误"+nResult, 2.0f);
				}
			}
		}
	}

	private void GetRewardError(GameObject o)
	{
		TipsBox.Create("您无法领取当前奖励哦！", 2f);
	}
	/// <summary>
	/// Deliberately empty; it is bound to a claimed or not-yet-ranked claim button, so a tap does
	/// nothing.
	/// </summary>
	private void GetRewardError2(GameObject o)
	{
	}
	/// <summary>
	/// Sends a bodyless request. Its reply fills the per-tab ranks and claimed flags.
	/// </summary>
	private void GetRankToRewards()
	{
		if (GameEntry.m_sSession != string.Empty)
        {
            Debug.Log("[http]请求比赛名次");

            
            Dictionary<string,string> headers = new Dictionary<string, string> ();
			headers.Add ("Cookie",GameEntry.m_sSession);
			
			headers.Add ("seq",(GameEntry.NetSeqID++).ToString());
			
			
			// null
			byte[] data = null;
			
			string sURL = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + strwwwRankRewards;
			
			HttpHandler.instance.Send (wwwRankRewards, sURL, data, headers, receiveGetRankToRewards ());   
        }
        else
        {
            Debug.LogWarning("StateMatchNotice no session!");
        }
	}
	
	private IEnumerator receiveGetRankToRewards()
	{
		wwwRankRewards = HttpHandler.instance.currentWWW;
						
		yield return wwwRankRewards;
		if (wwwRankRewards.error != null)
		{
			Debug.LogWarning("fail to request: " + wwwRankRewards.error);
		}
		else
		{
			if(wwwRankRewards.text != null && wwwRankRewards.text != string.Empty)
			{
				var jd = LitJson.JsonMapper.ToObject(wwwRankRewards.text);
				if(GameEntry.CheckLoginAnotherPlace(jd))
				{
					yield break;
				}
				int nResult = (int)jd["rt"];
				if(nResult == 0)
				{
					// Both loops read indexes 0 to 2, bounded by the rank array's length. For
					// example, Rank [12, 0, 0] with Award [1, 0, 0] gives rank 12 on tab 0,
					// already claimed.
					for(int i = 0;i<_currentRewardsRanks.Length;i++)
					{
						_currentRewardsRanks[i] = (int)jd["Rank"][i];
					}

					for(int i = 0;i<_currentRewardsRanks.Length;i++)
					{
						_currentRewardsRanksGetted[i] = ((int)jd["Award"][i]) == 1;
					}
					
					Debug.Log("[http]1请求比赛名次成功, " +_currentRewardsRanks[0]+","+_currentRewardsRanks[1]+","+_currentRewardsRanks[2]);
					Debug.Log("[http]2请求比赛名次成功, " +_currentRewardsRanksGetted[0]+","+_currentRewardsRanksGetted[1]+","+_currentRewardsRanksGetted[2]);

					// Re-evaluates the claim button for the tab that is open now, which may no
					// longer be tab 0 if the user switched tabs before the reply arrived.
					UpdateRewardsGetState();
				}
				else
				{
					TipsBox.Create("[http]请求比赛名次错误"+nResult, 2.0f);
				}
			}
		}
	}
	#endregion
}
