/*
 * Fills the UILabel on the same GameObject with a localized string from a StringManager and can
 * adjust the label's font size and spacing per language. Start first applies the FontProperty
 * entry for the system language when customProperty is set. A coroutine then waits frame by frame
 * until the manager reports it is loaded, and sets the text for textNum. ReSetText sets the
 * current string again at once, for example after SetTextManager has swapped the manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LanneBex.Manager;
using UnityEngine;
using System;

namespace LanneBex.Etc
{
    public class TextLocalization : MonoBehaviour
    {
        [HideInInspector]
        [SerializeField]
        private StringManager       textManager;
        [SerializeField]
        [HideInInspector]
        private int                 textNum;
        [SerializeField]
        [HideInInspector]
        private bool                customProperty;

        /// <summary>
        /// Indexed by GetLanguageIndex: 0 Korean, 1 any other language, 2 French.
        /// </summary>
        public List<FontProperty>   fontProperty = new List<FontProperty>();
        private UILabel             uiLabel;

        [Serializable]
        public class FontProperty
        {
            public int              fontSize;
            public int              spacingX;
            public int              spacingY;
        }

        // Use this for initialization
        void Start ()
        {
            uiLabel = GetComponent<UILabel>();
            if (customProperty)
            {
                ChangeProperty();
            }
            StartCoroutine(CheckText());
        }

        void ChangeProperty()
        {
            int language = GetLanguageIndex();

            // Fewer entries than the index means no change, and a zero field leaves the label's
            // own value.
            if (fontProperty.Count > language)
            {
                if (fontProperty[language].fontSize != 0)
                {
                    uiLabel.fontSize = fontProperty[language].fontSize;
                }
                if (fontProperty[language].spacingX != 0)
                {
                    uiLabel.spacingX = fontProperty[language].spacingX;
                }
                if (fontProperty[language].spacingY != 0)
                {
                    uiLabel.spacingY = fontProperty[language].spacingY;
                }
            }
        }

        IEnumerator CheckText()
        {
            if (null != textManager)
            {
                // Yields one frame per check until loading finishes; with no manager the coroutine
                // ends and the label keeps its text.
                while(false == textManager.IsLoad())
                {
                    yield return 0;
                }
                GetComponent<UILabel>().text = textManager.GetString(textNum);
            }
        }

        int GetLanguageIndex()
        {
            int language = 1;   // default

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    language = 0;
                    break;
                case SystemLanguage.French:
                    language = 2;
                    break;
                default:
                    language = 1;
                    break;

            }

            return language;
        }

        public void ReSetText()
        {
            if (null != textManager)
            {
                // Unlike CheckText this does not wait for the manager to finish loading.
                GetComponent<UILabel>().text = textManager.GetString(textNum);
            }
        }

        public void SetTextManager(StringManager _textManager)
        {
            textManager = _textManager;
        }
    }
}
