/*
 * Loads the help screen's data from two downloaded asset bundles into the public atlasInfo and
 * textInfo lists; each bundle holds one table. Awake creates the lists and starts the LoadInfo
 * coroutine. LoadInfo parses the atlas table first and the text table second, then calls InitHelp
 * on the HelpMain on the same object so each page can copy its text. ExcelReader reads both tables
 * row by row, and each cell comes back as a string that is converted per field.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Globalization;

using LanneBex.Etc;
using LanneBex.Global;

namespace LanneBex.Help
{
    public class AtlasInfo
    {
        public int pageNum;
        public float width;
        public float height;
        public string atlasName;
        public string spriteName;
    }

    /// <summary>
    /// One row of the text table. Text and spacing are kept separately for Korean and English,
    /// while fontSize and position are shared by both languages.
    /// </summary>
    public class HelpTextInfo
    {
        public int pageNum;
        public int textNum;
        public string text_Ko;
        public string text_En;
        public int spacingX_Ko;
        public int spacingY_Ko;
        public int spacingX_En;
        public int spacingY_En;
        public int fontSize;
        public Vector3 position;
    }

    public class HelpInfo : MonoBehaviour
    {
        public List<AtlasInfo> atlasInfo;
        public List<HelpTextInfo> textInfo;

        /// <summary>
        /// Set true only at the end of LoadTextData, so it stays false if the text bundle fails to
        /// download or its table fails to load.
        /// </summary>
        private bool isLoadComplete;

        private void Awake()
        {
            atlasInfo = new List<AtlasInfo>();
            textInfo = new List<HelpTextInfo>();
            isLoadComplete = false;

            StartCoroutine(LoadInfo());
        }

        /// <summary>
        /// Returns true once loading has finished, not while it is still in progress.
        /// </summary>
        public bool IsLoading()
        {
            return isLoadComplete;
        }

        /// <summary>
        /// Reads rows from 2 onward and columns from 1. A table that ExcelReader cannot load leaves
        /// atlasInfo empty without logging anything. A numeric cell that fails to parse throws,
        /// which ends the coroutine before the text table is read.
        /// </summary>
        void LoadAtlasData(TextAsset asset)
        {
            ExcelReader reader = new ExcelReader();
            if (!reader.LoadAsset(asset))
                return;

            for (int row = 2; row < reader.RowsCount; row++)
            {
                AtlasInfo info = new AtlasInfo();

                info.pageNum = int.Parse(reader.GetString(row, 1));
                // The invariant culture makes a cell such as "1.5" parse the same way whatever the
                // device's locale is.
                info.width = float.Parse(reader.GetString(row, 2), CultureInfo.InvariantCulture);
                info.height = float.Parse(reader.GetString(row, 3), CultureInfo.InvariantCulture);
                info.atlasName = reader.GetString(row, 4);
                info.spriteName = reader.GetString(row, 5);

                atlasInfo.Add(info);
            }
        } 

        private IEnumerator LoadInfo()
        {
            Resources.UnloadUnusedAssets();
            TextAsset asset = null;
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Help.unity3d");
            using (WWW wInfo = WWW.LoadFromCacheOrDownload(stpath, 1))
            {
                yield return wInfo;
                if (wInfo.error == null)
                {
                    // The main asset is instantiated as a copy before Unload(false) releases the
                    // bundle.
                    asset = Instantiate(wInfo.assetBundle.mainAsset) as TextAsset;
                    wInfo.assetBundle.Unload(false);
                }

                wInfo.Dispose();

                // After a download error, asset stays null and parsing is skipped, but the
                // coroutine still goes on to the text bundle.
                if (asset != null)
                {
                    LoadAtlasData(asset);
                    asset = null;
                }

                yield return 0;
            }

            stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Help_Text.unity3d");
            using (WWW wText = WWW.LoadFromCacheOrDownload(stpath, 1))
            {
                yield return wText;
                if (wText.error == null)
                {
                    asset = Instantiate(wText.assetBundle.mainAsset) as TextAsset;
                    wText.assetBundle.Unload(false);
                }

                wText.Dispose();

                if (asset != null)
                {
                    LoadTextData(asset);
                    asset = null;
                }
            }

            // Runs even when one or both loads failed; pages then find no matching rows and keep
            // their labels unchanged.
            GetComponent<HelpMain>().InitHelp();
        }

        void LoadTextData(TextAsset asset)
        {
            ExcelReader reader = new ExcelReader();
            if (!reader.LoadAsset(asset))
            {
                Debug.Log("No string info table");
                return;
            }

            // Each row needs numeric cells in columns 1, 2, 4, 5 and 7 to 11. Any of them that
            // fails to parse throws, which leaves isLoadComplete false and stops InitHelp from
            // running.
            for (int row = 2; row < reader.RowsCount; row++)
            {
                HelpTextInfo info = new HelpTextInfo();

                info.pageNum = int.Parse(reader.GetString(row, 1));
                info.textNum = int.Parse(reader.GetString(row, 2));
                info.text_Ko = reader.GetString(row, 3);
                info.spacingX_Ko = int.Parse(reader.GetString(row, 4));
                info.spacingY_Ko = int.Parse(reader.GetString(row, 5));
                info.text_En = reader.GetString(row, 6);
                info.spacingX_En = int.Parse(reader.GetString(row, 7));
                info.spacingY_En = int.Parse(reader.GetString(row, 8));
                float x = float.Parse(reader.GetString(row, 9), CultureInfo.InvariantCulture);
                float y = float.Parse(reader.GetString(row, 10), CultureInfo.InvariantCulture);
                // Only x and y come from the table, so z is always 0.
                info.position = new Vector3(x, y, 0);
                info.fontSize = int.Parse(reader.GetString(row, 11));

                textInfo.Add(info);
            }

            isLoadComplete = true;
        }
    }
}
