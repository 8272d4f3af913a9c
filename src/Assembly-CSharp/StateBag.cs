/*
 * Shows the player's bag as a grid of item slots and lets the player pick an item, choose how many
 * to sell, and sell them through the town server. OnEnter builds the UI, then Init reads
 * BattleStatus.mSelfCharacterBaseInfo.m_nBagItem, sorts it by ID, and creates one slot per item
 * plus blank padding slots. The parallel lists itemIDs and itemAmounts share their indexes with
 * the item slots at the front of itemTemplates, and OnChooseItem and the sell response both rely
 * on that. The +/- buttons, the typed amount and OnUpdate keep sellAmount between 0 and
 * currentItemAmount. OnSellItem asks for confirmation, OnSell posts the request, and WwwSellItem
 * applies the server's reply to the bag, the currencies and the grid.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System.Text;

public class StateBag : SceneState
{
	/// <summary>
	/// Set only by the first OnEnter, so later instances never replace it.
	/// </summary>
	protected static StateBag mShare = null;
	public static StateBag share
	{
		get
		{
			return mShare;
		}
	}

	/// <summary>
	/// Holds every spawned slot: the item slots first, in itemIDs order, then the blank padding
	/// slots. OnLeave and the sell response destroy and clear it.
	/// </summary>
	private List<GameObject> itemTemplates = new List<GameObject>();
	private GameObject template;
	private GameObject template_null;
	private UISprite headSpriteInDet;
	private UILabel itemAmountInDet;
	private UILabel itemNameInDet;
	private UILabel itemPriceInDet;
	private UISprite priceSpriteInDet;
	private UILabel itemDesInDet;
	private UILabel sellAmountInDet;
	private UIInput sellAmountInput;
	private GameObject buttonAddInDet;
	private GameObject buttonMinusInDet;
	private GameObject buttonSellInDet;
	private GameObject buttonUseInDet;
	/// <summary>
	/// Count of the selected item. It is the upper bound for sellAmount, so it must be set before
	/// InitDetails greys or enables the add button.
	/// </summary>
	private int currentItemAmount;
	/// <summary>
	/// Number the player intends to sell, kept in the range 0 to currentItemAmount by the buttons
	/// and by CheckSellAmountInput.
	/// </summary>
	private int sellAmount;
	private int sellItemID;
	/// <summary>
	/// Parallel to itemAmounts, and index i of both matches itemTemplates[i] for the item slots.
	/// </summary>
	private List<int> itemIDs = new List<int>();
	private List<int> itemAmounts = new List<int>();

	/// <summary>
	/// Upper end of the ID range that shows the Use button in InitDetails.
	/// </summary>
	private int beanID = 50003;

	private string sellItemUrl = "/game/town/sellitem";
	private WWW mWwwSellItem = null;

	public override void OnEnter()
	{
		// OnEnter must run before Init, because Init needs mUIRoot, which CreateUI provides.
		if (mShare == null)
		{
			mShare = this;
		}

		CreateUI();
		Init();
	}

	public override void OnUpdate()
	{
		// While the input box has no focus, the displayed value is rewritten every frame from
		// sellAmount, so changes from the +/- buttons show up in the input.
		if (sellAmountInput && !sellAmountInput.isSelected)
		{
			sellAmountInput.value = sellAmount.ToString();
			sellAmountInDet.text = sellAmount.ToString();
		}
	}

	public override void OnLeave()
	{
		// Destroys every slot so that the next OnEnter starts with an empty grid and empty
		// parallel lists.
		itemIDs.Clear();
		itemAmounts.Clear();
		foreach (GameObject go in itemTemplates)
		{
			Object.Destroy(go);
		}
		itemTemplates.Clear();

		base.OnLeave();
	}

	private void CreateUI()
	{
		CreateUIRoot("ui_scene_bag");
	}

    private void Init()
	{
		// The count is read before the dictionary is rebuilt, and it drives the padding below.
		int itemCount = BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Count;
		GameObject details = GenericHelper.FindChildByName(mUIRoot, "Details", true);
		GameObject buttonReturn = GenericHelper.FindChildByName(mUIRoot, "ButtonReturn", true);
		GenericHelper.NGUIOnClickSound(buttonReturn, ToMainCity, "sound_001");

		GameObject sellItem = GenericHelper.FindChildByName(details, "SellItem", true);
		buttonSellInDet = GenericHelper.FindChildByName(sellItem, "ButtonSell", true);

        //描述面板
        headSpriteInDet = GenericHelper.FindChildWidgetByName<UISprite>(details, "HeadSprite", true);
        itemAmountInDet = GenericHelper.FindChildWidgetByName<UILabel>(details, "ItemAmount", true);
        itemNameInDet = GenericHelper.FindChildWidgetByName<UILabel>(details, "ItemName", true);
        itemPriceInDet = GenericHelper.FindChildWidgetByName<UILabel>(details, "ItemPrice", true);
        priceSpriteInDet = GenericHelper.FindChildWidgetByName<UISprite>(details.gameObject, "PriceSprite", true);
        itemDesInDet = GenericHelper.FindChildWidgetByName<UILabel>(details, "ItemDes", true);

        //出售物品面板
        sellAmountInDet = GenericHelper.FindChildWidgetByName<UILabel>(sellItem, "SellAmount", true);
        buttonAddInDet = GenericHelper.FindChildByName(sellItem, "ButtonAdd", true);
        buttonMinusInDet = GenericHelper.FindChildByName(sellItem, "ButtonMinus", true);
        buttonUseInDet = GenericHelper.FindChildByName(sellItem, "ButtonUse", true);

		GameObject uiGrid = GenericHelper.FindChildByName(mUIRoot, "UIGrid", true);
		template_null = GenericHelper.FindChildByName(uiGrid, "Template_Null", true);
		// An empty bag shows the placeholder image, hides the detail panel and fills exactly 16
		// blank slots. No item handlers or sell handlers are registered in that case.
		if (itemCount == 0)
		{
			GameObject leon = GenericHelper.FindChildByName(mUIRoot, "lionImage", true);
			leon.SetActive(true);
			details.SetActive(false);
			buttonSellInDet.SetActive(false);
			for (int i = 0; i < 16; i++)
			{
				GameObject itemNull = NGUITools.AddChild(uiGrid, template_null);
				itemNull.SetActive(true);
				itemTemplates.Add(itemNull);
			}
			return;
		}

		template = GenericHelper.FindChildByName(uiGrid, "Template_Item", true);

		foreach (KeyValuePair<int, int> item in BattleStatus.mSelfCharacterBaseInfo.m_nBagItem)
		{
			itemIDs.Add(item.Key);
		}
		// Sorting the IDs ascending fixes the slot order. The amounts are then collected in the
		// same order, so itemIDs[i] and itemAmounts[i] describe one item.
		itemIDs.Sort((int x, int y) => x.CompareTo(y));
		foreach (int ID in itemIDs)
		{
			itemAmounts.Add(BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[ID]);
		}

		// The dictionary is refilled in sorted order. The next loop depends on visiting entries in
		// the same order as itemIDs, because OnChooseItem maps a slot's list index back into
		// itemIDs and itemAmounts.
		BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Clear();
		for (int i = 0; i < itemIDs.Count; i++)
		{
			BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Add(itemIDs[i], itemAmounts[i]);
		}

		foreach (KeyValuePair<int, int> item in BattleStatus.mSelfCharacterBaseInfo.m_nBagItem)
		{
			GameObject itemTemplate = NGUITools.AddChild(uiGrid, template);
			itemTemplate.SetActive(true);
			itemTemplates.Add(itemTemplate);
			InitTemplate(itemTemplate, item.Key, item.Value);
			GenericHelper.NGUIOnClickSound(itemTemplate, OnChooseItem, "sound_001");
		}

		// Pads the grid to at least 16 slots. For example, 5 items get 11 blanks.
		if (itemCount < 16)
		{
			for (int i = 0; i < 16 - itemCount; i++)
			{
				GameObject itemNull = NGUITools.AddChild(uiGrid, template_null);
				itemNull.SetActive(true);
				itemTemplates.Add(itemNull);
			}
		}
		else
		{
			// With 16 or more items, the grid is padded to a multiple of 4. For example, 18 items
			// leave a remainder of 2, so 2 blanks are added to make 20 slots.
			int remainder = itemCount % 4;
			if (remainder != 0)
			{
				int x = 4 - remainder;
				for (int i = 0; i < x; i++)
				{
					GameObject itemNull = NGUITools.AddChild(uiGrid, template_null);
					itemNull.SetActive(true);
					itemTemplates.Add(itemNull);
				}
			}
		}

		// The first item starts selected: its marker is shown and its amount becomes the sell cap
		// before InitDetails runs.
		if (itemTemplates.Count > 0)
		{
			currentItemAmount = itemAmounts[0];
			if (itemTemplates[0])
			{
				GameObject chooseSprite = GenericHelper.FindChildByName(itemTemplates[0], "ChooseSprite", true);
				if (chooseSprite)
				{
					chooseSprite.SetActive(true);
				}
			}
		}

		GenericHelper.NGUIOnClickSound(buttonAddInDet, OnBtnAddSellAmount, "sound_001");
		GenericHelper.NGUIOnClickSound(buttonMinusInDet, OnBtnMinusSellAmount, "sound_001");
		GenericHelper.NGUIOnClickSound(buttonSellInDet, OnSellItem, "sound_001");
		GenericHelper.NGUIOnClickSound(buttonUseInDet, OnUseBean, "sound_001");
		// The amount label carries the UIInput. Submitting it runs CheckSellAmountInput, which
		// clamps the typed value.
		sellAmountInput = sellAmountInDet.gameObject.GetComponent<UIInput>();
		EventDelegate.Add(sellAmountInput.onSubmit, CheckSellAmountInput);

		// Fills the detail panel for the first sorted item. This also sets sellItemID when the
		// item has a config entry.
		InitDetails(itemIDs[0], itemAmounts[0]);
	}

	public void CheckSellAmountInput()
	{
		int inputNum;
		// Text that is not a number leaves inputNum at 0, which then falls into the zero branch.
		int.TryParse(sellAmountInput.value, out inputNum);

		// Clamps the typed value into 0 to currentItemAmount. For example, owning 5 and typing 9
		// gives 5 and greys the add button, while typing -2 gives 0 and greys minus and sell.
		if (inputNum <= 0)
		{
			sellAmount = 0;

			UISprite minusSprite = buttonMinusInDet.GetComponent<UISprite>();
			if (minusSprite)
			{
				minusSprite.SetGrey();
			}

			UISprite addSprite = buttonAddInDet.GetComponent<UISprite>();
			if (addSprite)
			{
				addSprite.SetNormal();
			}

			UISprite sellSprite = GenericHelper.FindChildWidgetByName<UISprite>(buttonSellInDet, "Sprite", true);
			if (sellSprite)
			{
				sellSprite.SetGrey();
			}
		}
		else if (inputNum >= currentItemAmount)
		{
			// Reaching the cap greys the add button, the same state OnBtnAddSellAmount leaves at
			// the limit.
			sellAmount = currentItemAmount;

			UISprite minusSprite = buttonMinusInDet.GetComponent<UISprite>();
			if (minusSprite)
			{
				minusSprite.SetNormal();
			}

			UISprite addSprite = buttonAddInDet.GetComponent<UISprite>();
			if (addSprite)
			{
				addSprite.SetGrey();
			}
		}
		else
		{
			sellAmount = inputNum;
			UISprite minusSprite = buttonMinusInDet.GetComponent<UISprite>();
			if (minusSprite)
			{
				minusSprite.SetNormal();
			}
			UISprite addSprite = buttonAddInDet.GetComponent<UISprite>();
			if (addSprite)
			{
				addSprite.SetNormal();
			}
		}

		// The sell button is greyed only when the clamped amount is 0, whatever branch ran above.
		UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(buttonSellInDet, "Sprite", true);
		if (sprite)
		{
			if (sellAmount == 0)
			{
				sprite.SetGrey();
			}
			else
			{
				sprite.SetNormal();
			}
		}

		// Writes the clamped value back to the input, its saved value and the label so that all
		// three agree.
		sellAmountInput.value = sellAmount.ToString();
		sellAmountInput.savedAs = sellAmount.ToString();
		sellAmountInDet.text = sellAmount.ToString();
	}

	private void ToMainCity(GameObject go)
	{
		StateCommon.share.SetAllRedPot();
		StateMainCity.share.ToNull(true);
	}

	/// <summary>
	/// Shows the given item's config data and resets the sell controls to an amount of 0.
	/// sellItemID changes only when a config entry exists. The caller sets currentItemAmount first,
	/// since it decides the add button's state.
	/// </summary>
	private void InitDetails(int itemID, int itemAmount)
	{
		//初始化中间信息区域
		ExpendItemConfig eItem;
		ConfigInfoManager.CfgInfoMgr.m_ExpendItemConfig.TryGetValue(itemID, out eItem);
		if (eItem != null)
		{
			headSpriteInDet.spriteName = eItem.Icon;
			itemAmountInDet.text = itemAmount.ToString();
			itemNameInDet.text = eItem.Name;
			itemPriceInDet.text = eItem.SellPrice.ToString();
			// SellType 1 shows the gold icon and 2 the diamond icon; any other value leaves the
			// previous sprite.
			if (eItem.SellType == 1)
			{
				priceSpriteInDet.spriteName = "gold";
			}
			else if (eItem.SellType == 2)
			{
				priceSpriteInDet.spriteName = "diamond";
			}
			sellItemID = itemID;
			itemDesInDet.text = eItem.Des;
			sellAmountInDet.text = (0).ToString();
		}

		// IDs above StaticInt.item2ID and up to beanID show the Use button. The sell button then
		// moves to x = 78 to make room for it, and otherwise it is centred at x = 0.
		if (itemID > StaticInt.item2ID && itemID <= beanID)
		{
			buttonUseInDet.SetActive(true);
			buttonSellInDet.transform.localPosition = new Vector3(78, -90, 0);
		}
		else
		{
			buttonUseInDet.SetActive(false);
			buttonSellInDet.transform.localPosition = new Vector3(0, -90, 0);
		}

		UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(buttonSellInDet, "Sprite", true);
		if (sprite)
		{
			sprite.SetGrey();
		}

		// Minus is always greyed here because the shown amount restarts at 0.
		UISprite minusSprite = buttonMinusInDet.GetComponent<UISprite>();
		if (minusSprite)
		{
			minusSprite.SetGrey();
		}
		UISprite addSprite = buttonAddInDet.GetComponent<UISprite>();
		if (addSprite)
		{
			if (currentItemAmount == 0)
			{
				addSprite.SetGrey();
			}
			else
			{
				addSprite.SetNormal();
			}
		}
	}

	/// <summary>
	/// Fills one slot from config: icon, name and count, plus a "new" badge when the ID is in
	/// BattleStatus.allItemRewardID. Items without config keep the template's contents.
	/// </summary>
	private void InitTemplate(GameObject go, int itemID, int itemAmount)
	{
		ExpendItemConfig eItem;
		ConfigInfoManager.CfgInfoMgr.m_ExpendItemConfig.TryGetValue(itemID, out eItem);
		if (eItem != null)
		{
			UISprite headSprite = GenericHelper.FindChildWidgetByName<UISprite>(go, "HeadSprite", true);
			if (headSprite)
			{
				headSprite.spriteName = eItem.Icon;
			}
			UILabel name = GenericHelper.FindChildWidgetByName<UILabel>(go, "name", true);
			if (name)
			{
				name.text = eItem.Name;
			}
			UILabel amount = GenericHelper.FindChildWidgetByName<UILabel>(go, "Amount", true);
			if (amount)
			{
				amount.text = itemAmount.ToString();
			}
			GameObject newIcon = GenericHelper.FindChildByName(go, "new", true);
			if (newIcon)
			{
				// The badge follows the new-reward list, which OnChooseItem and a full sale remove
				// IDs from.
				newIcon.SetActive(BattleStatus.allItemRewardID.Contains(itemID));
			}

		}
	}

	//选择背包物品
	private void OnChooseItem(GameObject go)
	{
		GameObject chooseSprite = GenericHelper.FindChildByName(go, "ChooseSprite", true);

		// Only item slots get this click handler, and they come first in itemTemplates, so the
		// index also fits itemIDs and itemAmounts.
		int index = itemTemplates.FindIndex((GameObject tem) => tem == go);
		currentItemAmount = itemAmounts[index];
		sellAmount = 0;
		InitDetails(itemIDs[index], itemAmounts[index]);
		if (BattleStatus.allItemRewardID.Contains(itemIDs[index]))
		{
			BattleStatus.allItemRewardID.Remove(itemIDs[index]);
		}
		
		//隐藏该物品的new图标
		GameObject newIcon = GenericHelper.FindChildByName(go, "new", true);
		if (newIcon && newIcon.activeInHierarchy)
		{
			newIcon.SetActive(false);
		}

		// Clears the first visible selection marker it finds, since at most one is expected to be
		// shown; the chosen slot's marker is turned on afterwards.
		foreach (GameObject item in itemTemplates)
		{
			GameObject currentChooseSprite = GenericHelper.FindChildByName(item, "ChooseSprite", true);
			if (currentChooseSprite && currentChooseSprite.activeInHierarchy)
			{
				currentChooseSprite.SetActive(false);
				break;
			}
		}

		if (chooseSprite)
		{
			chooseSprite.SetActive(true);
		}
	}

	/// <summary>
	/// Raises sellAmount by one, up to currentItemAmount. For example, owning 3 and at 2, a press
	/// gives 3 and greys add, and the next press returns at once.
	/// </summary>
	private void OnBtnAddSellAmount(GameObject go)
	{
		int num = sellAmount + 1;
		if (num > currentItemAmount)
		{
			return;
		}
		sellAmount += 1;

		UISprite minusSprite = buttonMinusInDet.GetComponent<UISprite>();
		if (minusSprite)
		{
			minusSprite.SetNormal();
		}

		UISprite sellSprite = GenericHelper.FindChildWidgetByName<UISprite>(buttonSellInDet, "Sprite", true);
		if (sellSprite)
		{
			sellSprite.SetNormal();
		}

		// Any amount above 0 enables minus and sell; only reaching the cap greys add.
		if (sellAmount >= currentItemAmount)
		{
			UISprite addSprite = buttonAddInDet.GetComponent<UISprite>();
			if (addSprite)
			{
				addSprite.SetGrey();
			}
		}

		sellAmountInDet.text = sellAmount.ToString();
	}

	/// <summary>
	/// Lowers sellAmount by one, never below 0; reaching 0 greys minus and sell again.
	/// </summary>
	private void OnBtnMinusSellAmount(GameObject go)
	{
		int num = sellAmount - 1;
		if (num < 0)
		{
			return;
		}
		sellAmount -= 1;

		UISprite addSprite = buttonAddInDet.GetComponent<UISprite>();
		if (addSprite)
		{
			addSprite.SetNormal();
		}

		if (sellAmount <= 0)
		{
			UISprite minusSprite = buttonMinusInDet.GetComponent<UISprite>();
			if (minusSprite)
			{
				minusSprite.SetGrey();
			}

			UISprite sellSprite = GenericHelper.FindChildWidgetByName<UISprite>(buttonSellInDet, "Sprite", true);
			if (sellSprite)
			{
				sellSprite.SetGrey();
			}
		}

		sellAmountInDet.text = sellAmount.ToString();
	}

	/// <summary>
	/// Asks for confirmation with the total price, which is the config SellPrice times sellAmount;
	/// for example, 20 × 3 gives 60. Confirming calls OnSell.
	/// </summary>
	private void OnSellItem(GameObject go)
	{
		if (sellAmount == 0)
		{
			TipsBox.Create("卖出数量为0,不能卖出。", 2);
			return;
		}

		ExpendItemConfig sellItem;
		ConfigInfoManager.CfgInfoMgr.m_ExpendItemConfig.TryGetValue(sellItemID, out sellItem);
		if (sellItem != null)
		{
			string priceType = sellItem.SellType == 1?"魔石":"水晶";
			int price = sellItem.SellPrice * sellAmount;
			string msg = string.Format ("当前卖出物品可获得{0}{1}，确定永久卖出吗？", price, priceType);
			MessageBox.Create(msg, StaticString.yes, StaticString.no, OnSell);
		}
	}

	/// <summary>
	/// Sends the sale only when a session string is set, then waits for the reply in WwwSellItem.
	/// </summary>
	private void OnSell()
	{
		if (GameEntry.m_sSession != string.Empty)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Cookie", GameEntry.m_sSession);
			// Post-increment sends the current sequence number and advances it for the next
			// request.
			headers.Add("seq", GameEntry.NetSeqID++.ToString());
			string parameter = "id=" + sellItemID+"&count="+sellAmount;
			byte[] request = Encoding.UTF8.GetBytes(parameter);

			string uri = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + sellItemUrl;
			// Passing body bytes makes this WWW request a POST with the form-style body
			// id=<item>&count=<amount>.
			mWwwSellItem = new WWW(uri, request, headers);

			StartCoroutine(WwwSellItem());
		}
	}

	/// <summary>
	/// Applies the server's reply. A network error only logs a warning, and an empty body does
	/// nothing.
	/// </summary>
	private IEnumerator WwwSellItem()
	{
		yield return mWwwSellItem;

		if (mWwwSellItem.error != null)
		{
			Debug.LogWarning("fail to request: " + mWwwSellItem.error);
		}
		else
		{
			if (mWwwSellItem.text != null && mWwwSellItem.text != string.Empty)
			{
				JsonData jd = JsonMapper.ToObject(mWwwSellItem.text);
				// When this check reports a login from another place, nothing else is applied.
				if (GameEntry.CheckLoginAnotherPlace(jd))
				{
					yield break;
				}

				int nResult = (int)jd["rt"];

				if (nResult == 0)
				{
					// Count is the item's remaining amount after the sale, and rt 0 marks success.
					int count = (int)jd["Count"];
					GameObject uiGrid = GenericHelper.FindChildByName(mUIRoot, "UIGrid", true);
					if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey (sellItemID)) {
						GameObject details = GenericHelper.FindChildByName(mUIRoot, "Details", true);
						BattleStatus.mSelfCharacterBaseInfo.m_nCoin = (int)jd["Coin"];
						BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = (int)jd["Diamond"];
						StateCommon.share.UpdateCoinAndDimond();

						sellAmount = 0;
						sellAmountInput.value = sellAmount.ToString();
						sellAmountInDet.text = sellAmount.ToString();

						UISprite minusSprite = buttonMinusInDet.GetComponent<UISprite>();
						if (minusSprite)
						{
							minusSprite.SetGrey();
						}

						UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(buttonSellInDet, "Sprite", true);
						if (sprite)
						{
							sprite.SetGrey();
						}

						// Selling the last unit removes the item, clears all selection state and
						// rebuilds the grid from the dictionary's current order, without
						// re-sorting, using the same padding rules as Init.
						if (count == 0)
						{
							BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Remove(sellItemID);
							itemIDs.Clear();
							itemAmounts.Clear();
							currentItemAmount = 0;
							sellAmount = 0;

							if (BattleStatus.allItemRewardID.Contains(sellItemID))
							{
								BattleStatus.allItemRewardID.Remove(sellItemID);
							}
							sellItemID = 0;

							foreach (GameObject item in itemTemplates)
							{
								Object.Destroy(item);
							}
							itemTemplates.Clear();

							if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Count > 0)
							{
								int itemCount = BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Count;

								// itemIDs, itemAmounts and the slots are filled in one loop, so
								// their indexes stay aligned.
								foreach (KeyValuePair<int, int> item in BattleStatus.mSelfCharacterBaseInfo.m_nBagItem)
								{
									itemIDs.Add(item.Key);
									itemAmounts.Add(item.Value);
									GameObject itemTemplate = NGUITools.AddChild(uiGrid, template);
									itemTemplate.SetActive(true);
									itemTemplates.Add(itemTemplate);
									InitTemplate(itemTemplate, item.Key, item.Value);
									GenericHelper.NGUIOnClickSound(itemTemplate, OnChooseItem, "sound_001");
								}

								if (itemTemplates[0])
								{
									GameObject chooseSprite = GenericHelper.FindChildByName(itemTemplates[0], "ChooseSprite", true);
									if (chooseSprite)
									{
										chooseSprite.SetActive(true);
									}
								}

								// Same padding as Init: at least 16 slots, otherwise a multiple of
								// 4.
								if (itemCount < 16)
								{
									for (int i = 0; i < 16 - itemCount; i++)
									{
										GameObject itemNull = NGUITools.AddChild(uiGrid, template_null);
										itemNull.SetActive(true);
										itemTemplates.Add(itemNull);
									}
								}
								else
								{
									int remainder = itemCount % 4;
									if (remainder != 0)
									{
										int x = 4 - remainder;
										for (int i = 0; i < x; i++)
										{
											GameObject itemNull = NGUITools.AddChild(uiGrid, template_null);
											itemNull.SetActive(true);
											itemTemplates.Add(itemNull);
										}
									}
								}

								if (itemTemplates.Count > 0)
								{
									currentItemAmount = itemAmounts[0];
									sellItemID = itemIDs[0];
									if (itemTemplates[0])
									{
										GameObject chooseSprite = GenericHelper.FindChildByName(itemTemplates[0], "ChooseSprite", true);
										if (chooseSprite)
										{
											chooseSprite.SetActive(true);
										}
									}
								}

								InitDetails(itemIDs[0], itemAmounts[0]);
							}
							else
							{
								GameObject leon = GenericHelper.FindChildByName(mUIRoot, "lionImage", true);
								leon.SetActive(true);
								details.SetActive(false);
								buttonSellInDet.SetActive(false);

								for (int i = 0; i < 16; i++)
								{
									GameObject itemNull = NGUITools.AddChild(uiGrid, template_null);
									itemNull.SetActive(true);
									itemTemplates.Add(itemNull);
								}
							}

							// Asks the grid to lay out the newly spawned slots again.
							UIGrid grid = uiGrid.GetComponent<UIGrid>();
							grid.repositionNow = true;
						}
						else
						{
							// When some units are left, the matching index updates the list, the
							// selected amount and that slot's label, because item slots share
							// indexes with itemIDs.
							for (int i = 0; i < itemIDs.Count; i++)
							{
								if (itemIDs[i] == sellItemID)
								{
									itemAmounts[i] = count;
									currentItemAmount = itemAmounts[i];
									UILabel amount = GenericHelper.FindChildWidgetByName<UILabel>(itemTemplates[i], "Amount", true);
									amount.text = count.ToString();
									break;
								}
							}

							UISprite addSprite = buttonAddInDet.GetComponent<UISprite>();
							if (addSprite)
							{
								if (currentItemAmount == 0)
								{
									addSprite.SetGrey();
								}
								else
								{
									addSprite.SetNormal();
								}
							}

							itemAmountInDet.text = count.ToString();
							BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[sellItemID] = count;
						}
					}
					// The success tip appears for rt 0 even when the item is no longer in the bag.
					TipsBox.Create("成功卖出。", 2);
				}
				else
				{
					TipsBox.Create("卖出失败。", 2);
				}
			}
		}
	}

	/// <summary>
	/// The Use button only leaves for the role info screen; nothing is consumed here.
	/// </summary>
	private void OnUseBean(GameObject go)
	{
		StateMainCity.share.ToRoleInfo();
	}
}
