/*
 * Drives an overlay quick menu whose buttons either act at once (log in or out, quit, open a page)
 * or record a destination in m_GotoScene and play the "QuickMenu_Close" animation. CloseView then
 * acts on that destination. It restores the camera event mask, then starts a coroutine that loads
 * the matching panel from an asset bundle, parents it under the UI root and gives it a destroy
 * callback. The uiCamera event receiver mask is the shared input gate: it is set to the Loading
 * layer during animations, to QuickMenu while open, and to a panel layer once a panel is loaded.
 * isShow and the current scene level decide whether a button acts directly, shows a popup, or
 * defers to CloseView.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

using LanneBex.Global;
using LanneBex.Manager;
using Network;

using Core.Lorvovan.Protocol;

namespace Lorvovan.Menu
{
    public class QuickMenu : MonoBehaviour
    {
        /// <summary>
        /// Destination that a button stores for CloseView to act on; CloseView has no case for
        /// Goto_None, Goto_Shop or Goto_Max, so those leave nothing loaded.
        /// </summary>
        private enum GoToScene
        {
            Goto_None = 0,
            Goto_Inventory,
            Goto_Pairing,
            Goto_Shop,
            Goto_Setting,
            Goto_LorvovanMode,
            Goto_MyInfo,
            Goto_Help,
            Goto_Max,
        };

        /// <summary>
        /// Called by ButtonModeChange directly when the menu is hidden, or by CloseView after the
        /// close animation when it was shown; Start resets it to null, so it must be assigned after
        /// Start.
        /// </summary>
        public System.Action statusBarModeChangeAction;
        /// <summary>
        /// Called after the Help, Inventory and Shop panels are destroyed, but not after MyInfo,
        /// Pairing or Setting.
        /// </summary>
        public System.Action rollBackNetworkReceiveDone;
        public System.Action settingCloseAction;

        /// <summary>
        /// Start activates buttonSignIn or buttonLogout according to login state; ChangeLoginButton
        /// later swaps them after a logout.
        /// </summary>
        public GameObject buttonOpen;
        public GameObject buttonSignIn;
        public GameObject buttonLogout;

        /// <summary>
        /// Shown while the MyInfo and Setting bundles load.
        /// </summary>
        public GameObject loading;
        
        /// <summary>
        /// Each panel reference is set by its LoadBundle coroutine and set back to null by the
        /// matching Destroy callback the panel invokes.
        /// </summary>
        private GameObject pairingObject;
        private GameObject settingObject;
        private GameObject m_Inventory;
        private GameObject myInfo;
        private GameObject shopBundle;
        private GameObject help;

        private UICamera uiCamera;

        private Transform trUiRoot;
        LoadSceneManager sceneManager;

        private ModeLorvovan m_ModeLorvovan = ModeLorvovan.None;
        private Core.Lorvovan.UUID m_UUID;

        private string m_sInvenAtlasName;
        private string m_sSettingAtlasName;

        private GoToScene m_GotoScene   = GoToScene.Goto_None;

        /// <summary>
        /// Mirrors buttonOpen's active state so repeated Enable/Disable calls do nothing after the
        /// first.
        /// </summary>
        private bool isEnableOpenButton;
        /// <summary>
        /// True from ButtonOpen until CloseView; several buttons act immediately when false and
        /// defer to the close animation when true.
        /// </summary>
        private bool isShow             = false;
        /// <summary>
        /// Set when CloseView starts a panel load, before the bundle arrives, and cleared by each
        /// Destroy callback; ButtonMyInfo's direct load path does not set it.
        /// </summary>
        private bool isSubMenuShow      = false;
        private bool isTouchLock        = false;

        /// <summary>
        /// When true, OpenView leaves the event mask on the Loading layer instead of switching it
        /// to QuickMenu.
        /// </summary>
        private bool isTutorialPairing  = false;

        /// <summary>
        /// The objects are looked up by name; if "Load Manager" or "UI Root" is absent, Find
        /// returns null and the following member access throws.
        /// </summary>
        private void Start()
        {
            sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();
            trUiRoot = GameObject.Find("UI Root").transform;
            uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();

            m_GotoScene = GoToScene.Goto_None;
            m_ModeLorvovan = ModeLorvovan.None;

            m_UUID = new Core.Lorvovan.UUID("DF00", "DF01", "DF02", "DF11", "DF12");

            isEnableOpenButton  = true;

            // Any delegate assigned before Start runs is discarded here.
            statusBarModeChangeAction   = null;
            rollBackNetworkReceiveDone  = null;
            settingCloseAction          = null;

            // Only one of the two buttons is activated; the other keeps whatever state the scene
            // gave it.
            if(GlobalInstance.Instance.IsLogin == true)
            {
                buttonLogout.SetActive(true);
            }
            else
            {
                buttonSignIn.SetActive(true);
            }
        }
        
        /// <summary>
        /// Restricts input to the Loading layer during the animation; for a layer index of 8 the
        /// mask is 1 &lt;&lt; 8 = 256. m_GotoScene is left as is, so CloseView acts on whatever
        /// destination is already stored.
        /// </summary>
        public void ButtonClose()
        {
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
            gameObject.GetComponent<Animation>().Play("QuickMenu_Close");
        }

        /// <summary>
        /// Help is offered only in the main menu and single scenes; elsewhere a ComingSoon popup is
        /// shown and the menu stays open.
        /// </summary>
        public void ButtonHelp()
        {
            SceneLevel level = (SceneLevel)Application.loadedLevel;

            if (SceneLevel.SCENE_MAINMENU != level && SceneLevel.SCENE_SINGLE != level)
            {
                PopupManager.instance.CreatePopup(PopupMessage.ComingSoon, uiCamera, trUiRoot, null, null, null);
            }
            else
            {
                m_GotoScene = GoToScene.Goto_Help;
                gameObject.GetComponent<Animation>().Play("QuickMenu_Close");
                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
            }
        }

        /// <summary>
        /// Opens an external web page in the system browser.
        /// </summary>
        public void ButtonHomepage()
        {
            Application.OpenURL("http://www.homepage.example");
        }

        /// <summary>
        /// Inventory is refused in the drone, single and leaderboards scenes.
        /// </summary>
        public void ButtonInventory()
        {
            if (Application.loadedLevel == (int)SceneLevel.SCENE_DRONE ||
                Application.loadedLevel == (int)SceneLevel.SCENE_SINGLE ||
                Application.loadedLevel == (int)SceneLevel.SCENE_LEADERBOARDS)
            {
                PopupManager.instance.CreatePopup(PopupMessage.NotInService, uiCamera, trUiRoot, null, null, null);
            }
            else
            {
                m_GotoScene = GoToScene.Goto_Inventory;
                gameObject.GetComponent<Animation>().Play("QuickMenu_Close");
                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
            }
        }

        public void ButtonLogin()
        {
            sceneManager.MoveScene("Login");
        }

        /// <summary>
        /// Only acts while logged in. The done delegate is cleared before the disconnect packet is
        /// sent, so no completion callback runs for it. The button swap happens one second later
        /// through Invoke by method name, so renaming ChangeLoginButton stops the swap without a
        /// compile error.
        /// </summary>
        public void ButtonLogout()
        {
            if(GlobalInstance.Instance.IsLogin == true)
            {
                NetworkManager.instance.SetDoneDelegate(null, null);
                NetworkManager.instance.KeepConnect(new object[] { DorreniaPacket.CS_Packet.PCS_CLIENT_DISCONNECT });
                GlobalInstance.Instance.IsLogin = false;
                GlobalInstance.Instance.Logout = true;
                Invoke("ChangeLoginButton", 1f);
            }
        }

        /// <summary>
        /// In the blocked scenes a popup appears only while the menu is shown. In other scenes, a
        /// hidden menu loads MyInfo at once with no close animation, while a shown menu defers the
        /// load to CloseView.
        /// </summary>
        public void ButtonMyInfo()
        {
            if (Application.loadedLevel == (int)SceneLevel.SCENE_DRONE ||
                Application.loadedLevel == (int)SceneLevel.SCENE_SINGLE ||
                Application.loadedLevel == (int)SceneLevel.SCENE_LEADERBOARDS ||
                Application.loadedLevel == (int)SceneLevel.SCENE_RESULT)
            {
                if (isShow)
                {
                    PopupManager.instance.CreatePopup(PopupMessage.NotInService, uiCamera, trUiRoot, null, null, null);
                }
            }
            else
            {
                if (isShow == false)
                {
                    // A firmware version check is requested whenever a device is paired, in both
                    // branches.
                    if(PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
                    {
                        PairingManager.instance.SendCheckFirmVersion();
                    }
                    
                    StartCoroutine(LoadBundleMyInfo());
                }
                else
                {
                    if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
                    {
                        PairingManager.instance.SendCheckFirmVersion();
                    }

                    m_GotoScene = GoToScene.Goto_MyInfo;
                    gameObject.GetComponent<Animation>().Play("QuickMenu_Close");
                    uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
                }
            }
        }
      
        /// <summary>
        /// Refused in the drone scene. isShow is set before the open animation plays, and input
        /// goes to the Loading layer until OpenView switches it to QuickMenu.
        /// </summary>
        public void ButtonOpen()
        {
            if (Application.loadedLevel == (int)SceneLevel.SCENE_DRONE)
            {
                PopupManager.instance.CreatePopup(PopupMessage.NotInService, uiCamera, trUiRoot, null, null, null);
            }
            else
            {
                isShow = true;

                GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");
                gameObject.GetComponent<Animation>().Play("QuickMenu_Open");
            }
        }

        /// <summary>
        /// Bluetooth pairing prompts a disconnect with PopupYesDisconnectPairing as the yes
        /// handler, and Wi-Fi pairing shows a notice. With no pairing, background pairing is
        /// stopped before the menu closes toward the pairing panel; this path leaves the event mask
        /// unchanged.
        /// </summary>
        public void ButtonPairing()
        {
            if((PairingManager.instance.pairingMode == PairingManager.PairingMode.PairingBluetooth))
            {
                PopupManager.instance.CreatePopup(PopupMessage.WouldDisconnectLorvovan, uiCamera, trUiRoot, null, PopupYesDisconnectPairing, null);
            }
            else if(PairingManager.instance.pairingMode == PairingManager.PairingMode.PairingWifi)
            {
                PopupManager.instance.CreatePopup(PopupMessage.AlreadyPairing, uiCamera, trUiRoot, null, null, null);
            }
            else
            {
                PairingManager.instance.BackgroundPairing = false;
                PairingManager.instance.StopBackgroundWork();

                m_GotoScene = GoToScene.Goto_Pairing;
                gameObject.GetComponent<Animation>().Play("QuickMenu_Close");
            }
        }

        /// <summary>
        /// The pairing check comes first, so with no device paired the PleasePairing popup appears
        /// even in the drone, leaderboards and result scenes.
        /// </summary>
        public void ButtonModeChange()
        {
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
            {
                PopupManager.instance.CreateAutoPopup(PopupMessage.PleasePairing, uiCamera, trUiRoot);
            }
            else if (Application.loadedLevel == (int)SceneLevel.SCENE_DRONE || Application.loadedLevel == (int)SceneLevel.SCENE_LEADERBOARDS ||  Application.loadedLevel == (int)SceneLevel.SCENE_RESULT)
            {
                PopupManager.instance.CreateAutoPopup(PopupMessage.NotInService, uiCamera, trUiRoot);
            }
            else
            {
                // When hidden, the mode change runs at once; when shown, it waits for CloseView so
                // it runs after the menu has closed.
                if (isShow == false)
                {
                    if(statusBarModeChangeAction != null) 
                        statusBarModeChangeAction();
                }
                else
                {
                    m_GotoScene = GoToScene.Goto_LorvovanMode;
                    gameObject.GetComponent<Animation>().Play("QuickMenu_Close");
                    uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
                }
            }
        }

        /// <summary>
        /// The gyro is disabled and background pairing work is stopped before the application
        /// quits.
        /// </summary>
        public void ButtonQuit()
        {
            Input.gyro.enabled = false;

            PairingManager.instance.StopBackgroundWork();
            Application.Quit();
        }

        /// <summary>
        /// Blocked only in the drone scene, with a popup only while the menu is shown; like
        /// ButtonPairing, it does not touch the event mask before closing.
        /// </summary>
        public void ButtonSetting()
        {
            if (Application.loadedLevel == (int)SceneLevel.SCENE_DRONE)
            {
                if(isShow == true)
                {
                    PopupManager.instance.CreatePopup(PopupMessage.NotInService, uiCamera, trUiRoot, null, null, null);
                }
            }
            else
            {
                m_GotoScene = GoToScene.Goto_Setting;
                gameObject.GetComponent<Animation>().Play("QuickMenu_Close");
            }
        }

        /// <summary>
        /// Depth-first: sets the layer on trans, then recurses into every child, so the whole
        /// subtree ends on the same layer.
        /// </summary>
        private void ChangeLayersRecursively(Transform trans, string name)
        {
            trans.gameObject.layer = LayerMask.NameToLayer(name);

            foreach (Transform t in trans)
                ChangeLayersRecursively(t, name);
        }

        /// <summary>
        /// Invoked by name from ButtonLogout.
        /// </summary>
        private void ChangeLoginButton()
        {
            buttonSignIn.SetActive(true);
            buttonLogout.SetActive(false);
        }

        /// <summary>
        /// Clearing the destination first means CloseView only restores the mask and clears isShow.
        /// </summary>
        public void Close()
        {
            m_GotoScene = GoToScene.Goto_None;
            gameObject.GetComponent<Animation>().Play("QuickMenu_Close");
        }

        /// <summary>
        /// RollBackEventMask runs first; each loader coroutine runs synchronously only up to its
        /// first yield, so its own ChangeEventMask happens later, after the download, and wins over
        /// this rollback. For example, Goto_Setting makes the loading indicator appear now and the
        /// SubMenu1 mask apply once the bundle is ready.
        /// </summary>
        public void CloseView()
        {
            GlobalInstance.Instance.RollBackEventMask(uiCamera);

            switch (m_GotoScene)
            {
                case GoToScene.Goto_Inventory:
                    StartCoroutine(LoadBundleInventory());
                    isSubMenuShow = true;
                    break;
                case GoToScene.Goto_Pairing:
                    StartCoroutine(LoadBundlePairing());
                    isSubMenuShow = true;
                    break;
                case GoToScene.Goto_Setting:
                    StartCoroutine(LoadBundleSetting());
                    isSubMenuShow = true;
                    break;
                case GoToScene.Goto_LorvovanMode:
                    if(statusBarModeChangeAction != null)
                        statusBarModeChangeAction();
                    break;
                case GoToScene.Goto_MyInfo:
                    StartCoroutine(LoadBundleMyInfo());
                    isSubMenuShow = true;
                    break;
                case GoToScene.Goto_Help:
                    StartCoroutine(LoadBundleHelp());
                    isSubMenuShow = true;
                    break;
            }

            // Resetting here means a later close with no button press loads nothing.
            m_GotoScene = GoToScene.Goto_None;
            isShow = false;
        }

        /// <summary>
        /// Passed to HelpMain as its destroy action; frees the panel, restores the mask and
        /// notifies rollBackNetworkReceiveDone.
        /// </summary>
        private void DestroyHelp()
        {
            Debug.Log("1.DestroyHelp");

            Destroy(help);
            help = null;

            isSubMenuShow = false;
            GlobalInstance.Instance.RollBackEventMask(uiCamera);

            if(rollBackNetworkReceiveDone != null) rollBackNetworkReceiveDone();
        }

        private void DestroyInventory()
        {
            Destroy(m_Inventory);
            m_Inventory = null;
            isSubMenuShow = false;
            GlobalInstance.Instance.RollBackEventMask(uiCamera);

            if (rollBackNetworkReceiveDone != null) rollBackNetworkReceiveDone();
        }

        /// <summary>
        /// Unlike Help, Inventory and Shop, this does not invoke rollBackNetworkReceiveDone.
        /// </summary>
        private void DestroyMyInfo()
        {
            Destroy(myInfo);
            myInfo = null;
            isSubMenuShow = false;
            GlobalInstance.Instance.RollBackEventMask(uiCamera);
        }

        /// <summary>
        /// Guards against a null panel, and neither restores the event mask nor invokes any
        /// callback.
        /// </summary>
        private void DestroyPairing()
        {
            if (pairingObject != null)
            {
                Destroy(pairingObject);
                pairingObject = null;
            }

            isSubMenuShow = false;
        }

        /// <summary>
        /// When a device is paired, trim data is sent half a second later through Invoke by name.
        /// The mask rollback and settingCloseAction run immediately, before that send.
        /// </summary>
        private void DestroySetting()
        {
            Destroy(settingObject);
            settingObject = null;
            isSubMenuShow = false;

            if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
            {
                Invoke("SendTrimData", 0.5f);
            }

            GlobalInstance.Instance.RollBackEventMask(uiCamera);
            if (settingCloseAction != null)
                settingCloseAction();
        }

        private void DestroyShop()
        {
            Destroy(shopBundle);
            shopBundle = null;
            isSubMenuShow = false;
            GlobalInstance.Instance.RollBackEventMask(uiCamera);

            if (rollBackNetworkReceiveDone != null) rollBackNetworkReceiveDone();
        }

        /// <summary>
        /// Together with EnableOpenButton, toggles buttonOpen only on an actual state change.
        /// </summary>
        public void DisableOpenButton()
        {
            if (isEnableOpenButton)
            {
                isEnableOpenButton = false;
                buttonOpen.SetActive(false);
            }
        }

        public void EnableOpenButton()
        {
            if (isEnableOpenButton == false)
            {
                isEnableOpenButton = true;
                buttonOpen.SetActive(true);
            }
        }

        /// <summary>
        /// Returns page 1 outside the single scene. In it, a null m_LorvovanState gives page 3.
        /// Flight modes give 7 for flightControlType 1, otherwise 3 or 4 with flightMode 1 and 5 or
        /// 6 without, picking the lower page for control Mode1. Drive modes give 10 for Type1,
        /// otherwise 8 for Mode1 and 9 for the rest. Example: flight mode, control type 2,
        /// flightMode 0, control Mode2 gives 6.
        /// </summary>
        private int GetHelpPageNum()
        {
            int pageNum = 1;

            switch (Application.loadedLevel)
            {
                case (int)SceneLevel.SCENE_SINGLE:
                    if (PairingManager.instance.m_LorvovanState == null)
                        pageNum = 3;
                    else
                    {
                        if (PairingManager.instance.m_LorvovanState.modeLorvovan != ModeLorvovan.Drive && PairingManager.instance.m_LorvovanState.modeLorvovan != ModeLorvovan.DriveFPV)
                        {
                            if (GlobalInstance.Instance.droneSetting.flightControlType == 1u)
                                pageNum = 7;
                            else
                            {
                                if (GlobalInstance.Instance.droneSetting.flightMode == 1u)
                                    pageNum = GlobalInstance.Instance.droneSetting.flightControlMode == (uint)LanneBex.Etc.NativeMainBridge.FlightControlMode.Mode1 ? 3 : 4;
                                else
                                    pageNum = GlobalInstance.Instance.droneSetting.flightControlMode == (uint)LanneBex.Etc.NativeMainBridge.FlightControlMode.Mode1 ? 5 : 6;
                            }
                        }
                        else
                        {
                            if (GlobalInstance.Instance.droneSetting.driveControlType == (uint)LanneBex.Etc.NativeMainBridge.DriveControlType.Type1)
                                pageNum = 10;
                            else
                                pageNum = GlobalInstance.Instance.droneSetting.driveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode1 ? 8 : 9;
                        }
                    }
                    break;
            }

            return pageNum;
        }

        /// <summary>
        /// Wrapper so DestroySetting can schedule the send with Invoke by name.
        /// </summary>
        private void SendTrimData()
        {
            PairingManager.instance.SendTrimData();
        }

        public void TouchLock(bool _lock)
        {
            isTouchLock = _lock;
        }

        /// <summary>
        /// Assigning parent keeps the world transform, so local scale and position are reset
        /// afterward to place the panel at the root's origin at unit scale.
        /// </summary>
        private void SetTransform(Transform trans)
        {
            trans.parent = trUiRoot;
            trans.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            trans.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        }

        public void SetTutorialPairing(bool _isTutorial)
        {
            isTutorialPairing = _isTutorial;
        }

        public bool IsShow()
        {
            return isShow;
        }

        public bool IsSubMenuShow()
        {
            return isSubMenuShow;
        }

        public bool IsTouchLock()
        {
            return isTouchLock;
        }

        /// <summary>
        /// Loads from the local bundle path. On error nothing is instantiated, and the mask stays
        /// where CloseView's rollback left it. Unload(false) frees the bundle's loaded data while
        /// keeping the instantiated panel, and Dispose runs on both paths.
        /// </summary>
        private IEnumerator LoadBundleHelp()
        {
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Help.unity3d");
            WWW wHelp = new WWW(stpath);
            yield return wHelp;

            if (wHelp.error == null)
            {
                help = Instantiate(wHelp.assetBundle.mainAsset) as GameObject;

                help.GetComponent<LanneBex.Help.HelpMain>().destroyAction = DestroyHelp;
                // The help page is chosen when the panel loads, from the scene and drone settings
                // at that moment.
                help.GetComponent<LanneBex.Help.HelpMain>().SetViewPage(GetHelpPageNum());
                help.GetComponent<LanneBex.Help.HelpMain>().SetUICamera(uiCamera);
                SetTransform(help.transform);
                GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu2");

                wHelp.assetBundle.Unload(false);
            }
            wHelp.Dispose();
            yield return 0;
        }

        /// <summary>
        /// The Inventory panel receives input on its own "Inventory" layer rather than SubMenu1.
        /// </summary>
        private IEnumerator LoadBundleInventory()
        {
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Inventory.unity3d");
            WWW wInventory = new WWW(stpath);
            yield return wInventory;

            if (wInventory.error == null)
            {
                m_Inventory = Instantiate(wInventory.assetBundle.mainAsset) as GameObject;

                m_Inventory.GetComponent<LanneBex.Slot.Inventory>().m_DestroyAction = DestroyInventory;
                m_Inventory.GetComponent<LanneBex.Slot.Inventory>().SetCamera(uiCamera);
                SetTransform(m_Inventory.transform);
                GlobalInstance.Instance.ChangeEventMask(uiCamera, "Inventory");

                wInventory.assetBundle.Unload(false);
            }
            wInventory.Dispose();
            yield return 0;
        }

        /// <summary>
        /// The loading indicator covers the download and stays one more frame after Dispose before
        /// it is hidden.
        /// </summary>
        private IEnumerator LoadBundleMyInfo()
        {
            loading.SetActive(true);
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "MyInfo.unity3d");
            WWW wMyInfo = new WWW(stpath);
            yield return wMyInfo;

            if (wMyInfo.error == null)
            {
                myInfo = Instantiate(wMyInfo.assetBundle.mainAsset) as GameObject;

                myInfo.GetComponent<MyInfo>().destoryAction = DestroyMyInfo;
                SetTransform(myInfo.transform);
                GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");

                wMyInfo.assetBundle.Unload(false);
            }
            wMyInfo.Dispose();
            yield return 0;

            loading.SetActive(false);
        }

        /// <summary>
        /// The Pairing panel frees itself through DestroyPairing, which does not restore the event
        /// mask.
        /// </summary>
        private IEnumerator LoadBundlePairing()
        {
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Pairing.unity3d");
            WWW wPairing = new WWW(stpath);
            yield return wPairing;

            if (wPairing.error == null)
            {
                pairingObject = Instantiate(wPairing.assetBundle.mainAsset) as GameObject;

                pairingObject.GetComponent<Pairing>().DestroyAction = DestroyPairing;
                SetTransform(pairingObject.transform);
                GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");

                wPairing.assetBundle.Unload(false);
            }
            wPairing.Dispose();
            yield return 0;
        }

        /// <summary>
        /// Here the loading indicator is hidden right after Dispose, with no extra frame yield.
        /// </summary>
        private IEnumerator LoadBundleSetting()
        {
            loading.SetActive(true);
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Setting.unity3d");
            WWW wSetting = new WWW(stpath);
            yield return wSetting;

            if (wSetting.error == null)
            {
                settingObject = Instantiate(wSetting.assetBundle.mainAsset) as GameObject;                

                SetTransform(settingObject.transform);
                settingObject.GetComponent<Setting>().m_DestorySettingAction = DestroySetting;
                GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");

                wSetting.assetBundle.Unload(false);
            }
            wSetting.Dispose();

            loading.SetActive(false);
        }

        /// <summary>
        /// Hands the shop this QuickMenu and the UI camera, then moves input to SubMenu1 the same
        /// way as the other panels.
        /// </summary>
        private IEnumerator LoadBundleShop()
        {
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Shop.unity3d");
            WWW wShop = new WWW(stpath);
            yield return wShop;

            if (wShop.error == null)
            {
                shopBundle = Instantiate(wShop.assetBundle.mainAsset) as GameObject;

                shopBundle.GetComponent<LanneBex.Shop.ShopMain>().destoryAction = DestroyShop;
                shopBundle.GetComponent<LanneBex.Shop.ShopMain>().SetQuickMenu(this);
                shopBundle.GetComponent<LanneBex.Shop.ShopMain>().SetUICamera(uiCamera);
                SetTransform(shopBundle.transform);
                GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");

                wShop.assetBundle.Unload(false);
            }
            wShop.Dispose();
            yield return 0;
        }

        /// <summary>
        /// Gives the QuickMenu layer input; during tutorial pairing the mask stays on Loading as
        /// ButtonOpen set it.
        /// </summary>
        public void OpenView()
        {
            if (!isTutorialPairing)
            {
                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("QuickMenu");
            }
        }
        
        /// <summary>
        /// Background pairing is turned off before the disconnect request is sent for the stored
        /// pairing device address.
        /// </summary>
        private void PopupYesDisconnectPairing()
        {
            Debug.Log("1.PopupYesDisconnectPairing");
            PairingManager.instance.BackgroundPairing = false;
            BLE.Bridge.BluetoothBridge.Instance.DisconnectFromPeripheralWithIdentifier(GlobalInstance.Instance.PairingDevice.address, null);
        }

        /// <summary>
        /// Only resets the stored mode to None; nothing else in this class changes it.
        /// </summary>
        public void ResetLorvovanMode()
        {
            m_ModeLorvovan = ModeLorvovan.None;
        }
    }
}
