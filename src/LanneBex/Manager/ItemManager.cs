/*
 * Loads the item table and the item explanation table from two asset bundles under
 * GlobalInstance.Instance.BundlePath, and answers lookups by item number or list index. The first
 * access to Instance finds or creates the single component, and its Awake starts two coroutines.
 * LoadBundleItem parses rows into m_ItemList and then sets isLoadedCompleteItem.
 * LoadBundleItemExplain polls that flag before it builds the Korean and English explanation
 * dictionaries and name lists, and then SetItemName overwrites each item's name by list position.
 * Lookups made before loading finishes see an empty list and return null, zero or the None values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using LanneBex.Etc;
using LanneBex.Global;
using LanneBex.Item;

namespace LanneBex.Manager
{
	public class ItemManager : MonoBehaviour
	{
		#region INIT
		/// <summary>
		/// Items in the same row order as the item table, which SetItemName relies on to pair each
		/// entry with a localized name. Every lookup by number scans it linearly.
		/// </summary>
		private List<ItemStatus> m_ItemList = new List<ItemStatus>();
		
		/// <summary>
		/// Set to true by LoadBundleItem once its load attempt ends, whether or not the bundle
		/// loaded. LoadBundleItemExplain waits on it so that names are applied only after
		/// m_ItemList is filled.
		/// </summary>
		private bool isLoadedCompleteItem = false;

		/// <summary>
		/// Localized names in explanation table row order, filled by LoadItemExplain and read by
		/// index in SetItemName.
		/// </summary>
		private List<string> itemNameKoList = new List<string>();
		private List<string> itemNameEnList = new List<string>();
		
		/// <summary>
		/// Selects which name list LoadItemExplain appends to. Only Item_Ko is tested, so any other
		/// value fills the English list.
		/// </summary>
		private enum ItemLanguage
		{
			Item_Ko = 0,
			Item_En,
			ItemLanguage_Max
		};
		
		/// <summary>
		/// Explanation text keyed by the number in column 0 of the explanation table; each
		/// dictionary is replaced as a whole when that table loads.
		/// </summary>
		private Dictionary<int, string> m_ExplainDic_Ko = new Dictionary<int, string>();
		private Dictionary<int, string> m_ExplainDic_En = new Dictionary<int, string>();

		/// <summary>
		/// Guards the find-or-create step so that two threads reaching the first access together
		/// cannot create two managers.
		/// </summary>
		private static object _lock = new object();
		
		private static ItemManager _instance = null;
		public static ItemManager Instance {
			
			get {
				lock (_lock)
				{
					// 인스턴스가 없으면 씬에서 찾는다.
					if (_instance == null)
					{
						// Creating the component with AddComponent runs its Awake at once, so the
						// first access also starts both loading coroutines.
						_instance = FindObjectOfType(typeof(ItemManager)) as ItemManager;
						
						// 씬에 없으면 새로 만들어준다.
						if (_instance == null)
						{
							GameObject container = new GameObject("ItemManager");
							_instance = container.AddComponent<ItemManager>();
							
							//Application.LoadLevel 호출 시 파괴되지 않고 Scene간 공유
							DontDestroyOnLoad(container);
						}
					}
					
					return _instance;
				}
			}
		}
		#endregion

		#region INNER_METHOD
		/// <summary>
		/// Starts both loaders together. Their order does not matter, because the explanation
		/// loader polls isLoadedCompleteItem before doing any work.
		/// </summary>
		void Awake()
		{
			StartCoroutine(LoadBundleItem());
			StartCoroutine(LoadBundleItemExplain());

			DontDestroyOnLoad(this);
		}
		#endregion

		#region PUBLIC_METHOD
		// 리스트 갯수 리턴 함수
		public int GetCount()
		{
			return m_ItemList.Count;
		}

		// 아이템 이펙트 타입 체크 함수
		public EffectType GetEffectType(uint nItemNum)
		{
			// Returns the first entry with a matching number, or Effect_None when none matches or
			// nothing is loaded yet.
			for(int i=0; i<m_ItemList.Count; i++)
			{
				if(m_ItemList[i].ItemNum == nItemNum)
				{
					return m_ItemList[i].effectType;
				}
			}
			
			return EffectType.Effect_None;
		}

		// 아이템 장비 스타일 체크 함수
		public EquipStyle GetEquipStyle(uint nItemNum)
		{
			for(int i=0; i<m_ItemList.Count; i++)
			{
				if(m_ItemList[i].ItemNum == nItemNum)
				{
					return m_ItemList[i].equipStyle;
				}
			}
			
			return EquipStyle.Equip_None;
		}

		// 리스트 Index 체크 함수
		public ItemStatus GetItem(int nIndex)
		{
			// Only the upper bound is tested, so an index equal to Count or greater yields null.
			if (nIndex >= m_ItemList.Count)
			{
				return null;
			}

			return m_ItemList[nIndex];
		}

		// 아이템 넘버 체크 함수 (uint)
		public ItemStatus GetItem(uint itemNum)
		{
			for(int i=0; i<m_ItemList.Count; i++)
			{
				if(itemNum == m_ItemList[i].ItemNum)
				{
					return m_ItemList[i];
				}
			}
			
			return null;
		}
		
		// 아이템 넘버 체크 함수 (ENUM)
		public ItemStatus GetItem(Item.Item_Number itemNum)
		{
			// The enum value is cast to the same unsigned number stored in ItemNum, so this
			// matches GetItem(uint) for the same value.
			uint nNum = (uint)itemNum;

			for(int i=0; i<m_ItemList.Count; i++)
			{
				if(nNum == m_ItemList[i].ItemNum)
				{
					return m_ItemList[i];
				}
			}
			
			return null;
		}
		
		// 아이템 이름 체크 함수
		public string GetItemName(uint itemNum)
		{
			for(int i=0; i<m_ItemList.Count; i++)
			{
				if(itemNum == m_ItemList[i].ItemNum)
				{
					return m_ItemList[i].ItemName;
				}
			}
			
			return null;
		}
		
		// 리스트 인덱스 이용 아이템 넘버 체크 함수
		public uint GetItemNum(int nIndex)
		{
			// Returns 0 when the index is out of range, which is the same value an item numbered 0
			// would return.
			if (nIndex >= m_ItemList.Count)
			{
				return 0;
			}
			
			return m_ItemList[nIndex].ItemNum;
		}
		
		// 리스트 인덱스 이용 아이템 카테고리 체크 함수
		public EquipStyle GetSection(int nIndex)
		{
			return m_ItemList[nIndex].equipStyle;
		}
		
		// 아이템 넘버 이용 아이템 카테고리 체크 함수
		public EquipStyle GetSection(uint nItemNum)
		{
			for (int i = 0; i < m_ItemList.Count; ++i)
			{
				if (m_ItemList[i].ItemNum == nItemNum)
				{
					return m_ItemList[i].equipStyle;
				}
			}
			
			return EquipStyle.Equip_None;
		}

		// 아이템 아이콘 스프라이트 이름 체크 함수
		public string GetSpriteName(uint itemNum)
		{
			string strSpriteName = null;
			
			// Unlike GetItem, this loop does not stop at a match, so with duplicate item numbers
			// the last row's sprite name is returned; null when none matches.
			for(int i=0; i<m_ItemList.Count; i++)
			{
				if(itemNum == m_ItemList[i].ItemNum)
				{
					strSpriteName = m_ItemList[i].IconSpriteName;
				}
			}
			
			return strSpriteName;
		}
		
		// 소모 TP 리턴 함수
		public ushort GetUseTP(uint itemNum)
		{
			ushort nTP = 0;
			
			// As in GetSpriteName, the last matching row wins; 0 when none matches.
			for(int i=0; i<m_ItemList.Count; i++)
			{
				if(itemNum == m_ItemList[i].ItemNum)
				{
					nTP = m_ItemList[i].UseTP;
				}
			}
			
			return nTP;
		}

		// 아이템 설명 리턴 함수
		public string GetItemExplain(int itemNum)
		{
			// A Korean system language reads the Korean dictionary and any other language reads
			// the English one. A missing key returns the fixed error text rather than null.
			if (Application.systemLanguage == SystemLanguage.Korean)
			{
				if (m_ExplainDic_Ko.ContainsKey(itemNum))
				{
					return m_ExplainDic_Ko[itemNum];
				}
				return "Explain Error!";
			}
			else
			{
				if (m_ExplainDic_En.ContainsKey(itemNum))
				{
					return m_ExplainDic_En[itemNum];
				}
				return "Explain Error!";
			}
		}
		#endregion

		#region PRIVATE_METHOD
		// 아이템 엑셀파일 및 번들파일 읽기 함수
		private void LoadItem(TextAsset asset)
		{
			ExcelReader oldReader = new ExcelReader();
			
			//아이템 테이블
			if (!oldReader.LoadAsset(asset))
			{
				Debug.Log("No string info table");
				return;
			}
			
			// Data starts at row 3, and rows 0 to 2 are not read. Each row needs parseable values
			// in columns 0 to 41. A failed Parse throws and ends LoadBundleItem before
			// isLoadedCompleteItem is set, so LoadBundleItemExplain keeps waiting.
			for (int i = 3; i < oldReader.RowsCount; i++)
			{
				ItemStatus iTemp = new ItemStatus();

				// SetItemName later replaces this name with the localized name at the same list
				// position.
				iTemp.ItemName = oldReader.GetString(i, 0);
				iTemp.ItemNum = uint.Parse(oldReader.GetString(i, 1));
				// Enum cells hold the integer value. The cast does not check that the number is a
				// defined member.
				iTemp.equipStyle = (EquipStyle)(int.Parse(oldReader.GetString(i, 2)));
				iTemp.runStyle = (RunStyle)(int.Parse(oldReader.GetString(i, 3)));
				iTemp.effectType = (EffectType)(int.Parse(oldReader.GetString(i, 4)));
				iTemp.useStyle = (UseStyle)(int.Parse(oldReader.GetString(i, 5)));
				iTemp.processMode = (ProcessingMode)(int.Parse(oldReader.GetString(i, 6)));
				iTemp.UseTP = ushort.Parse(oldReader.GetString(i, 7));
				iTemp.ApplyRange = byte.Parse(oldReader.GetString(i, 8));
				iTemp.itemEffect.Attack = int.Parse(oldReader.GetString(i, 9));
				iTemp.itemEffect.AttackPercent = int.Parse(oldReader.GetString(i, 10));
				iTemp.itemEffect.Defense = int.Parse(oldReader.GetString(i, 11));
				iTemp.itemEffect.DefensePercent = int.Parse(oldReader.GetString(i, 12));
				iTemp.itemEffect.Damage = int.Parse(oldReader.GetString(i, 13));
				iTemp.itemEffect.DamagePercent = int.Parse(oldReader.GetString(i, 14));
				iTemp.CheckHP = int.Parse(oldReader.GetString(i, 15));
				iTemp.CheckTP = int.Parse(oldReader.GetString(i, 16));
				iTemp.HpUpDown = int.Parse(oldReader.GetString(i, 17));
				iTemp.TpUpDown = int.Parse(oldReader.GetString(i, 18));
				iTemp.itemEffect.ThrottleSpeed = sbyte.Parse(oldReader.GetString(i, 19));
				iTemp.itemEffect.YawSpeed = sbyte.Parse(oldReader.GetString(i, 20));
				iTemp.itemEffect.PitchSpeed = sbyte.Parse(oldReader.GetString(i, 21));
				iTemp.itemEffect.RollSpeed = sbyte.Parse(oldReader.GetString(i, 22));
				// Invariant culture makes a cell such as "0.5" parse the same way on devices whose
				// locale uses a comma as the decimal separator.
				iTemp.itemEffect.ThrottleSpeedRate = float.Parse(oldReader.GetString(i, 23), CultureInfo.InvariantCulture);
				iTemp.itemEffect.YawSpeedRate = float.Parse(oldReader.GetString(i, 24), CultureInfo.InvariantCulture);
				iTemp.itemEffect.PitchSpeedRate = float.Parse(oldReader.GetString(i, 25), CultureInfo.InvariantCulture);
				iTemp.itemEffect.RollSpeedRate = float.Parse(oldReader.GetString(i, 26), CultureInfo.InvariantCulture);

				// Flag columns are read as bytes here and turned into bools below: 0 becomes
				// false, and any other value, e.g. 2, becomes true.
				byte ThrottleLock = byte.Parse(oldReader.GetString(i, 27));
				byte YawLock = byte.Parse(oldReader.GetString(i, 28));
				byte PitchLock = byte.Parse(oldReader.GetString(i, 29));
				byte RollLock = byte.Parse(oldReader.GetString(i, 30));

				iTemp.itemEffect.ThrottleDirection = byte.Parse(oldReader.GetString(i, 31));
				iTemp.itemEffect.YawDirection = byte.Parse(oldReader.GetString(i, 32));
				iTemp.itemEffect.PitchDirection = byte.Parse(oldReader.GetString(i, 33));
				iTemp.itemEffect.RollDirection = byte.Parse(oldReader.GetString(i, 34));

				byte DisabledAttack = byte.Parse(oldReader.GetString(i, 35));
				byte Invincible = byte.Parse(oldReader.GetString(i, 36));
				byte ClearDebuff = byte.Parse(oldReader.GetString(i, 37));
				byte ChangeTeam = byte.Parse(oldReader.GetString(i, 38));

				iTemp.DurationTime = float.Parse(oldReader.GetString(i, 39), CultureInfo.InvariantCulture);
				iTemp.Cooltime = float.Parse(oldReader.GetString(i, 40), CultureInfo.InvariantCulture);
				iTemp.IconSpriteName = oldReader.GetString(i, 41);

				iTemp.itemEffect.ThrottleLock = ThrottleLock == 0 ? false : true;
				iTemp.itemEffect.YawLock = YawLock == 0 ? false : true;
				iTemp.itemEffect.PitchLock = PitchLock == 0 ? false : true;
				iTemp.itemEffect.RollLock = RollLock == 0 ? false : true;
				iTemp.itemEffect.DisabledAttack = DisabledAttack == 0 ? false : true;
				iTemp.itemEffect.Invincible = Invincible == 0 ? false : true;
				iTemp.ClearDebuff = ClearDebuff == 0 ? false : true;
				iTemp.itemEffect.ChangeTeam = ChangeTeam == 0 ? false : true;
				
				m_ItemList.Add(iTemp);
			}
		}
		
		IEnumerator LoadBundleItem()
		{
			isLoadedCompleteItem = false;
			
			// Polls every 0.1 s until GlobalInstance exists, because the bundle path comes from
			// it.
			while (GlobalInstance.Instance == null)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Item.unity3d");
			WWW wAsset = new WWW(stpath);
			
			TextAsset asset = null;
			
			yield return wAsset;
			
			if(wAsset.error == null)
			{
				// Instantiate copies the text asset so that Unload(false) can release the bundle
				// while the copy stays usable.
				asset = Instantiate(wAsset.assetBundle.mainAsset) as TextAsset;

				wAsset.assetBundle.Unload(false);
			}
			
			wAsset.Dispose();
			
			// When the download fails or the main asset is not a TextAsset, asset stays null and
			// the list stays empty, but the flag below is still set.
			if(asset != null)
			{
				LoadItem(asset);
				
				asset = null;
			}

			// Waits one frame before releasing the explanation loader.
			yield return 0;
			
			isLoadedCompleteItem = true;
		}
		
		//item_explain 안에 item_name이 있으므로 이것을 합침
		IEnumerator LoadBundleItemExplain()
		{
			//아이템을 로드하지 못한 상태에서 해당 Task가 동작하면 안된다!!
			while (!isLoadedCompleteItem)
			{
				// This wait also covers GlobalInstance being ready, since LoadBundleItem sets the
				// flag only after it has used the bundle path.
				yield return new WaitForSeconds(0.1f);
			}
			
			//****************** 아이템 설명 Bundle 로딩	 **************************
			string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Item_Explain.unity3d");
			
			WWW wAsset = new WWW(stpath);
			
			TextAsset asset = null;

			yield return wAsset;
			
			if(wAsset.error == null)
			{
				asset = Instantiate(wAsset.assetBundle.mainAsset) as TextAsset;
				
				wAsset.assetBundle.Unload(false);
			}
			
			wAsset.Dispose();
			
			if(asset != null)
			{
				//한국어 맵에 삽입
				m_ExplainDic_Ko = LoadItemExplain(asset, ItemLanguage.Item_Ko, 1, 1, 2);

				//영어 맵에 삽입
				m_ExplainDic_En = LoadItemExplain(asset, ItemLanguage.Item_En, 1, 3, 4);


				asset = null;

				// Must follow both LoadItemExplain calls, because it reads the name lists they
				// fill. It runs only when the explanation asset loaded.
				SetItemName();
			}

			yield return 0;
		}

		// 아이템 설명 테이블 읽기 함수
		private Dictionary<int, string> LoadItemExplain(TextAsset txtAsset, ItemLanguage ItemLang, int row, int colName, int colExplain)
		{
			ExcelReader oldReader = new ExcelReader();
			
			if (!oldReader.LoadAsset(txtAsset))
			{
				return null;
			}
			
			int key = 0;
			string value = null;
			
			Dictionary<int, string> tempDic = new Dictionary<int, string>();
			
			// The row argument is both the first data row and the loop counter; with 1, row 0 is
			// skipped. As called, Korean takes names from column 1 and text from column 2, and
			// English from columns 3 and 4.
			for (;row < oldReader.RowsCount; row++)
			{
				// Convert.ToInt32 throws on a non-numeric key and Add throws on a repeated key;
				// either one ends the coroutine before SetItemName runs.
				key = System.Convert.ToInt32(oldReader.GetString(row, 0));
				value = oldReader.GetString(row, colExplain);

				//설명 추가
				tempDic.Add(key, value);
				
				//이름 컨테이너에 추가
				string itemName = oldReader.GetString(row, colName);
				
				if (ItemLang == ItemLanguage.Item_Ko)
				{
					itemNameKoList.Add(itemName);
				}
				else
				{
					itemNameEnList.Add(itemName);
				}
			}
			
			return tempDic;
		}

		// 리스트에 아이템 이름 삽입 함수
		private void SetItemName()
		{
			// Pairs by position: item entry i takes name i, so explanation rows must follow item
			// rows in the same order and be at least as many. For example, item table row 3 pairs
			// with explanation row 1. A shorter name list throws.
			if (Application.systemLanguage == SystemLanguage.Korean)
			{
				for (int i = 0; i < m_ItemList.Count; i++)
				{
					m_ItemList[i].ItemName = itemNameKoList[i];
				}
			}
			else
			{
				for (int i = 0; i < m_ItemList.Count; i++)
				{
					m_ItemList[i].ItemName = itemNameEnList[i];
				}
			}
		}
		#endregion
	}
}
