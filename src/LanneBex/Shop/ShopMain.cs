/*
 * Runs the shop screen. Start wires the network callbacks, loads the shop-item prefab bundle and
 * then the shop text bundle, and shows the item tab. Picking an entry fills the detail panel and
 * the product number, the buy popup asks for confirmation, and ButtonBuyItem sends a purchase
 * request while a loading bar blocks input. ReceiveDone then routes the server reply by command to
 * the gold or item result handler, and gold tiers one to four each go through a confirmation popup
 * before their request. uiCamera comes only from SetUICamera, and the popups, the loading bar and
 * the menu and close buttons all use it.
 */
using UnityEngine;
using System.Collections;
using LanneBex.Global;
using Lorvovan.Menu;
using LanneBex.Shop;
using Network;
using LanneBex.Etc;
using LanneBex.Item;
using LanneBex.Manager;
using LanneBex.Security;
using Core.Lorvovan.Protocol;
using static Network.DorreniaPacket;

using System;


namespace LanneBex.Shop
{
	public class ShopMain : MonoBehaviour
	{
		/// <summary>
		/// These values are used only by EnableDPorItem to choose which list is active.
		/// </summary>
		private enum ShopTab
		{
			Tab_DP = 0,
			Tab_Item = 1,
		}

		public Action destoryAction = null;

		public GameObject m_GoldList;
		public GameObject m_ItemList;
		public Transform scrollViewTrans;
		public Transform itemListGridTrans;
		public GameObject m_TabDP_On;
		public GameObject m_TabDP_Off;
		public GameObject m_TabItem_On;
		public GameObject m_TabItem_Off;
		public GameObject buttonBuyPopup;
		public GameObject buyPopup;
		public UILabel[] paidDPLabel;
		public UILabel itemNameLabel;
		public UILabel itemTPLabel;
		public UILabel itemDPLabel;
		public UILabel explainLabel;
		public UISprite buyPopupItemIcon;
		public UISprite buyPopupText;
		public UILabel buyPopupPriceLabel;
		public int maxLoadAssetCount;

		private UICamera uiCamera;

		private GameObject[] itemObject;
		private GameObject m_LoadingBar;

		private LoadSceneManager sceneManager;
		private QuickMenu quickMenu;
		private ShopItem[] shopItem;

		private UIPanel m_ItemListPanel;
		private UIScrollView m_ItemListScroll;

		private StringManager textManager;

		/// <summary>
		/// Horizontal spacing of grid entries: entry i sits at x = i × 250.
		/// </summary>
		private float itemGap = 250.0f;
		private float defaultItemCount = 5.0f;
		private uint m_BuyProductNum;
		/// <summary>
		/// Index into shopItem of the current selection. It starts at 0, and SelectItemAction
		/// treats -1 as no selection.
		/// </summary>
		private int selectItemListIndex;

		/// <summary>
		/// Gold tier 1 to 4 chosen by BuyGoldOne to BuyGoldFour. It is sent as is, and minus one
		/// when looking up the price.
		/// </summary>
		private byte bSelectDpNum;
		

		private void Start()
		{
			if (GlobalInstance.Instance.IsLogin == true)
			{
				// The reply and error callbacks are registered only when logged in, so otherwise
				// ReceiveDone and ErrorDone aren't wired here.
				NetworkManager.instance.SetDoneDelegate(new NetworkManager.DoneDele(ReceiveDone),new NetworkManager.DoneDele(ErrorDone));	
			}
			
			sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();
			textManager = this.GetComponent<StringManager>();

			m_ItemListPanel = scrollViewTrans.GetComponent<UIPanel>();
			m_ItemListScroll = scrollViewTrans.GetComponent<UIScrollView>();
			
			StartCoroutine(LoadSceneBundle());
			EnableItemTab();
			EnableDPorItem(ShopTab.Tab_Item);

			// Expects at least four paidDPLabel entries, one per paid DP tier 0 to 3.
			for (int i=0; i<4; ++i)
			{
				paidDPLabel[i].text = ShopManager.instance.GetPaidDP(i).ToString();
			}
			
		}

		public void ButtonMenu()
		{
			// Restricting the camera to the Loading layer blocks further taps while the scene
			// changes.
			uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");

			// The shop data object is destroyed and its static reference cleared before leaving.
			Destroy(ShopManager.instance);
			ShopManager.instance = null;

			sceneManager.MoveScene("MainMenu");
		}

		public void ButtonBuyCancel()
		{
			buyPopup.SetActive(false);
			// Undoes the Inventory mask set in ButtonBuyPopup.
			GlobalInstance.Instance.RollBackEventMask(uiCamera);
		}

		public void ButtonBuyItem()
		{
			GlobalInstance.Instance.RollBackEventMask(uiCamera);

			buyPopup.SetActive(false);

			// Request payload: the command, the product number found in SelectItemAction, and a
			// zero byte.
			NetworkManager.instance.KeepConnect(new object[] 
			                              {
				CS_Packet.PCS_ITEM_BUY_NEW,
				m_BuyProductNum
				,(byte)0
			});

			CreateLoadingBar();
		}

		public void ButtonBuyPopup()
		{
			buyPopup.SetActive(true);

			// The icon comes from the selected list index, while the purchase uses
			// m_BuyProductNum, which was set at selection.
			buyPopupItemIcon.spriteName= ItemManager.Instance.GetSpriteName(ShopManager.instance.GetItemNum(selectItemListIndex));
			buyPopupPriceLabel.text = "F R E E";
			
			// Limits input to the Inventory layer while the popup is open.
			GlobalInstance.Instance.ChangeEventMask(uiCamera, "Inventory");
		}

		public void ButtonClose()
		{
			this.GetComponent<Animation>().Play("Shop_close");
			uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
		}

		public void BuyGoldOne()
		{
			bSelectDpNum = 1;

			// The price lookup is zero-based, so tier 1 reads index 0.
			string sbuf = string.Format(PopupManager.instance.GetMessage((int)PopupMessage.WouldBuyGold), 
				                            ShopManager.instance.GetDPItemPurchaseCash(bSelectDpNum - 1));
			PopupManager.instance.CreatePopup(sbuf, 
			                                  PopupMessage.WouldBuyGold, 
			                                  uiCamera, this.transform, null
			                                  , this.BuyGoldAction, null);
		}

		public void BuyGoldTwo()
		{
			bSelectDpNum = 2;

			string sbuf = string.Format(PopupManager.instance.GetMessage((int)PopupMessage.WouldBuyGold), 
				                            ShopManager.instance.GetDPItemPurchaseCash(bSelectDpNum - 1));
			PopupManager.instance.CreatePopup(sbuf, PopupMessage.WouldBuyGold, uiCamera, this.transform, null, this.BuyGoldAction, null);
		}

		public void BuyGoldThree()
		{
			bSelectDpNum = 3;

			string sbuf = string.Format(PopupManager.instance.GetMessage((int)PopupMessage.WouldBuyGold), 
				                            ShopManager.instance.GetDPItemPurchaseCash(bSelectDpNum - 1));
			PopupManager.instance.CreatePopup(sbuf, PopupMessage.WouldBuyGold, uiCamera, this.transform, null, this.BuyGoldAction, null);
		}

		public void BuyGoldFour()
		{
			bSelectDpNum = 4;

			string sbuf = string.Format(PopupManager.instance.GetMessage((int)PopupMessage.WouldBuyGold), 
				                            ShopManager.instance.GetDPItemPurchaseCash(bSelectDpNum - 1));
			PopupManager.instance.CreatePopup(sbuf, PopupMessage.WouldBuyGold, uiCamera, this.transform, null, this.BuyGoldAction, null);
		}

		private void BuyGoldReceiveDone()
		{
			DestroyLoadingBar();

			// Only result 1 counts as success; 2 and every other value show BuyFail.
			if (NetworkManager.instance.m_nResult == 1)	//	성공
			{				
				PopupManager.instance.CreatePopup(PopupMessage.BuySuccess, uiCamera, this.transform, null,null,null);
			}
			else if (NetworkManager.instance.m_nResult == 2)	//	실패
			{							
				PopupManager.instance.CreatePopup(PopupMessage.BuyFail, uiCamera, this.transform, null,null,null);
			}
			else		//	알수없는 에러
			{
				PopupManager.instance.CreatePopup(PopupMessage.BuyFail, uiCamera, this.transform, null,null,null);
			}
		}
		
		private void BuyGoldAction()
		{
			CreateLoadingBar();


			// Sends the tier number itself, 1 to 4, not the zero-based price index.
			NetworkManager.instance.KeepConnect(new object[] 
			                              {
				CS_Packet.PCS_SALE_DRON_POINT,
				bSelectDpNum,
			});
		}	

		private void BuyItemReceiveDone()
		{
			DestroyLoadingBar();

			if (NetworkManager.instance.m_nResult == 1)	//	성공
			{
				// On success the purchase is recorded locally, the buy button is hidden and the
				// selected entry is switched to owned.
				SecurityPlayerPrefs.Instance.SaveBuyItem();
				PopupManager.instance.CreatePopup(PopupMessage.BuySuccess, uiCamera, this.transform, null, null, null);
				this.buttonBuyPopup.SetActive(false);
				this.shopItem[selectItemListIndex].SetOwn(true);
			}
			else if (NetworkManager.instance.m_nResult == 2)	//	실패
			{
				PopupManager.instance.CreatePopup(PopupMessage.BuyFail, uiCamera, this.transform, null,null,null);
			}
			else if (NetworkManager.instance.m_nResult == 4 || NetworkManager.instance.m_nResult == 5)
			{
				PopupManager.instance.CreatePopup(PopupMessage.BuyFail, uiCamera, this.transform, null,null,null);
			}
			else		//	알수없는 에러
			{
				PopupManager.instance.CreatePopup(PopupMessage.BuyFail, uiCamera, this.transform, null,null,null);
			}

			
		}

   
		private void PairingFailAction()
		{
			DestroyLoadingBar();
			
			PopupManager.instance.CreatePopup(PopupMessage.Pairing_Fail, uiCamera, this.transform,null,null,null);
		}
		
		public void CreateLoadingBar()
		{
			// At most one loading bar exists. A second call while one is shown does nothing, and
			// it also leaves the event mask alone.
			if (m_LoadingBar != null)
			{
				return ;
			}
			
			
			m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar")) as GameObject;
			// Input is limited to the Loading layer until DestroyLoadingBar rolls it back.
			GlobalInstance.Instance.ChangeEventMask(this.uiCamera, "Loading");
			m_LoadingBar.transform.parent = this.transform;
			m_LoadingBar.transform.localScale = new Vector3(1, 1, 1);
			m_LoadingBar.transform.localPosition = new Vector3(0, 0, -700);
		}
		
		private void DestroyLoadingBar()
		{
			// The mask is rolled back only when a bar was showing, which pairs it with the change
			// made in CreateLoadingBar.
			if (m_LoadingBar != null)
			{
				Destroy(m_LoadingBar);
				m_LoadingBar = null;
				GlobalInstance.Instance.RollBackEventMask(this.uiCamera);
				
			}
		}

		private void EnableDPorItem( ShopTab selectTab )
		{
			if (selectTab == ShopTab.Tab_DP)
			{
				m_GoldList.SetActive(true);
				m_ItemList.SetActive(false);
				return ;
			}
			
			m_ItemList.SetActive(true);
			m_GoldList.SetActive(false);
		}

		private void EnableDPTab()
		{
			m_TabDP_On.SetActive(true);
			m_TabDP_Off.SetActive(false);
			
			m_TabItem_On.SetActive(false);
			m_TabItem_Off.SetActive(true);
		}
		
		private void EnableItemTab()
		{
			m_TabItem_On.SetActive(true);
			m_TabItem_Off.SetActive(false);
			
			m_TabDP_On.SetActive(false);
			m_TabDP_Off.SetActive(true);
		}

		public void EndCloseAni()
		{
			// Runs destoryAction at most once; it is cleared after the call, so a repeated
			// EndCloseAni call does nothing.
			if (this.destoryAction != null)
			{
				this.destoryAction();
				this.destoryAction = null;
			}
			
		}

		public void ErrorDone()
		{
			if (m_LoadingBar != null)
			{
				Destroy(m_LoadingBar);
				m_LoadingBar = null;
			}
			
			// A failed shop-list request offers an OK that clears the event mask and returns to
			// the main menu; any other failure shows BuyFail.
			if (NetworkManager.instance.m_CurrentCommand == CS_Packet.PCS_SHOP_ITEM)
			{
				PopupManager.instance.CreatePopup(PopupMessage.FailedToGetProduct, uiCamera, this.transform, this.PopupOKFailedProduct);
				return;
				
			}

			PopupManager.instance.CreatePopup(PopupMessage.BuyFail, uiCamera, this.transform,null,null,null);
			
		}
		
		private State GetStateData(byte[] data)
		{
			if(data == null)
			{
				return null;
			}
			
			// The first byte is a type tag, so data needs at least one byte. For example, a 5-byte
			// array tagged State gives State.parse a 4-byte payload.
			DataType cmd = (DataType)data[0];
			
			if (cmd != DataType.State)
			{
				return null;
			}
			
			byte[] temp = new byte[data.Length-1];
			
			Array.ConstrainedCopy(data, 1, temp,0, data.Length-1);
			
			return State.parse(temp);			
		}
		
		private IEnumerator LoadSceneBundle()
		{
			string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "ShopItem.unity3d");
			WWW wItem = new WWW(stpath);
			// Yielding the WWW waits for the download to finish before error is checked.
			yield return wItem;
			
			if (wItem.error == null)
			{
				int itemSize = ShopManager.instance.GetItemCount();
				// With no items the arrays stay null and the loop doesn't run.
				if ( itemSize > 0)
				{
					this.itemObject = new GameObject[itemSize];
					this.shopItem = new ShopItem[itemSize];
				}
				
				for (int i=0; i<itemSize; ++i)
				{
					// Each entry is a fresh instance of the bundle's main asset; for example, the
					// fourth (i = 3) is placed at x = 750 on the grid.
					this.itemObject[i] = Instantiate(wItem.assetBundle.mainAsset) as GameObject;
					this.shopItem[i] = this.itemObject[i].GetComponent<ShopItem>();
					this.shopItem[i].SetTextManagerOwnedIcon(this.textManager);
					this.shopItem[i].selectAction = this.SelectItemAction;
					this.shopItem[i].SetInfo(ShopManager.instance.GetItemEquipStyle(i), 
					                                          ShopManager.instance.GetItemNum(i), 
					                                          ShopManager.instance.GetItemPurchaseDP(i), 
					                                          i);

					Vector3 pos = new Vector3( i * this.itemGap, 0, 0);

					this.SetGridTransform(this.shopItem[i].transform, pos);
				}

				// Unload(false) frees the bundle but keeps the instances already made from it.
				wItem.assetBundle.Unload(false);
				
			}
			wItem.Dispose();
			wItem = null;

			// Waits one frame before the second download.
			yield return 0;

			stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Shop.unity3d");
			wItem = new WWW(stpath);
			yield return wItem;

			if (wItem.error == null)
			{
				TextAsset textAsset = Instantiate(wItem.assetBundle.mainAsset) as TextAsset;
				wItem.assetBundle.Unload(false);
				// The shop text table goes to the StringManager that the owned badges were pointed
				// at earlier.
				this.textManager.SetTextAsset( textAsset );
			}
			wItem.Dispose();
		}

		private void PopupOKFailedProduct()
		{
			GlobalInstance.Instance.ClearEventMask();
			this.sceneManager.MoveScene("MainMenu");
		}
		
		private void LorvovanScan()
		{
			CreateLoadingBar();
		}
		
		public void ReceiveDone()
		{
			// Replies whose command isn't listed here are ignored.
			switch (NetworkManager.instance.m_ResultCommand)
			{
				case SC_Packet.PSC_SALE_DRON_POINT:
					this.BuyGoldReceiveDone();
					break;
					
				case SC_Packet.PSC_SHOP_ITEM:
					// The shop item list reply is handed to ShopManager to load.
					ShopManager.instance.LoadShopFile();
					break;

				case SC_Packet.PSC_ITEM_BUY_NEW:
					this.BuyItemReceiveDone();
					break;
					
			}
			
		}
		
		private void SearchFailAction()
		{
			DestroyLoadingBar();
			
			PopupManager.instance.CreatePopup(PopupMessage.NoSearchLanneBex, uiCamera, this.transform, null, null, null);
		}

		private void SelectItemAction(int index, ushort itemIndex, bool isEnabledBuy )
		{
			// Clears the previous highlight before recording the new index.
			if (this.selectItemListIndex != -1)
			{
				this.shopItem[this.selectItemListIndex].DisabledIcon();
			}

			this.selectItemListIndex = index;

			// Linear search by item number. The first match gives the product number, and with no
			// match m_BuyProductNum keeps its earlier value.
			for (int i=0; i<ShopManager.instance.GetItemCount(); ++i)
			{
				if (ShopManager.instance.GetItemNum(i) == itemIndex)
				{
					this.m_BuyProductNum = ShopManager.instance.GetProductNum(i);
					break;
				}
			}

			this.itemNameLabel.text = ItemManager.Instance.GetItemName(itemIndex);
			this.itemTPLabel.text = ItemManager.Instance.GetUseTP(itemIndex).ToString();

			this.explainLabel.text = ItemManager.Instance.GetItemExplain(itemIndex);

			// The flag comes from ShopItem's owned state, so the buy button shows only for items
			// not yet owned.
			if (isEnabledBuy == false)
			{
				this.buttonBuyPopup.SetActive(true);
				this.itemDPLabel.text = "FREE";
			}
			else
			{
				this.buttonBuyPopup.SetActive(false);
			}


		}

		/// <summary>
		/// Places an entry under the grid with unit scale at the given local position.
		/// </summary>
		private void SetGridTransform(Transform trans, Vector3 pos)
		{
			trans.parent = this.itemListGridTrans.transform;
			trans.localScale = new Vector3(1, 1, 1);
			trans.localPosition = pos;
		}
		
		public void SetQuickMenu(QuickMenu _quickMenu)
		{
			this.quickMenu = _quickMenu;
		}
		
		private void SetTransform(Transform trans)
		{
			trans.parent = this.transform;
			trans.localScale = new Vector3(1, 1, 1);
			trans.localPosition = Vector3.zero;			
		}
		
		/// <summary>
		/// Reparents srcTr under desTr at x = vx with unit scale.
		/// </summary>
		private void SetTransformItem(Transform desTr, Transform srcTr, float vx)
		{
			srcTr.transform.parent = desTr;
			srcTr.transform.localScale = new Vector3(1, 1, 1);
			srcTr.transform.localPosition = new Vector3(vx, 0, 0);			
		}
		
		public void SetUICamera(UICamera _camera)
		{
			this.uiCamera = _camera;
		}

		public void TabDP()
		{
			// The DP tab shows a coming-soon popup instead of switching lists.
			PopupManager.instance.CreatePopup(PopupMessage.ComingSoon, this.uiCamera, this.transform, null);
			
		}

		public void TabItem()
		{
			EnableItemTab();
			EnableDPorItem(ShopTab.Tab_Item);
		}

		private IEnumerator WaitLoadScene()
		{
			bool isWait = true;
			// Polls every 0.1 s until both the scene and ShopManager report that loading is done,
			// then shows the DP tab.
			while (isWait)
			{
				yield return new WaitForSeconds(0.1f);
				if (GlobalInstance.Instance.IsSceneLoadComplete == true
				&& ShopManager.instance.IsLoadComplete() == true)
				{
					isWait = false;
				}
			}
			
			this.m_ItemListPanel = scrollViewTrans.GetComponent<UIPanel>();
			this.m_ItemListScroll = scrollViewTrans.GetComponent<UIScrollView>();
			
			this.EnableDPTab();
			this.EnableDPorItem(ShopTab.Tab_DP);
		}

		private void	TestChargeItem()
		{
		}
	}
}
