/*
 * Loads a gzip-compressed, tab-separated table from a TextAsset into a row-by-column grid of
 * strings and offers typed getters for its cells. The decompressed text starts with the row count
 * and the column count, then lists every cell in row-major order. The marker "_nil" leaves a cell
 * null. Getters return a default (empty string, 0 or false) for a row or column at or past the
 * loaded count.
 */
using System;
using UnityEngine;
using System.IO;
using System.Globalization;
using Ionic.Zlib;
using LitJson;

namespace LanneBex.Etc
{
    public class ExcelReader
    {
        private string[,] _data;

        public ExcelReader()
        {
        }

        public int RowsCount { get; set; }

        public int ColumnsCount { get; set; }

        public bool LoadAsset(string asset)
        {
            TextAsset ta  = Resources.Load(asset) as TextAsset;
            bool isLoaded = LoadAsset(ta);
            // Destroyed once parsed; the grid holds the parsed strings, not the asset.
            UnityEngine.Object.Destroy(ta);

            return isLoaded;
        }

        public bool LoadAsset(TextAsset ta)
        {
            Stream       gzs   = new MemoryStream(ta.bytes);
            GZipStream   gzip  = new GZipStream(gzs, CompressionMode.Decompress);
            TextReader   tr    = new StreamReader(gzip);
            int          index = 0;
            // Example: the text "2\t3\ta\tb\tc\td\t_nil\tf" gives a 2×3 grid with rows (a, b, c)
            // and (d, null, f).
            string[]     ss    = tr.ReadToEnd().Split('\t');

            // 表的大小 行 列 的数据
            RowsCount    = Convert.ToInt32(ss[index++]);
            ColumnsCount = Convert.ToInt32(ss[index++]);

            _data = new string[RowsCount, ColumnsCount];

            // 循环每个数据
            for (int i = 0; i < RowsCount; i++)
            {
                for(int j = 0; j < ColumnsCount; j ++)
                {
                    string s = ss[index++];
                    if ("_nil" != s) {
                        _data[i, j] = s;
                    }
                }
            }

            tr.Close();
            gzip.Close();
            gzs.Close();

            return true;
        }

        public string GetString(int iRow, int iColumn)
        {
            if (iRow >= RowsCount || iColumn >= ColumnsCount)
                return string.Empty;

            return _data[iRow, iColumn];
        }

        public float GetFloat(int iRow, int iColumn)
        {
            if (iRow >= RowsCount || iColumn >= ColumnsCount)
                return 0;

            if (_data[iRow, iColumn] == null)
                return 0;

            // Uses the invariant culture, so "1.5" means one and a half on any device locale.
            return Convert.ToSingle(_data[iRow, iColumn], CultureInfo.InvariantCulture);
        }

        public int GetInt(int iRow, int iColumn)
        {
            float fValue = GetFloat(iRow, iColumn);

            // Rounds up: 2.1 gives 3 and -2.7 gives -2; an empty or out-of-range cell gives 0.
            return Mathf.CeilToInt(fValue);
        }

        public bool GetBoolean(int iRow, int iColumn)
        {
            if (iRow >= RowsCount || iColumn >= ColumnsCount)
                return false;

            // Case-insensitive match on TRUE; anything else, including null, gives false.
            if (_data[iRow, iColumn] != null)
                if (_data[iRow, iColumn].ToUpper() == "TRUE")
                    return true;

            return false;
        }
    }
}
