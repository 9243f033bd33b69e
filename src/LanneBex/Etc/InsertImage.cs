/*
 * Places the UISprite on the same GameObject according to a table loaded from an asset bundle.
 * Start downloads Data/<dataFileName>.unity3d from the global bundle path and parses it with
 * ExcelReader. It stores one record per row: an image number, a sprite name, and a position chosen
 * by system language. SetPosition applies the sprite and local position of the first record with
 * the requested number; until loading ends the list is empty and it changes nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

namespace LanneBex.Etc
{
    public class InsertImage : MonoBehaviour
    {
        public string dataFileName;

        private UISprite image;
        private List<InsertInfo> insertInfo;

        // Use this for initialization
        void Start ()
        {
            insertInfo  = new List<InsertInfo>();
            image       = GetComponent<UISprite>();
            StartCoroutine(LoadInfo());
        }

        public void DisableImage()
        {
            image.enabled = false;
        }

        public void EnableImage()
        {
            image.enabled = true;
        }

        /// <summary>
        /// Column holding the x position for the current language, with y in the next column:
        /// Korean uses 3/4, French 7/8, any other language 5/6.
        /// </summary>
        int GetLanguageColumn()
        {
            int language = 4;

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    language = 3;
                    break;
                case SystemLanguage.French:
                    language = 7;
                    break;
                default:
                    language = 5;
                    break;

            }

            return language;
        }

        IEnumerator LoadInfo()
        {
            TextAsset asset = null;

            StringBuilder sb = new StringBuilder();
            sb.Append("Data/");
            sb.Append(dataFileName);
            sb.Append(".unity3d");
            string stpath   = Path.Combine(LanneBex.Global.GlobalInstance.Instance.BundlePath, sb.ToString());

            using (WWW wText = new WWW(stpath))
            {
                yield return wText;

                // On a download error asset stays null and no records are loaded.
                if (null == wText.error)
                {
                    // The main asset is copied, then the bundle is unloaded with false so the copy
                    // stays usable while the bundle's own data is released.
                    asset = Instantiate(wText.assetBundle.mainAsset) as TextAsset;
                    wText.assetBundle.Unload(false);
                }

                if (asset != null)
                {
                    ReadInfoData(asset);
                    asset = null;
                }
            }
        }

        void ReadInfoData(TextAsset asset)
        {
            LanneBex.Etc.ExcelReader er = new LanneBex.Etc.ExcelReader();

            if (!er.LoadAsset(asset))
            {
                Debug.Log("No string info table");
                return;
            }

            float   xpos        = 0.0f;
            float   ypos        = 0.0f;
            int     language    = GetLanguageColumn();
            // Row 0 is skipped as a header; column 1 holds the image number and column 2 the
            // sprite name, and positions are parsed with the invariant culture.
            for (int i = 1; i < er.RowsCount; i++)
            {
                InsertInfo info     = new InsertInfo();
                info.imageNum   = int.Parse(er.GetString(i, 1));
                info.imageName  = er.GetString(i, 2);
                xpos            = float.Parse(er.GetString(i, language), CultureInfo.InvariantCulture);
                ypos            = float.Parse(er.GetString(i, language + 1), CultureInfo.InvariantCulture);
                info.pos        = new Vector3(xpos, ypos, 0);

                insertInfo.Add(info);
            }
        }

        public void SetPosition(int num)
        {
            for (int i = 0; i < insertInfo.Count; i ++)
            {
                // With duplicate numbers only the first row loaded is used.
                if (insertInfo[i].imageNum == num)
                {
                    image.spriteName        = insertInfo[i].imageName;
                    image.transform.localPosition   = insertInfo[i].pos;
                    break;
                }
            }
        }

        public class InsertInfo
        {
            public int      imageNum;
            public string   imageName;
            public Vector3  pos;
        }
    }
}
