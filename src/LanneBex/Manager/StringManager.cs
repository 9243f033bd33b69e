/*
 * Loads a spreadsheet string table into memory, taking each row's text from the column for the
 * system language, and returns strings by id. Row 0 is a header and row i becomes id i - 1; a
 * missing id reads as an empty string. Japanese uses column 0, Korean column 2, and any other
 * language column 1.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

using LanneBex.Global;
using LanneBex.Etc;

namespace LanneBex.Manager
{
    public class StringManager : MonoBehaviour
    {
        public TextAsset StringAsset;

        Dictionary<int, string> stringTable = new Dictionary<int, string>();

        bool isLoad = false;

        public void Load()
        {
            ExcelReader reader = new ExcelReader();

            if (!reader.LoadAsset(StringAsset))
            {
                return;
            }

            int languageColumn = GetLanguageColumn();

            for (int i = 1; i < reader.RowsCount; ++i)
            {
                string str = reader.GetString(i, languageColumn);

                stringTable.Add(i - 1, str);
            }

            isLoad = true;
        }

        int GetLanguageColumn()
        {
            int col = 1;

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Japanese:
                    col = 0;
                    break;
                case SystemLanguage.Korean:
                    col = 2;
                    break;
                default:
                    col = 1;
                    break;
            }

            return col;
        }

        public string GetString(int id)
        {
            if (stringTable.ContainsKey(id))
            {
                return stringTable[id];
            }
            return string.Empty;
        }

        /// <summary>
        /// The table must be cleared before Load because Load adds keys with Dictionary.Add, which
        /// throws on a key that is already present.
        /// </summary>
        public void SetTextAsset(TextAsset ta)
        {
            StringAsset = ta;
            stringTable.Clear();
            Load();
        }

        public void clear()
        {
            stringTable.Clear();
            stringTable = null;

            StringAsset = null;
        }

        public bool IsLoad()
        {
            return isLoad;
        }
    }
}
