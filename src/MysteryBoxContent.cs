using System;
using System.Collections.Generic;
using Game;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Message box listing what a mystery box may hold, with the box's own actions: Open for a box the
/// player has, and Buy for a box on sale (and for its discounted multi-box, when there is one). A
/// bought box is offered for opening; once the box is opened the message box closes and the caller's
/// action runs; the dropped items arrive as notifications.
/// </summary>
public class MysteryBoxContent : MonoBehaviour
{
	private const string PREFAB_PATH = "Prefabs/Elements/MysteryBoxContent";

	public HorizontalScrollList ElementsList;
	/// <summary>
	/// Card (PVPItemCard) made for each item the box may hold.
	/// </summary>
	public GameObject ElementPrefab;

	public GameObject OpenObject;
	public ButtonHelper ButtonOpen;

	public GameObject BuyObject;
	public ButtonHelper ButtonBuy;
	public PricePlate BuyPrice;

	public GameObject BuySaleObject;
	public ButtonHelper ButtonBuySale;
	public PricePlate BuySalePrice;
	public UILabel BuySaleDescription;

	private MessageBox _ownMBox;
	private Action _afterUse = () => { };

	/// <summary>
	/// For a box in the player's inventory: its contents and an Open button.
	/// </summary>
	public static void ShowForOpenMysteryBox(MysteryBoxRef box, Action afterUse)
	{
		MessageBox mBox;
		MysteryBoxContent content = Create(box, out mBox);
		content.InitForOpen(box, afterUse, mBox);
		UIMessages.AddMessageBoxOnTopOfStack(mBox);
	}

	/// <summary>
	/// For a box on sale: the single box's contents and Buy buttons.
	/// </summary>
	public static void ShowForPurchaseMysteryBox(MysteryBoxSaleRef sale, Action afterUse)
	{
		MessageBox mBox;
		MysteryBoxContent content = Create(sale.singleBox, out mBox);
		content.InitForPurchase(sale, afterUse, mBox);
		UIMessages.AddMessageBoxOnTopOfStack(mBox);
	}

	private static MysteryBoxContent Create(MysteryBoxRef box, out MessageBox mBox)
	{
		mBox = MessageBox.Create(string.Empty, box.name, 1600.0f, 1000.0f);
		GameObject go = mBox.AddPrefabFromResources(PREFAB_PATH);
		return go.GetComponent<MysteryBoxContent>();
	}

	private void InitForOpen(MysteryBoxRef box, Action afterUse, MessageBox ownMBox)
	{
		Init(box, afterUse, ownMBox);

		int count = 0;
		Env.play.info.GetInventoryByQuantity().TryGetValue(box, out count);

		SetActive(OpenObject, count > 0);
		SetActive(BuyObject, false);
		SetActive(BuySaleObject, false);

		ButtonOpen.SetFlowType(UIElement.PVP_ButtonMysteryboxOpen);
		ButtonOpen.SetOnClickDelegate(() => DoOpen(box));
	}

	private void InitForPurchase(MysteryBoxSaleRef sale, Action afterUse, MessageBox ownMBox)
	{
		InitForOpen(sale.singleBox, afterUse, ownMBox);

		SetActive(BuyObject, true);
		InitPrice(BuyPrice, sale.singleBox);
		ButtonBuy.SetOnClickDelegate(() => TryToBuy(sale.singleBox));

		SetActive(BuySaleObject, null != sale.saleBox);
		if (null != sale.saleBox)
		{
			InitPrice(BuySalePrice, sale.saleBox);
			// Bracketed hex codes are NGUI colour tags.
			string text = Strings.GetParticularString("Mysterybox screen", "[AAAAAA] Open [FFFFFF]{0} boxes");
			BuySaleDescription.text = string.Format(text, sale.saleBox.keysCount);
			ButtonBuySale.SetOnClickDelegate(() => TryToBuy(sale.saleBox));
		}
	}

	private void Init(MysteryBoxRef box, Action afterUse, MessageBox ownMBox)
	{
		_ownMBox = ownMBox;
		_afterUse = afterUse ?? (() => { });
		FillList(box);
	}

	private void FillList(MysteryBoxRef box)
	{
		ElementsList.Clear();
		List<PackageItemRef> contents = Env.play.info.GetPrizeContent(box);
		for (int i = 0; i < contents.Count; ++i)
		{
			AddElement(contents[i]);
		}
	}

	private void AddElement(PackageItemRef packageItem)
	{
		GameObject go = Instantiate(ElementPrefab) as GameObject;
		PVPItemCard card = go.GetComponent<PVPItemCard>();

		if (packageItem.item is MysteryBoxRef)
		{
			card.InitForMysteryBox(packageItem.item as MysteryBoxRef, false, false);
		}
		else
		{
			// The card shows how many of the item the box gives, not how many the player has.
			card.InitForInventoryItem(packageItem.item, PVPItemCard_InventoryItem.UseFlow.View, null, null, packageItem.quantity);
		}

		ElementsList.AddElement(go, card.GetCardWidth());
		ElementsList.AddTouchEventListener(card.GetEventListener());
	}

	/// <summary>
	/// A box with a hard-currency price sells for hard currency, otherwise for soft currency.
	/// </summary>
	private static void InitPrice(PricePlate price, MysteryBoxRef box)
	{
		price.ValType = (0 != box.price_HC) ? PricePlate.ValueType.HC : PricePlate.ValueType.SC;
		price.Init(box);
	}

	/// <summary>
	/// The Open button goes away at once so the box is not opened twice while the answer is awaited.
	/// </summary>
	private void DoOpen(MysteryBoxRef box)
	{
		SetActive(OpenObject, false);
		Env.play.OpenMysteryBox(box, () =>
		{
			_ownMBox.Close();
			_afterUse();
			// The PvP tutorial's box step moves on once its box is opened.
			UI_HandleBikeBoostPurchase handler = Env.play.GetExclusion<UI_HandleBikeBoostPurchase>();
			if (null != handler)
				handler.onPurchase(box);
		});
	}

	/// <summary>
	/// Asks the bank for money first when needed, then for confirmation.
	/// </summary>
	private void TryToBuy(MysteryBoxRef box)
	{
		bool isHC = 0 != box.price_HC;
		Purchase purchase = isHC ? Purchase.InstantByHC : Purchase.DurableBySC;

		if (BankDialog.CreateDialogIfNeedForPurchasing(box, purchase, null))
			return;

		UIMessages.CreateConfirmationQuestionMessage(
			Strings.GetParticularString("Mysterybox purchase confirmation question text", "DO YOU REALLY WANT PURCHASE MYSTERYBOX FOR"),
			Strings.GetParticularString("Mysterybox purchase confirmation question caption", "CONFIRM PURCHASE MYSTERYBOX CAPTION"),
			UIUtils.GetFinalItemPrice(box, isHC),
			isHC,
			() => DoBuy(box, purchase),
			null);
	}

	/// <summary>
	/// The bought box is the player's now, so the message box turns to its Open button.
	/// </summary>
	private void DoBuy(MysteryBoxRef box, Purchase purchase)
	{
		Env.play.PurchaseMysteryBox(box, purchase);
		InitForOpen(box, _afterUse, _ownMBox);
	}

	private static void SetActive(GameObject go, bool active)
	{
		if (null != go && go.activeSelf != active)
			go.SetActive(active);
	}
}
