/*
 * Runs a device-pairing menu through five pages: choosing Bluetooth or Wi-Fi, waiting on a scan or
 * connect, listing nearby devices, renaming one, and a Wi-Fi failure page. Start registers
 * callbacks on PairingManager. Its scan-end, connect-success and connect-failure events then move
 * the menu between pages, and the close path clears those callbacks before calling DestroyAction.
 * After a Bluetooth scan, SortAndFindMyList and SetList turn PairingManager's device list into up
 * to 20 rows, which the CheckUpdateRssi coroutine refreshes while RSSI scanning runs. myDevice,
 * selectDevice and changeNameList carry the stored device, the user's choice and local renames
 * across each refresh.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Core.Lorvovan;
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Security;

namespace Lorvovan.Menu
{
    public class Pairing : MonoBehaviour
    {
        /// <summary>
        /// Invoked with no null check when the menu finishes closing or a scan finds nothing, so it
        /// must be assigned before either can happen.
        /// </summary>
        public Action DestroyAction;
        public GameObject main;

        /// <summary>
        /// Page one leads to Bluetooth or Wi-Fi, page two shows search or connect progress, page
        /// three lists devices, page four renames and page five follows a Wi-Fi failure.
        /// </summary>
        public GameObject pageOne;
        public GameObject pageTwo;
        public GameObject pageThree;
        public GameObject pageFour;
        public GameObject pageFive;

        public GameObject searchText;
        public GameObject connectText;

        /// <summary>
        /// Each button is an Off/On object pair toggled together; its label is black while On is
        /// shown and white while Off is shown.
        /// </summary>
        public GameObject buttonChangeNameOff;
        public GameObject buttonChangeNameOn;
        public GameObject buttonConnectOff;
        public GameObject buttonConnectOn;
        public GameObject buttonCreateNameOff;
        public GameObject buttonCreateNameOn;

        public UILabel buttonChangeNameLabel;
        public UILabel buttonConnectLabel;
        public UILabel buttonCreateLabel;

        public Transform trScanListGrid;
        public UIScrollView uiScrollView;

        public UIInput uiInputNickname;
        public UILabel uiNicknameLabel;

        private GameObject loadingBarObject;
        private Transform trUiRoot;
        private UICamera uiCamera;
        private StatusBar uiStatusBar;
        /// <summary>
        /// Fixed pool of 20 rows built by CreateList; devices past the 20th are not displayed.
        /// </summary>
        private BluetoothScanDevice[] scanList;
        private LanneBex.Manager.StringManager textManager;

        /// <summary>
        /// Local renames from page four, matched by address in SetList so they override scanned and
        /// stored names on every refresh.
        /// </summary>
        private Devices changeNameList;
        /// <summary>
        /// The scanned device matching a stored pairing, drawn with its box on; an empty address
        /// means none is in range.
        /// </summary>
        private Device myDevice;
        /// <summary>
        /// The chosen row; an empty address means nothing is chosen and the rename and connect
        /// buttons are off.
        /// </summary>
        private Device selectDevice;

        /// <summary>
        /// Reference time for CheckUpdateRssi; a list refresh runs once Time.time is 1.5 s past it.
        /// </summary>
        private float checkRssiTime;
        private bool isDataLoading;
        private bool isFindMyDevice;
        /// <summary>
        /// Set only by a Bluetooth connect failure, so that EndCloseAni shows the failure popup
        /// after the close animation.
        /// </summary>
        private bool isPairingFail;
        /// <summary>
        /// Cleared to let CheckUpdateRssi exit once it has no timer or scroll work pending.
        /// </summary>
        private bool isUpdateRssi;
        private int rssiCount;

        /// <summary>
        /// Tutorial hooks supplied through SetTutorialAction; each is called only when non-null.
        /// </summary>
        private Action<bool> tutorialEndScanAction;
        private Action tutorialEndPairingSelectAction;
        private Action tutorialPairingSelectCancelAction;
        private Action tutorialSelectAction;
        private Action tutorialConnectAction;
        private Action tutorialCancelAction;
        private Action tutorialChangeName;

        void Start()
        {
            trUiRoot = GameObject.Find("UI Root").transform;
            uiCamera = trUiRoot.FindChild ("Camera").GetComponent<UICamera> ();
            uiStatusBar = trUiRoot.FindChild("StatusBar(Clone)").GetComponent<StatusBar>();

            myDevice = new Device ();
            selectDevice = new Device ();
            changeNameList = new Devices ();

            textManager = GetComponent<StringManager>();
            // LoadStringData sets isDataLoading before its first yield, so starting it first makes
            // WaitLoadScene wait; in the reverse order LoadPairing would run at once.
            StartCoroutine(LoadStringData());
            StartCoroutine(WaitLoadScene());

            // ClearPairingNotification undoes this in EndCloseAni and in the empty-scan branch of
            // EndSearch.
            RegistryPairingNotification ();
        }
        
        public void ButtonBluetooth()
        {
            pageOne.SetActive(false);
            pageTwo.SetActive(true);
            searchText.SetActive(true);

            // Background work is stopped before the scan; when the scan ends, PairingManager calls
            // EndSearch through the callback registered in Start.
            PairingManager.instance.StopBackgroundWork();
            PairingManager.instance.BluetoothScan(pageTwo.transform, true, false);

            if(tutorialEndPairingSelectAction != null)
                tutorialEndPairingSelectAction();
        }

        private void ChangeLayersRecursively(Transform trans, string name)
        {
            trans.gameObject.layer = LayerMask.NameToLayer (name);

            foreach (Transform child in trans)
            {
                ChangeLayersRecursively (child, name);
            }
        }

        /// <summary>
        /// Runs after each RSSI refresh to drop devices that left the scan list: a vanished
        /// selection is cleared and its buttons turned off, and a vanished myDevice loses its box.
        /// </summary>
        private void CheckSelectAddress()
        {
            bool selectDeviceFind = false;
            bool myDeviceFind = false;

            for(int i=0;i<PairingManager.instance.bluetoothScanDevices.listDevices.Count;i++)
            {
                if(selectDevice.address.Equals(PairingManager.instance.bluetoothScanDevices.listDevices[i].address))
                {
                    selectDeviceFind = true;
                    // When the selected row is also myDevice, the else-if below is skipped for
                    // that entry, so myDevice has to be marked found here.
                    if(selectDevice.address.Equals(myDevice.address))
                    {
                        myDeviceFind = true;
                    }
                }
                else if(myDevice.address.Equals(PairingManager.instance.bluetoothScanDevices.listDevices[i].address))
                {
                    myDeviceFind = true;
                }
            }

            if(selectDeviceFind == false)
            {
                selectDevice.address = string.Empty;
                selectDevice.name = string.Empty;

                buttonChangeNameOff.SetActive(true);
                buttonChangeNameOn.SetActive(false);
                buttonConnectOff.SetActive(true);
                buttonConnectOn.SetActive(false);

                buttonChangeNameLabel.color = new Color(1f, 1f, 1f);
                buttonConnectLabel.color = new Color(1f, 1f, 1f);
            }

            if(myDeviceFind == false)
            {
                isFindMyDevice = false;
                myDevice.address = string.Empty;
                myDevice.name = string.Empty;
            }
        }

        /// <summary>
        /// Polls every 0.05 s and takes one branch per tick in priority order, exiting only when
        /// isUpdateRssi is false and no timer or scroll work applies. Example: StartUpdateRssi at
        /// t=10 sets the reference to 11, so the first refresh comes at t=12.5; an RSSI signal at
        /// t=11.2 moves it to t=12.7.
        /// </summary>
        private IEnumerator CheckUpdateRssi()
        {
            bool isEnd = false;
            float checkListTime = 0f;
            float checkMoveScrollTime = 0f;
            bool isUpdateScroll = false;

            while (isEnd == false)
            {
                yield return new WaitForSeconds(0.05f);

               checkListTime = Time.time - checkRssiTime;

                if(checkListTime >= 1.5f)
                {
                    // Pushing the reference 100 s ahead stops repeat refreshes until
                    // PairingManager raises IsScanRssi again, which restarts the 1.5 s wait.
                    checkRssiTime = Time.time + 100f;
                    CheckSelectAddress ();
                    SetList();
                    // Scrollbars are updated on the next tick, after SetList has rearranged the
                    // rows.
                    isUpdateScroll = true;
                }
                else if(PairingManager.instance.IsScanRssi == true)
                {
                    PairingManager.instance.IsScanRssi = false;
                    checkRssiTime = Time.time;
                }
                else if(isUpdateScroll == true)
                {
                    isUpdateScroll = false;
                    // The forced scroll move is held for 0.5 s, then cleared by the following
                    // branch.
                    uiScrollView.IsForceMoveScroll = true;
                    checkMoveScrollTime = Time.time;
                    uiScrollView.UpdateScrollbars();
                }
                else if(uiScrollView.IsForceMoveScroll == true && Time.time - checkMoveScrollTime > 0.5f)
                {
                    uiScrollView.IsForceMoveScroll = false;
                }
                else if(isUpdateRssi == false)
                {
                    // Reached only when no earlier branch applies, so a refresh already due still
                    // runs once after isUpdateRssi is cleared.
                    isEnd = true;
                }
            }
        }

        /// <summary>
        /// Nulls the callbacks set in RegistryPairingNotification so PairingManager stops calling
        /// into this menu once it is torn down.
        /// </summary>
        private void ClearPairingNotification()
        {
            PairingManager.instance.pairingMenuBtCompleteAction = null; 
            PairingManager.instance.pairingMenuBtConnectFailAction = null; 
            PairingManager.instance.pairingMenuBtEndScanAction = null;
            PairingManager.instance.pairingMenuWifiCompleteAction = null; 
            PairingManager.instance.pairingMenuWifiConnectFailAction = null; 
        }

        /// <summary>
        /// Instantiates 20 row prefabs under the grid, 110 units apart going down: row 0 at y=0,
        /// row 1 at -110, row 19 at -2090. Every row reports clicks to SelectDeviceAction.
        /// </summary>
        private void CreateList()
        {
            float startY = 0f;
            scanList = new BluetoothScanDevice[20];

            for(int i=0;i<20;i++)
            {
                GameObject obj = Instantiate(Resources.Load("Pairing/BluetoothScanList")) as GameObject;

                obj.transform.parent = trScanListGrid;
                obj.transform.localScale = new Vector3(1, 1, 1);
                obj.transform.localPosition = new Vector3(0, startY, 0);

                scanList [i] = obj.GetComponent <BluetoothScanDevice>();
                scanList[i].selectDeviceAction = SelectDeviceAction;

                startY = startY - 110f;
            }
        }

        private void CreateLoadingBar()
        {
            if (loadingBarObject != null)
                return;

            loadingBarObject = Instantiate(Resources.Load("Common/LoadingBar_Normal")) as GameObject;
            // 깜빡거림 제거용
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");
            loadingBarObject.transform.parent = uiCamera.transform;
            loadingBarObject.transform.localScale = new Vector3(1, 1, 1);
            loadingBarObject.transform.localPosition = new Vector3(0, 0, -700f);
        }

        /// <summary>
        /// Enables the create button only when the input holds at least one character, matching the
        /// length check in ButtonCreateName.
        /// </summary>
        public void OnChangeNickname()
        {
            if(uiInputNickname.value.Length < 1)
            {
                buttonCreateNameOff.SetActive(true);
                buttonCreateNameOn.SetActive(false);
                buttonCreateLabel.color = new Color(1f, 1f, 1f);
            }
            else
            {
                buttonCreateNameOff.SetActive(false);
                buttonCreateNameOn.SetActive(true);
                buttonCreateLabel.color = new Color(0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Bluetooth connect failure callback; the popup is deferred to EndCloseAni so it appears
        /// after the menu closes.
        /// </summary>
        private void PairingFailAction()
        {
            isPairingFail = true;
            main.GetComponent<Animation>().Play("Pairing_close");
        }

        /// <summary>
        /// Success only sets BackgroundPairing and closes; no popup follows since isPairingFail
        /// stays false.
        /// </summary>
        private void PairingSuccessAction()
        {
            PairingManager.instance.BackgroundPairing = true;
            main.GetComponent<Animation>().Play("Pairing_close");
        }

        /// <summary>
        /// Finishes a close: restores the camera event mask, shows the failure popup if flagged,
        /// unhooks the callbacks, then calls DestroyAction.
        /// </summary>
        public void EndCloseAni()
        {
            LanneBex.Global.GlobalInstance.Instance.RollBackEventMask(uiCamera);

            if(isPairingFail == true)
                LanneBex.Manager.PopupManager.instance.CreateAutoPopup(LanneBex.Manager.PopupMessage.Pairing_Fail, uiCamera, trUiRoot);

            ClearPairingNotification();
            DestroyAction();
        }
        
        /// <summary>
        /// Scan-end callback that resets both devices so SortAndFindMyList picks them again from
        /// the new list. With at least one device it builds rows and starts RSSI updates. With none
        /// it tears the menu down directly, as EndCloseAni would, and reports false to the
        /// tutorial.
        /// </summary>
        private void EndSearch()
        {
            isFindMyDevice = false;
            myDevice.address = string.Empty;
            myDevice.name = string.Empty;
            selectDevice.address = string.Empty;
            selectDevice.name = string.Empty;
            
            pageTwo.SetActive(false);
            pageThree.SetActive(true);
            searchText.SetActive(false);
            
            if(PairingManager.instance.bluetoothScanDevices.listDevices != null && PairingManager.instance.bluetoothScanDevices.listDevices.Count > 0)
            {
                CreateList();
                SetList();
                StartUpdateRssi();

                if(tutorialEndScanAction != null)
                    tutorialEndScanAction(true);
            }
            else
            {
                LanneBex.Global.GlobalInstance.Instance.RollBackEventMask(uiCamera);
                LanneBex.Manager.PopupManager.instance.CreateAutoPopup(LanneBex.Manager.PopupMessage.NoSearchLanneBex, uiCamera, trUiRoot);
                ClearPairingNotification();
                DestroyAction();

                if(tutorialEndScanAction != null)
                    tutorialEndScanAction(false);
            }
        }

        /// <summary>
        /// Turns on rename and connect once a device is selected, by a click or by matching a
        /// stored pairing.
        /// </summary>
        private void EnablePageThreeButton()
        {
            buttonChangeNameOff.SetActive(false);
            buttonChangeNameOn.SetActive(true);
            buttonConnectOff.SetActive(false);
            buttonConnectOn.SetActive(true);
            
            buttonChangeNameLabel.color = new Color(0f, 0f, 0f);
            buttonConnectLabel.color = new Color(0f, 0f, 0f);
        }

        /// <summary>
        /// Loads the string asset bundle under BundlePath and hands its main asset to the
        /// StringManager.
        /// </summary>
        private IEnumerator LoadStringData()
        {
            isDataLoading = true;
            
            string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Pairing.unity3d");
            WWW wData = new WWW(stpath);
            
            yield return wData;
            
            // On error no text asset is set, but isDataLoading is still cleared below, so
            // WaitLoadScene does not wait forever.
            if(wData.error == null)
            {
                Resources.UnloadUnusedAssets();
                
                TextAsset textAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
                // Unload(false) releases the bundle while keeping the instantiated TextAsset.
                wData.assetBundle.Unload(false);
                
                textManager.SetTextAsset(textAsset);
            }
            
            wData.Dispose();
            isDataLoading = false;
        }

        private void RegistryPairingNotification()
        {
            PairingManager.instance.pairingMenuBtCompleteAction = PairingSuccessAction;
            PairingManager.instance.pairingMenuBtConnectFailAction = PairingFailAction;
            PairingManager.instance.pairingMenuBtEndScanAction = EndSearch;
            PairingManager.instance.pairingMenuWifiCompleteAction = WifiConnectSuccessAction;
            PairingManager.instance.pairingMenuWifiConnectFailAction = WifiConnectFailAction;
        }

        public void ButtonConnect()
        {
            // The selection is published through GlobalInstance before BluetoothConnect starts.
            GlobalInstance.Instance.PairingDevice = selectDevice;

            // RSSI refreshes are stopped while connecting; the result comes back through
            // PairingSuccessAction or PairingFailAction.
            isUpdateRssi = false;
            PairingManager.instance.CancelScanRssi();

            pageThree.SetActive(false);
            pageTwo.SetActive(true);
            searchText.SetActive(false);
            connectText.SetActive(true);

            PairingManager.instance.BluetoothConnect(pageTwo.transform, true, false);

            // The connect hook fires once and is then nulled; ButtonWifi uses the same hook.
            if(tutorialConnectAction != null)
            {
                tutorialConnectAction();
                tutorialConnectAction = null;
            }
        }

        /// <summary>
        /// Leaves page four and restarts the RSSI updates that ButtonChangeName stopped;
        /// ButtonCreateName also ends here.
        /// </summary>
        public void ButtonCancelName()
        {
            uiInputNickname.value = string.Empty;
            uiNicknameLabel.text = string.Empty;
            
            pageFour.SetActive(false);
            pageThree.SetActive(true);

            StartUpdateRssi();

            if(tutorialChangeName != null)
                tutorialChangeName();
        }

        /// <summary>
        /// Applies the nickname to selectDevice, changeNameList and the matching scan entry, then
        /// redraws. changeNameList is what keeps the name across refreshes, since SortAndFindMyList
        /// replaces stored devices with their saved nickname.
        /// </summary>
        public void ButtonCreateName()
        {
            if(uiInputNickname.GetComponent<UIInput>().value.Length < 1)
                return;

            Device newDevice = (Device)selectDevice.Clone();
            newDevice.name = uiInputNickname.GetComponent<UIInput>().value;

            selectDevice.name = uiInputNickname.GetComponent<UIInput>().value;
            changeNameList.add(newDevice.name, newDevice.address);

            // Only the first scan entry with that address is renamed.
            for(int i=0; i<PairingManager.instance.bluetoothScanDevices.listDevices.Count; i++)
            {
                if(newDevice.address.Equals(PairingManager.instance.bluetoothScanDevices.listDevices[i].address))
                {
                    PairingManager.instance.bluetoothScanDevices.listDevices[i].name = newDevice.name;
                    break;
                }
            }

            SetList();
            ButtonCancelName();
        }

        /// <summary>
        /// Stops RSSI refreshes so the list does not change under the rename page.
        /// </summary>
        public void ButtonChangeName()
        {
            isUpdateRssi = false;
            PairingManager.instance.CancelScanRssi();

            pageThree.SetActive(false);
            pageFour.SetActive(true);

            if(tutorialChangeName != null)
                tutorialChangeName();
        }

        /// <summary>
        /// Closes after a Wi-Fi failure; isPairingFail stays false, so EndCloseAni adds no second
        /// popup to the one WifiConnectFailAction showed.
        /// </summary>
        public void ButtonPageFiveOk()
        {
            main.GetComponent<Animation>().Play("Pairing_close");
        }

        public void ButtonPageOneCancel()
        {
            main.GetComponent<Animation>().Play("Pairing_close");

            if(tutorialPairingSelectCancelAction != null)
                tutorialPairingSelectCancelAction();
        }

        /// <summary>
        /// RSSI scanning is cancelled before closing; the cancel hook fires once and is then
        /// nulled.
        /// </summary>
        public void ButtonPageThreeCancel()
        {
            isUpdateRssi = false;
            PairingManager.instance.CancelScanRssi();

            main.GetComponent<Animation>().Play("Pairing_close");

            if(tutorialCancelAction != null)
            {
                tutorialCancelAction();
                tutorialCancelAction = null;
            }
        }

        public void ButtonWifi()
        {
            // Refused with a popup while PairingManager is in any mode other than None; otherwise
            // it goes straight to connecting, with no scan or device list.
            if(PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
            {
                LanneBex.Manager.PopupManager.instance.CreateAutoPopup(LanneBex.Manager.PopupMessage.AlreadyPairing, uiCamera, trUiRoot);
                return;
            }

            pageOne.SetActive(false);
            pageTwo.SetActive(true);
            searchText.SetActive(false);
            connectText.SetActive(true);

            PairingManager.instance.StopBackgroundWork();
            PairingManager.instance.WifiConnect(pageTwo.transform, true, false);

            if(tutorialConnectAction != null)
            {
                tutorialConnectAction();
                tutorialConnectAction = null;
            }
        }

        /// <summary>
        /// Row click handler: checks each row whose address matches and unchecks the rest, then
        /// stores that address and name in selectDevice.
        /// </summary>
        public void SelectDeviceAction(string _address)
        {
            for(int i=0;i<scanList.Length;i++)
            {
                if(_address.Equals(scanList[i].GetAddress()))
                {
                    scanList[i].EnableCheck();

                    EnablePageThreeButton();
                    selectDevice.address = _address;
                    selectDevice.name = scanList[i].GetName();
                }
                else
                {
                    scanList[i].DisableCheck();
                }
            }

            if(tutorialSelectAction != null)
                tutorialSelectAction();
        }

        /// <summary>
        /// Re-sorts the scan list and fills the rows in order, disabling rows past the device
        /// count. Each row's name is set in this order: the scanned name, then myDevice's name for
        /// the stored device, then any local rename, with the last matching rename winning.
        /// </summary>
        private void SetList()
        {
            SortAndFindMyList ();

            for (int i=0; i<scanList.Length; i++)
            {
                if(i < PairingManager.instance.bluetoothScanDevices.listDevices.Count)
                {
                    scanList[i].gameObject.SetActive(true);
                    scanList[i].SetName(PairingManager.instance.bluetoothScanDevices.listDevices[i].name, PairingManager.instance.bluetoothScanDevices.listDevices[i].address);
                    scanList[i].SetRssi(Convert.ToInt32(PairingManager.instance.bluetoothScanDevices.listDevices[i].rssi));
                    // Check and box are reset before being set again, so rows whose device moved
                    // keep no stale marks.
                    scanList[i].DisableCheck();
                    scanList[i].DisableBoxOn();

                    if(isFindMyDevice == true && myDevice.address.Equals(PairingManager.instance.bluetoothScanDevices.listDevices[i].address))
                    {
                        scanList[i].EnableBoxOn();
                        scanList[i].SetName(myDevice.name);
                        if(myDevice.address.Equals(selectDevice.address) == true)
                            scanList[i].EnableCheck();
                    }
                    else if(selectDevice.address.Equals(PairingManager.instance.bluetoothScanDevices.listDevices[i].address))
                    {
                        scanList[i].EnableCheck();
                    }

                    if (changeNameList.listDevices != null)
                    {
                        for(int j=0;j<changeNameList.listDevices.Count;j++)
                        {
                            if (changeNameList.listDevices [j].address.Equals (PairingManager.instance.bluetoothScanDevices.listDevices [i].address))
                            {
                                scanList [i].SetName (changeNameList.listDevices [j].name);
                            }
                        }
                    }
                }
                else
                {
                    scanList[i].Disable();
                }
            }
        }

        private void SetTransform(Transform trans)
        {
            trans.parent = trUiRoot;
            trans.localScale = new Vector3(1, 1, 1);
            trans.localPosition = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Connect and cancel hooks are nulled after their first call; the others run each time.
        /// </summary>
        public void SetTutorialAction(Action<bool> endScan, Action endPairingSelectAction, Action pairingSelectCancelAction, Action selectLorvovan, Action connectLorvovan, Action cancelPairing, Action changeName)
        {
            tutorialEndScanAction = endScan;
            tutorialEndPairingSelectAction = endPairingSelectAction;
            tutorialPairingSelectCancelAction = pairingSelectCancelAction;
            tutorialSelectAction = selectLorvovan;
            tutorialConnectAction = connectLorvovan;
            tutorialCancelAction = cancelPairing;
            tutorialChangeName = changeName;
        }

        /// <summary>
        /// Sorts by RSSI descending, compared as integers (for example -45 before -70). It then
        /// pulls each device that matches a stored pairing to the front, in stored order, renamed
        /// to its saved nickname.
        /// </summary>
        private void SortAndFindMyList()
        {
            PairingManager.instance.bluetoothScanDevices.listDevices.Sort(
                delegate(Device left, Device right)
                {
                    return Convert.ToInt32(right.rssi).CompareTo(Convert.ToInt32(left.rssi));
                }
            );

            // 만약 스캔되는 리스트중에 현재 InactiveDevice 리스트에 있으면 해당 디바이스는 무조건 최상위로 올려야 함.
            if(SecurityPlayerPrefs.Instance.m_Pairing.Count > 0 && PairingManager.instance.bluetoothScanDevices.listDevices.Count > 0)
            {
                // Next front slot; each moved device goes after those already moved, which keeps
                // the stored order.
                int currentListNumber = 0;
                for(int i=0;i<SecurityPlayerPrefs.Instance.m_Pairing.Count;i++)
                {
                    for(int j=0;j<PairingManager.instance.bluetoothScanDevices.listDevices.Count;j++)
                    {
                        if(PairingManager.instance.bluetoothScanDevices.listDevices[j].address.Equals(SecurityPlayerPrefs.Instance.m_Pairing[i].macAddress.Value))
                        {
                            Device deviceInfo = (Device)PairingManager.instance.bluetoothScanDevices.listDevices[j].Clone();
                            deviceInfo.name = SecurityPlayerPrefs.Instance.m_Pairing[i].nickName.Value;

                            PairingManager.instance.bluetoothScanDevices.listDevices.RemoveAt(j);
                            // Example: stored [A], sorted [B -40, A -60]: A is removed from index
                            // 1 and inserted at 0, giving [A, B].
                            PairingManager.instance.bluetoothScanDevices.listDevices.Insert(currentListNumber, deviceInfo);

                            currentListNumber = currentListNumber + 1;

                            // myDevice is taken from the first match, except that the first stored
                            // pairing replaces it when its address differs, so that entry wins
                            // whenever it is in range.
                            if(isFindMyDevice == false || (i == 0 && myDevice.address.Equals(deviceInfo.address) == false))
                            {
                                isFindMyDevice = true;
                                myDevice = (Device)deviceInfo.Clone();

                                // The selection defaults to myDevice only when the user has not
                                // chosen a row.
                                if(selectDevice.address.Length == 0)
                                {
                                    selectDevice = (Device)deviceInfo.Clone();
                                }

                                EnablePageThreeButton();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts RSSI scanning and a new CheckUpdateRssi loop; a reference one second ahead delays
        /// the first refresh to 2.5 s.
        /// </summary>
        private void StartUpdateRssi()
        {
            isUpdateRssi = true;
            checkRssiTime = Time.time + 1f;
            // Clearing IsScanRssi first stops an earlier signal from restarting the timer.
            PairingManager.instance.IsScanRssi = false;

            PairingManager.instance.StartScanRssi(1f, 3f);
            StartCoroutine(CheckUpdateRssi());

            rssiCount = 0;
        }
        
        /// <summary>
        /// Loads stored pairings only after the string data finishes, checking every 0.1 s.
        /// </summary>
        private IEnumerator WaitLoadScene()
        {
            while(isDataLoading)
            {
                yield return new WaitForSeconds(0.1f);
            }
            
            SecurityPlayerPrefs.Instance.LoadPairing();
        }

        /// <summary>
        /// Shows page five and the failure popup at once instead of closing; the user leaves
        /// through ButtonPageFiveOk.
        /// </summary>
        private void WifiConnectFailAction()
        {
            pageTwo.SetActive (false);
            pageFive.SetActive (true);

            LanneBex.Manager.PopupManager.instance.CreateAutoPopup(LanneBex.Manager.PopupMessage.Pairing_Fail, uiCamera, trUiRoot);
        }

        /// <summary>
        /// Same outcome as the Bluetooth success path.
        /// </summary>
        private void WifiConnectSuccessAction()
        {
            PairingManager.instance.BackgroundPairing = true;
            main.GetComponent<Animation>().Play("Pairing_close");
        }
    }
}
