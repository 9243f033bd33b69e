/*
 * Fills one help page's labels from the loaded text table in the device's language: Korean text
 * and spacing when the system language is Korean, English otherwise.
 */
using UnityEngine;

namespace LanneBex.Help
{
    public class HelpPage : MonoBehaviour 
    {
        public UILabel[] text;
        public int pageNum;

        /// <summary>
        /// Finds the first row whose pageNum equals this page's number, then assigns that row and
        /// the rows after it to the labels in order. textNum is not checked, so the table must list
        /// a page's rows together and in label order. With no matching row, the labels keep their
        /// text. If fewer than text.Length rows remain after the match, indexing past the list
        /// throws.
        /// </summary>
        public void SetText(HelpInfo helpInfo)
        {
            
            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                for (int i = 0; i < helpInfo.textInfo.Count; i++)
                {
                    if (helpInfo.textInfo[i].pageNum == pageNum)
                    {
                        for (int j = 0; j < text.Length; j++)
                        {
                            text[j].text = helpInfo.textInfo[i + j].text_Ko;
                            text[j].spacingX = helpInfo.textInfo[i + j].spacingX_Ko;
                            text[j].spacingY = helpInfo.textInfo[i + j].spacingY_Ko;
                            text [j].fontSize = helpInfo.textInfo [i + j].fontSize;
                        }
                        return;
                    }
                }
            }
            else
            {
                for (int i = 0; i < helpInfo.textInfo.Count; i++)
                {
                    if (helpInfo.textInfo[i].pageNum == pageNum)
                    {
                        for (int j = 0; j < text.Length; j++)
                        {
                            text[j].text = helpInfo.textInfo[i + j].text_En;
                            text[j].spacingX = helpInfo.textInfo[i + j].spacingX_En;
                            text[j].spacingY = helpInfo.textInfo[i + j].spacingY_En;
                            text[j].fontSize = helpInfo.textInfo[i + j].fontSize;
                        }
                        return;
                    }
                }
            }
        }
    }
}
