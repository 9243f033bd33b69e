/*
 * Shows one popup at a time, with text looked up in a table for the system language that is loaded
 * from a spreadsheet asset at Start. An auto popup closes itself on timers. A button popup
 * switches the UI camera's event mask to "Popup" and starts CheckPopup, which waits for an answer
 * or a DestoryPopup request, restores the mask, runs the matching callback and removes the popup.
 * Every create call first runs EndPendingPopup and destroys any current popup object, so a new
 * popup replaces the old one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LanneBex.Global;
using LanneBex.Common;
using LanneBex.Etc;

namespace LanneBex.Manager
{
    public class PopupManager : MonoBehaviour
    {
        /// <summary>
        /// These are the callbacks for the current button popup. Each CreatePopup call replaces
        /// them, and a null one is skipped.
        /// </summary>
        public System.Action okAction;
        public System.Action yesAction;
        public System.Action noAction;

        public TextAsset textAsset;
        
        // UI Camera
        UICamera uiCamera;

        Popup popup;

        // 팝업 관련 오브젝트들
        GameObject popupObject;

        // 스트링 관련
        bool isLoaded = false;
        /// <summary>
        /// DestoryPopup sets this flag to make CheckPopup end without running any callback. It is
        /// reset when the popup is removed or a new one is created.
        /// </summary>
        bool isDestoryed = false;
        /// <summary>
        /// This is true while CheckPopup runs and holds the "Popup" event mask, so EndPendingPopup
        /// knows it must stop that coroutine and roll the mask back.
        /// </summary>
        bool isChecking = false;
        Dictionary<int, string> _textTable = new Dictionary<int, string>();

        public static PopupManager instance = null;
            
        /// <summary>
        /// The first instance becomes the shared instance and survives scene loads. A later
        /// instance leaves instance unchanged.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                useGUILayout = false;
                DontDestroyOnLoad(this);
            }
        }

        // Use this for initialization
        void Start()
        {
            if (!isLoaded)
            {
                Load();
            }
        }

        // 팝업 체크 
        IEnumerator CheckPopup()
        {
            isChecking = true;
            bool isEnd = false;
            while (!isEnd)
            {
                // The popup's answer is checked every 0.1 s through IsOk, IsYes and IsNo, not
                // every frame.
                yield return new WaitForSeconds(0.1f);

                if (popup.IsOk() ||
                    popup.IsYes() ||
                    popup.IsNo() ||
                    isDestoryed)
                {
                    isEnd = true;
                }
            }

            // The mask is restored and isChecking cleared before any callback runs. A callback
            // that opens another popup therefore makes its own mask change, and its
            // EndPendingPopup does not stop this coroutine.
            GlobalInstance.Instance.RollBackEventMask(uiCamera);
            isChecking = false;

            // Only one callback runs, checked in the order ok, yes, no. When the loop ended
            // through DestoryPopup with no answer, none runs.
            if (popup.IsOk())
            {
                if (okAction != null)
                {
                    okAction();
                }
            }
            else if (popup.IsYes())
            {
                if (yesAction != null)
                {
                    yesAction();
                }
            }
            else if (popup.IsNo())
            {
                if (noAction != null)
                {
                    noAction();
                }
            }
            Destroy(popupObject);
            popupObject = null;
            isDestoryed = false;
        }

        // A new popup ends what the last one left pending: the auto popup's timed close, and the
        // running check with the input block it holds.
        void EndPendingPopup()
        {
            CancelInvoke();
            if (isChecking)
            {
                StopAllCoroutines();
                GlobalInstance.Instance.RollBackEventMask(uiCamera);
                isChecking = false;
            }
        }

        /// <summary>
        /// Asks the popup to close and removes its object 0.5 s later. CreateAutoPopup schedules
        /// this after 3 s, so an auto popup is gone about 3.5 s after it was created, unless a new
        /// popup cancels the invokes first.
        /// </summary>
        void CloseAutoPopup()
        {
            if (popup != null)
            {
                popup.ClosePopup();
            }
            Invoke("DestoryAutoPopup", 0.5f);
        }

        /// <summary>
        /// Create 오토 팝업
        /// </summary>
        public void CreateAutoPopup(PopupMessage messageType, UICamera _uiCamera, Transform parentTrans)
        {
            // An auto popup does not change the event mask or start CheckPopup, so it has no
            // callbacks and blocks no input.
            EndPendingPopup();
            string message = GetMessage((int)messageType);

            if (popupObject != null)
            {
                Destroy(popupObject);
                popupObject = null;
            }

            uiCamera = _uiCamera;
            popupObject = Instantiate(Resources.Load("Common/Popup_Normal")) as GameObject;
            popup = popupObject.GetComponent<Popup>();

            popupObject.transform.parent = parentTrans;
            popupObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            popupObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            popup.SetPopup(message, PopUpButton.Button_None, true, false);

            Invoke("CloseAutoPopup", 3.0f);
        }

        /// <summary>
        /// Create 일반 팝업
        /// </summary>
        public void CreatePopup(PopupMessage messageType, UICamera _uiCamera, Transform parentTrans, 
                                System.Action _okAction = null, System.Action _yesAction = null, System.Action _noAction = null)
        {
            EndPendingPopup();
            uiCamera = _uiCamera;
            isDestoryed = false;

            string message = GetMessage((int)messageType);

            // 버튼 선택
            PopUpButton buttonType = GetButtonType(messageType);

            // 콜백 등록
            okAction = _okAction;
            yesAction = _yesAction;
            noAction = _noAction;

            if (popupObject != null)
            {
                Destroy(popupObject);
                popupObject = null;
            }

            // The "Popup_Normal" prefab is used for messages without buttons, and "Popup_Select"
            // for Yes/No messages.
            if (buttonType == PopUpButton.Button_None)
            {
                popupObject = Instantiate(Resources.Load("Common/Popup_Normal")) as GameObject;
            }
            else
            {
                popupObject = Instantiate(Resources.Load("Common/Popup_Select")) as GameObject;
            }

            popup = popupObject.GetComponent<Popup>();

            popupObject.transform.parent = parentTrans;
            popupObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            popupObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);


            // EventMask 변경
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Popup");

            // 코루틴 콜
            StartCoroutine(CheckPopup());

            // CheckPopup is started before SetPopup, but its first check waits 0.1 s, so the popup
            // is set up by then.
            popup.SetPopup(message, buttonType, false, true);
        }
        /// <summary>
        /// Create 일반 팝업
        /// </summary>
        public void CreatePopup(string message, PopupMessage messageType, UICamera _uiCamera, Transform parentTrans,
                                        System.Action _okAction = null, System.Action _yesAction = null, System.Action _noAction = null)
        {
            // Works like the other overload but shows the given text as it is; messageType only
            // picks the buttons.
            EndPendingPopup();
            uiCamera = _uiCamera;
            isDestoryed = false;

            // 버튼 선택
            PopUpButton buttonType = GetButtonType(messageType);

            // 콜백 등록
            okAction = _okAction;
            yesAction = _yesAction;
            noAction = _noAction;

            if (popupObject != null)
            {
                Destroy(popupObject);
                popupObject = null;
            }

            if (buttonType == PopUpButton.Button_None)
            {
                popupObject = Instantiate(Resources.Load("Common/Popup_Normal")) as GameObject;
            }
            else
            {
                popupObject = Instantiate(Resources.Load("Common/Popup_Select")) as GameObject;
            }

            popup = popupObject.GetComponent<Popup>();

            popupObject.transform.parent = parentTrans;
            popupObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            popupObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);


            // EventMask 변경
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Popup");

            // 코루틴 콜
            StartCoroutine(CheckPopup());

            popup.SetPopup(message, buttonType, false, true);
        }


        /// <summary>
        /// Destroy 오토 팝업
        /// </summary>
        void DestoryAutoPopup()
        {
            // Runs from CloseAutoPopup's invoke and also clears isDestoryed.
            if (popupObject != null)
            {
                Destroy(popupObject);
                popupObject = null;
            }
            isDestoryed = false;
        }

        /// <summary>
        /// swipe 동작을 막기 위해 삭제
        /// </summary>
        public void DestoryPopup()
        {
            // Only raises the flag. CheckPopup notices it within 0.1 s and removes the popup
            // without calling any callback. An auto popup ignores it because no CheckPopup runs
            // for it.
            isDestoryed = true;
        }

        /// <summary>
        /// 버튼의 수를 선택한다.
        /// </summary>
        PopUpButton GetButtonType(PopupMessage message)
        {
            // Six message types get Yes/No buttons; every other type gets none.
            PopUpButton buttonType = PopUpButton.Button_None;

            switch (message)
            {
                // PopUpButton.Button_YESNO
                case PopupMessage.WouldBuyItem:
                case PopupMessage.WouldBuyGold:
                case PopupMessage.Reconnect_Pairing:
                case PopupMessage.WouldDisconnectLorvovan:
                case PopupMessage.AppUpdate:
                case PopupMessage.WouldQuit:
                    buttonType = PopUpButton.Button_YESNO;
                    break;

                default:
                    buttonType = PopUpButton.Button_None;
                    break;
            }

            return buttonType;
        }
        /// <summary>
        /// Returns true while any popup object exists, including an auto popup until its delayed
        /// removal.
        /// </summary>
        public bool IsShow()
        {
            if (popupObject != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Row 0 is skipped as a header and row i is stored under id i - 1. GetMessage is called
        /// with the PopupMessage value, so enum value 0 reads row 1. If the asset fails to load,
        /// the table stays empty and every message is an empty string.
        /// </summary>
        void Load()
        {
            ExcelReader reader = new ExcelReader();

            if (!reader.LoadAsset(textAsset))
            {
                return;
            }

            int languageColumn = GetLanguageColumn();

            for (int i = 1; i < reader.RowsCount; ++i)
            {
                string str = reader.GetString(i, languageColumn);

                // Add throws on a key that is already present, so Load must run only once; Start
                // calls it only while isLoaded is false.
                _textTable.Add(i - 1, str);
            }

            isLoaded = true;
        }

        /// <summary>
        /// Japanese reads column 0, Korean column 2, and any other system language column 1.
        /// </summary>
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

        /// <summary>
        /// 메세지 불러오기
        /// </summary>
        public string GetMessage(int id)
        {
            // An unknown id yields an empty string instead of an error.
            if (_textTable.ContainsKey(id))
            {
                return _textTable[id];
            }
            return string.Empty;
        }
    }
}
