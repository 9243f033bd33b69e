/*
 * Runs the special-modes menu, whose buttons lead to the FollowMe, Pattern and VoiceControl
 * scenes. Start makes StartScene the fade screen's callback and runs LoadSceneBundle, which
 * fetches the quick menu and status bar one after the other, alongside WaitLoadScene. StartScene
 * needs both objects instantiated; it wires their scripts and enables Escape handling. The feature
 * buttons first require a paired device. Pattern also refuses drive modes, while FollowMe and
 * voice control ask for camera or microphone permission and finish in OnRequestPermissionsResult.
 */
using UnityEngine;
using System.Collections;

//!< LorvovanManager
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Etc;
using LanneBex.Common;

using Core.Lorvovan.Protocol;
using Network;

namespace Lorvovan.Menu
{
    public class SpecialMenu : MonoBehaviour
    {
        GameObject quickMenuObject = null;                  //!< 메모리에 로딩된 quickmenu
        GameObject selectDeviceObject = null;               //!< SelectDevice에 팝업을 그리기 위해
        GameObject statusBarObject = null;                  //!< 메모리에 로딩된 statusbar

        LoadSceneManager sceneManager = null;               //!< 씬을 로딩하기 위해
        FadeScreen m_FadeScreen = null;                     //!< 팬 인 아웃 하기 위해

        QuickMenu quickMenu = null;                         //!< QuickMenu script variable
        StatusBar uiStatusBar = null;                       //!< UIStatusBar script variable

        Transform trUiRoot = null;                          //!< main object
        UICamera uiCamera = null;                           //!< eventmask를 변경하기 위해

        TextAsset m_Text = null;                            //!< 로딩할 아이템 정보를 메모리에 올리기 위해

        /// <summary>
        /// Set by StartScene; Update does nothing until then.
        /// </summary>
        bool isStartScene = false;                          //!< start scene

        bool isLoadBundle = false;                          //!< bundle data
        /// <summary>
        /// Tells OnRequestPermissionsResult which scene the pending permission request was for.
        /// </summary>
        bool isRequestCamera = false;                       //!< request camera permission
        bool isRequestMic = false;                          //!< request microphone permission

        // Use this for initialization
        void Start()
        {
            // All lookups run in Start, before the coroutines and callbacks that use them.
            sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();

            trUiRoot = GameObject.Find("UI Root").transform;
            uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();

            // FadeScreen is found under the UI root. StartScene becomes its callback and needs
            // both bundles instantiated.
            m_FadeScreen = trUiRoot.FindChild("FadeScreen").GetComponent<FadeScreen>();
            m_FadeScreen.m_StartScene = StartScene;

            // Logged-in users get the network handlers registered now; otherwise the login data is
            // reset.
            if (GlobalInstance.Instance.IsLogin)
            {
                SetNetworkReceiveDone();
            }
            else
            {
                GlobalInstance.Instance.m_Login.Init();
            }

            // Bundle loading and the scene-load wait run side by side, and each raises the global
            // init counter when it ends.
            StartCoroutine(LoadSceneBundle());
            StartCoroutine(WaitLoadScene());            
        }

        void Update()
        {
            // Before StartScene runs, quickMenu is null and Escape is ignored.
            if (!isStartScene) return;

            // Escape returns to the main menu only when no popup, quick menu, sub menu or device
            // popup is open.
            if (Input.GetKeyDown(KeyCode.Escape) && isStartScene
                && !PopupManager.instance.IsShow() && quickMenu != null
                && !quickMenu.IsSubMenuShow() && !quickMenu.IsShow() && selectDeviceObject == null)
            {
                sceneManager.MoveScene("MainMenu");
            }
        }

        /// <summary>
        /// 모든 assetbundle 로딩
        /// </summary>
        void StartScene()
        {
            //!< quickmenu가 다 로드되면 스크립트를 받아온다..
            quickMenu = quickMenuObject.GetComponent<QuickMenu>();
            quickMenu.rollBackNetworkReceiveDone = SetNetworkReceiveDone;
            uiStatusBar = statusBarObject.GetComponent<StatusBar>();
            uiStatusBar.StartScene();

            isStartScene = true;
            GlobalInstance.Instance.InitScriptCurrentCount++;
        }

        /// <summary>
        /// 버튼을 누르면..
        /// </summary>
        public void ButtonFollowMe()
        {
            // An unpaired device gets a pairing prompt; a paired one needs camera permission
            // before FollowMe loads.
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
            {
                PopupManager.instance.CreatePopup(PopupMessage.PleasePairing, uiCamera, trUiRoot, null);
            }
            else
            {
                if (!NativeMainBridge.Instance.CheckCameraPermission())
                {
                    isRequestCamera = true;
                    // The scene change waits for OnRequestPermissionsResult.
                    NativeMainBridge.Instance.CameraRequestPermissions(OnRequestPermissionsResult);
                }
                else
                {
                    sceneManager.MoveScene("FollowMe");
                }
            }
        }

        /// <summary>
        /// 버튼을 누르면..
        /// </summary>
        public void ButtonPattern()
        {
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
            {
                PopupManager.instance.CreatePopup(PopupMessage.PleasePairing, uiCamera, trUiRoot, null);
            }
            else
            {
                // Pattern is refused in either drive mode, and the user is asked to switch to
                // flight mode.
                if (PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Drive || PairingManager.instance.m_ModeLorvovan == ModeLorvovan.DriveFPV)
                {
                    PopupManager.instance.CreatePopup(PopupMessage.ChangeFlightMode, uiCamera, trUiRoot, null);
                }
                else
                {
                    sceneManager.MoveScene("Pattern");
                }
            }
        }


        public void ButtonVoice()
        {
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
            {
                PopupManager.instance.CreatePopup(PopupMessage.PleasePairing, uiCamera, trUiRoot, null);
            }
            else
            {
                // If permission is missing, the result callback sends the user to VoiceControl
                // because isRequestCamera stays false.
                if(!NativeMainBridge.Instance.CheckVoicePermission())
                {
                    isRequestMic = true;
                    NativeMainBridge.Instance.VoiceRequestPermissions(OnRequestPermissionsResult);
                }
                else
                {
                    sceneManager.MoveScene("VoiceControl");
                }
            }
        }

        /// <summary>
        /// 버튼을 누르면..
        /// </summary>
        public void ButtonVR()
        {
            PopupManager.instance.CreatePopup(PopupMessage.ComingSoon, uiCamera, trUiRoot, null);
        }

        /// <summary>
        /// 에러 났을때
        /// </summary>
        void ErrorDone()
        {
            GlobalInstance.Instance.IsLogin = false;
            GlobalInstance.Instance.m_Login.Init();
            PopupManager.instance.CreatePopup(PopupMessage.ServerDisconnected, uiCamera, trUiRoot, null);
        }

        /// <summary>
        /// 요청하고 나서
        /// </summary>
        void OnRequestPermissionsResult(string sResult)
        {
            Debug.Log("1.OnRequestPermissionsResult : " + sResult);

            // A result of "1" means granted. For example, "1" after ButtonFollowMe loads FollowMe,
            // while "0" shows the cannot-use popup. Convert.ToInt32 throws on non-numeric text and
            // maps null to 0.
            int iResult = System.Convert.ToInt32(sResult);
            if(iResult == 1)
            {
                //!< scene move                 
                if (isRequestCamera) sceneManager.MoveScene("FollowMe");
                else sceneManager.MoveScene("VoiceControl");
            }
            else
            {
                PopupManager.instance.CreatePopup(PopupMessage.YouCannotUse, uiCamera, trUiRoot, null);
            }

            // Both flags are cleared whatever the result, so the next request starts clean.
            isRequestCamera = false;
            isRequestMic = false;
        }

        /// <summary>
        /// 에러 났을때
        /// </summary>
        void ReceiveDone()
        {
            // Only the duplicate-login result is handled: the client sends a disconnect and tells
            // the user.
            if (NetworkManager.instance.m_ResultCommand == Network.DorreniaPacket.SC_Packet.PSC_OVERLAP_CONNECT)
            {
                NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_CLIENT_DISCONNECT);
                PopupManager.instance.CreatePopup(PopupMessage.OutInDuplicateLogin, uiCamera, trUiRoot, null);
            }
        }

        /// <summary>
        /// set receive done delegate(login mode pop-up, receive success ok)
        /// </summary>
        void SetNetworkReceiveDone()
        {
            NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
        }

        /// <summary>
        /// quickmenu의 parent를 설정
        /// </summary>
        void SetTransform(Transform trans)
        {
            trans.parent = trUiRoot;
            trans.localScale = new Vector3(1f, 1f, 1f);
            trans.localPosition = new Vector3(0f, 0f, 0f);
        }

        /// <summary>
        /// 번들에서 데이터 불러오기
        /// </summary>
        IEnumerator LoadSceneBundle()
        {
            // Marks loading in progress until both bundles are done.
            isLoadBundle = true;
            //!< 번들에서 서브 메뉴를 로딩
            string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "QuickMenu.unity3d");
            WWW wsubMenu = new WWW(stpath);
            yield return wsubMenu;

            if (wsubMenu.error == null)
            {
                quickMenuObject = Instantiate(wsubMenu.assetBundle.mainAsset) as GameObject;
                SetTransform(quickMenuObject.transform);

                //번들 메모리에서 해제
                wsubMenu.assetBundle.Unload(false);
            }

            wsubMenu.Dispose();
            wsubMenu = null;

            // Waits one frame before the second download.
            yield return 0;

            //!< 번들에서 서브 메뉴를 로딩
            stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "StatusBar.unity3d");
            wsubMenu = new WWW(stpath);
            yield return wsubMenu;

            if (wsubMenu.error == null)
            {
                statusBarObject = Instantiate(wsubMenu.assetBundle.mainAsset) as GameObject;
                SetTransform(statusBarObject.transform);

                //번들 메모리에서 해제
                wsubMenu.assetBundle.Unload(false);
            }

            wsubMenu.Dispose();

            isLoadBundle = false;
            // Counted once after both bundles, whether or not either succeeded.
            GlobalInstance.Instance.InitScriptCurrentCount++;
        }

        /// <summary>
        /// Loads the main menu text table into m_Text; the bundle is unloaded but the instantiated
        /// copy is kept.
        /// </summary>
        IEnumerator LoadStringData()
        {
            string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Data/MainMenu.unity3d");
            WWW wData = new WWW(stpath);
            yield return wData;

            if (wData.error == null)
            {
                Resources.UnloadUnusedAssets();
                m_Text = Instantiate(wData.assetBundle.mainAsset) as TextAsset;

                //번들 메모리에서 해제
                wData.assetBundle.Unload(false);
            }

            wData.Dispose();
        }

        IEnumerator WaitLoadScene()
        {
            while (true)
            {
                // Only the global scene-load flag is polled, every 0.1 s; no asset count is
                // checked.
                yield return new WaitForSeconds(0.1f);

                //!< complete Loading scene && currentloadassetcount = maxloadassetcount
                if (GlobalInstance.Instance.IsSceneLoadComplete)
                {
                    break;
                }
            }

            GlobalInstance.Instance.InitScriptCurrentCount++;
        }
    }
}
