/*
 * Holds the shop catalogue and the in-app purchase price table for the rest of the game. Awake
 * starts a coroutine that waits for GlobalInstance and then loads a bundled spreadsheet into
 * buyInfoList. LoadShopFile separately reads a binary product file from the bundle path into
 * productList, keeping only products whose number is in SecurityPlayerPrefs' shop item list. The
 * getters read those lists by position or by item number. IsLoadComplete reports only on the
 * product file read.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

using LanneBex.Global;
using LanneBex.Etc;
using LanneBex.Security;
using LanneBex.Item;

namespace LanneBex.Manager
{
    public class ShopManager : MonoBehaviour
    {
        private const int m_PriceCount = 4;
        /// <summary>
        /// This is the size of one product record: a 32-byte name, two 2-byte numbers, two single
        /// bytes and a 2-byte price, so 32 + 2 + 2 + 1 + 1 + 2 = 40.
        /// </summary>
        private const int readProductSize = 40;
        /// <summary>
        /// The name field holds UTF-16 text, so it fits up to 16 characters, padded with zero bytes
        /// that are trimmed off.
        /// </summary>
        private const int productNameSize = 32;

        /// <summary>
        /// One row of the billing table, holding the cash price, the D.P amount and the PID string,
        /// as read by ReadAssetBilling.
        /// </summary>
        public class BuyInfo
        {
            public uint cash;
            public uint dp;
            public string PID;

            public BuyInfo()
            {
            }
        }

        public class Product
        {
            public string name;
            public string explain;
            public ushort productNum;
            public ushort itemIndex;
            public ushort price;
            public EquipStyle equipStyle;
            public byte saleStatus;

            public Product()
            {
            }
        }

        /// <summary>
        /// Every field starts at zero.
        /// </summary>
        public class BuyResult
        {
            public SecurityUInt32 itemDBNum;
            public SecurityUInt32 itemNum;
            public SecurityUInt32 productNum;
            public SecurityUInt32 dp;
            public SecurityUInt32 money;
            public SecurityUInt32 period;
            public SecurityByte useTimeNum;

            public BuyResult()
            {
                itemDBNum = new SecurityUInt32(0);
                itemNum = new SecurityUInt32(0);
                productNum = new SecurityUInt32(0);
                dp = new SecurityUInt32(0);
                money = new SecurityUInt32(0);
                period = new SecurityUInt32(0);
                useTimeNum = new SecurityByte(0);
            }
        }

        public static ShopManager instance;


        public List<BuyInfo> buyInfoList;
        List<Product> productList;
        public BuyResult m_BuyResult;

        private bool isLoadComplete = false;


        /// <summary>
        /// The first instance becomes the shared one, creates the lists and starts loading the
        /// billing table. A later instance leaves its lists null.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                isLoadComplete = false;

                productList = new List<Product>();
                buyInfoList = new List<BuyInfo>();
                m_BuyResult = new BuyResult();

                StartCoroutine(LoadBundleTextAsset());
                DontDestroyOnLoad(this);

            }
        }

        /// <summary>
        /// byte를 변환
        /// </summary>
        void BytesToProductInfo(byte[] tData, int fileCount)
        {
            // Parses one 40-byte record, reading the numbers with BitConverter in the machine's
            // byte order. The name is at 0–31, the product number at 32, the item index at 34, the
            // equip style at 36, the sale status at 37 and the price at 38.
            Product product = new Product();

            int count = 0;

            // 상품 이름
            byte[] productName = new byte[productNameSize];
            Array.Copy(tData, 0, productName, 0, productName.Length);
            product.name = System.Text.Encoding.Unicode.GetString(productName).Trim('\0');
            count += productNameSize;

            // 상품 번호
            product.productNum = BitConverter.ToUInt16(tData, count);
            count += 2;

            // 아이템 번호
            product.itemIndex = BitConverter.ToUInt16(tData, count);
            count += 2;

            // 장착 부위
            product.equipStyle = (EquipStyle)tData[count];
            count++;

            // 판매 상태
            product.saleStatus = tData[count];
            count++;

            // 가격 : D.P
            product.price = BitConverter.ToUInt16(tData, count);
            count += 2;

            // 설명
            product.explain = ItemManager.Instance.GetItemExplain(product.itemIndex);

            // A product is kept only when its number appears in the player's shop item number
            // list; otherwise the parsed record is dropped. Positions in productList can therefore
            // differ from record positions in the file.
            for (int i = 0; i < SecurityPlayerPrefs.Instance.shopItemNumList.Count; i++)
            {
                if (SecurityPlayerPrefs.Instance.shopItemNumList[i].Value == product.productNum)
                {
                    productList.Add(product);
                    break;
                }
            }
        }

        /// <summary>
        /// list에 있는 In-app 구매 아이템 가격(D.P)을 반환
        /// </summary>
        public uint GetPaidDP(int listIndex)
        {
            uint DP = 0;

            // A listIndex at or past the end gives 0, and GetDPItemPurchaseCash uses the same
            // check.
            if (buyInfoList.Count > 0 && listIndex < buyInfoList.Count)
            {
                DP = buyInfoList[listIndex].dp;
            }

            return DP;
        }

        /// <summary>
        /// list에 있는 In-app 구매 아이템 가격(캐쉬)을 반환
        /// </summary>
        public uint GetDPItemPurchaseCash(int listIndex)
        {
            uint cash = 0;

            if (buyInfoList.Count > 0 && listIndex < buyInfoList.Count)
            {
                cash = buyInfoList[listIndex].cash;
            }

            return cash;
        }

        public int GetItemCount()
        {
            return productList.Count;
        }

        /// <summary>
        /// list에서 해당 장착 부분을 반환
        /// </summary>
        public EquipStyle GetItemEquipStyle(int productIndex)
        {
            // An index outside 0..Count-1 returns Equip_None, and the next two getters return 0 in
            // the same case.
            if (productList.Count < 1 || productIndex < 0 || productIndex >= productList.Count)
            {
                return EquipStyle.Equip_None;
            }

            return productList[productIndex].equipStyle;
        }

        /// <summary>
        /// list에서 itemNum을 반환
        /// </summary>
        public ushort GetItemNum(int productIndex)
        {
            if (productList.Count < 1 || productIndex < 0 || productIndex >= productList.Count)
            {
                return 0;
            }

            return productList[productIndex].itemIndex;
        }

        /// <summary>
        /// list에서 아이템 가격(D.P)을 반환
        /// </summary>
        public ushort GetItemPurchaseDP(int productIndex)
        {
            if (productList.Count < 1 || productIndex < 0 || productIndex >= productList.Count)
            {
                return 0;
            }

            return productList[productIndex].price;
        }

        /// <summary>
        /// 리스트 index에 해당하는 상품 번호 반환
        /// </summary>
        public ushort GetProductNum(int productIndex)
        {
            // Unlike the other getters, this one checks only that the list is non-empty, so
            // callers must pass an index inside the list.
            ushort productNum = 0;
            if (productList.Count > 0)
            {
                productNum = productList[productIndex].productNum;
            }
            return productNum;
        }

        /// <summary>
        /// 아이템 번호에 해당하는 상품 번호 반환
        /// </summary>
        public ushort GetProductNum(ushort itemNum)
        {
            // Returns the product number of the first product with this item index, or 0 if none
            // matches. C# picks this overload only for a ushort argument, so GetProductNum(5)
            // reads position 5 instead.
            ushort productNum = 0;
            if (productList.Count > 0)
            {
                for (int i = 0; i < productList.Count; i++)
	            {
		            if (itemNum == productList[i].itemIndex)
	                {
                        productNum = productList[i].productNum;
                        break;
                    }
                }
            }
            return productNum;
        }

        /// <summary>
        /// 상점 리스트 로드 결과
        /// </summary>
        public bool IsLoadComplete()
        {
            return isLoadComplete;
        }

        /// <summary>
        /// Bundle file에서 asset을 읽어온다.
        /// </summary>
        IEnumerator LoadBundleTextAsset()
        {
            // Checks every 0.1 s until GlobalInstance exists, because the bundle path comes from
            // it.
            bool isEnd = false;
            while (!isEnd)
            {
                yield return new WaitForSeconds(0.1f);

                if (GlobalInstance.Instance != null)
                {
                    isEnd = true;
                }
            }

            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/pdata_1.unity3d");
            WWW wAsset = new WWW(stpath);

            TextAsset asset = null;
            yield return wAsset;

            if (wAsset.error == null)
            {
                // The bundle's main asset is copied with Instantiate. Unload(false) then frees the
                // bundle but leaves objects already loaded from it in place.
                asset = Instantiate(wAsset.assetBundle.mainAsset) as TextAsset;
                wAsset.assetBundle.Unload(false);
            }

            wAsset.Dispose();
            wAsset = null;

            // A failed request leaves asset null, so buyInfoList stays empty and the price getters
            // return 0.
            if (asset != null)
            {
                ReadAssetBilling(asset);

                asset = null;
            }
        }

        /// <summary>
        /// 상점 아이템 로드
        /// </summary>
        public void LoadShopFile()
        {
            StartCoroutine(ReadShopFile());
        }

        // Excel Reader로 asset을 Dictionary로 저장
        Dictionary<int, string> LoadTextAsset(TextAsset txtAsset, int row, int itemNum, int col)
        {
            ExcelReader reader = new ExcelReader();

            if (!reader.LoadAsset(txtAsset))
            {
                return null;
            }

            // 아이템 이해 문자열 테이블
            Dictionary<int, string> strTable = new Dictionary<int, string>();
            for (; row < reader.RowsCount; ++row)
            {
                int num = Convert.ToInt32(reader.GetString(row, itemNum));
                string str = reader.GetString(row, col);

                strTable.Add(num, str);
            }

            return strTable;
        }

        void ReadAssetBilling(TextAsset txtAsset)
        {
            ExcelReader reader = new ExcelReader();

            if (!reader.LoadAsset(txtAsset))
            {
                return;
            }

            // Row 0 is a header. Each later row gives the cash in column 0, the D.P in column 1
            // and the PID in column 2, appended in row order, so list index i is spreadsheet row i
            // + 1.
            for (int i = 1; i < reader.RowsCount; i++)
            {
                BuyInfo info = new BuyInfo();

                info.cash = (uint)reader.GetInt(i, 0);
                info.dp = (uint)reader.GetInt(i, 1);
                info.PID = reader.GetString(i, 2);
                
                buyInfoList.Add(info);
            }
        }

        /// <summary>
        /// 상점 데이터 파일 읽어 오기
        /// </summary>
        IEnumerator ReadShopFile()
        {
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Shop_Item.data");
            WWW wData = new WWW(stpath);
            
            yield return wData;
            if (wData.error == null)
            {
                // Clearing first lets a repeated LoadShopFile replace the catalogue instead of
                // adding to it.
                productList.Clear();
                byte[] bData = new byte[wData.bytes.Length];
                Array.Copy(wData.bytes, 0, bData, 0, bData.Length);

                // The file starts with a 2-byte version and a 2-byte record count, followed by the
                // records. With 3 records it needs 4 + 3 × 40 = 124 bytes.
                int count = 0;

                // 파일 버전
                ushort fileVer = BitConverter.ToUInt16(bData, count);
                count += 2;

                // 파일 갯수
                ushort fileCount = BitConverter.ToUInt16(bData, count);
                count += 2;

                // If the data is shorter than the count requires, Array.Copy throws and the
                // coroutine stops before isLoadComplete is set.
                for (int i = 0; i < fileCount; i++)
                {
                    byte[] tData = new byte[readProductSize];
                    Array.Copy(bData, count, tData, 0, readProductSize);
                    BytesToProductInfo(tData, fileCount);
                    count += readProductSize;
                }

                wData.Dispose();
            }
            else
            {
                Debug.Log("error : " + wData.error);
            }

            // This is also set after a failed request, so it means the read has finished, not that
            // products were loaded.
            isLoadComplete = true;
        }
    }
}
