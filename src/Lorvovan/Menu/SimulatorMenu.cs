/*
 * Drives the simulator stage-select screen. A carousel of StageInfo entries moves with the left
 * and right arrows, the centred stage's name and lock state are shown, and a click on the centred
 * stage loads the tutorial scene. Start hands StartScene to the fade screen and launches two
 * bundle loaders plus WaitLoadScene. Each loader raises currentLoadAssetCount when it finishes,
 * and WaitLoadScene waits for that count and the global scene-load flag before seeding a blank
 * device state. StartScene needs the quick menu already instantiated; it binds stage clicks and
 * enables the Escape handling in Update. ApplyStatus parses state packets into m_LorvovanState and
 * may fire a one-shot trim or LED command.
 */
using UnityEngine;
using System.Collections;

//!< LorvovanManager
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Common;
using LanneBex.Etc;
using LanneBex.Security;

using System.IO;
using Core.Lorvovan;
using Core.Lorvovan.Protocol;
using Network;
using System;

namespace Lorvovan.Menu
{
    public class SimulatorMenu : MonoBehaviour
    {
        /// <summary>
        /// Carousel entries in display order. selectIndex indexes into it, and SetStageInfo fills
        /// it row by row from the stage table, so it needs at least as many entries as the table
        /// has data rows.
        /// </summary>
        public StageInfo[]                  stage;                          //!< 스테이지 정보
        public GameObject                   buttonLeft;                     //!< 스테이지 왼쪽 버튼
        public GameObject                   buttonRight;                    //!< 스테이지 오른쪽 버튼
        public GameObject                   stageCursor;                    //!< 스테이지 커슨
        public UILabel                      stageNameLabel;                 //!< 스테이지이름 라벨
        /// <summary>
        /// Number of finished loaders WaitLoadScene waits for. The two loaders here each add one to
        /// currentLoadAssetCount, so a value above 2 keeps the wait polling.
        /// </summary>
        public int                          maxLoadAssetCount;              //!< 로드 에셋수

        GameObject                          quickMenuObject = null;         //!< 메모리에 로딩된 quickmenu
        GameObject                          selectDeviceObject = null;      //!< SelectDevice

        /// <summary>
        /// Escape is ignored while this is set. Both creators return early when it is non-null, so
        /// only one loading bar exists at a time.
        /// </summary>
        GameObject                          m_LoadingBar = null;            //!< LoadingBar

        Transform                           trUiRoot = null;                //!< main object
        UICamera                            uiCamera = null;                //!< eventmask를 변경하기 위해

        LoadSceneManager                    sceneManager = null;            //!< 씬을 로딩하기 위해
        FadeScreen                          m_FadeScreen = null;            //!< 팬 인 아웃 하기 위해

        QuickMenu                           quickMenu = null;               //!< QuickMenu script variable
        StatusBar                           uiStatusBar = null;             //!< UIStatusBar script variable

        private Core.Lorvovan.Protocol.State         m_LorvovanState = null;  //!< Lorvovan device state
        /// <summary>
        /// Counts finished loaders, failed ones included, since both coroutines increment it after
        /// their error check.
        /// </summary>
        private int                                 currentLoadAssetCount = 0;  //!< 로딩한 에셋 수 
        /// <summary>
        /// Index of the centred stage. The carousel methods move it by one, and the arrows are
        /// hidden at 0 and Length-1 so it stays in range.
        /// </summary>
        private int                                 selectIndex = 0;            //!< 선택 인덱스
        /// <summary>
        /// One-shot request: SelectDeviceType sets it and the next valid state in ApplyStatus
        /// consumes it.
        /// </summary>
        private bool                                isChangeLorvovanLed = false; //!< Lorvovan LED color 변경 확인시
        private bool                                isSendTrimData = false;     //!< trim data 보낸다.
        /// <summary>
        /// Set at the end of StartScene; until then Update ignores Escape.
        /// </summary>
        private bool                                isStartScene = false;       //!< Start() 확인.

        void Awake()
        {
            // Looked up in Awake so they exist before Start and the coroutines use them. If a
            // named object is absent, Find returns null and the chained GetComponent call throws.
            sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();

            trUiRoot = GameObject.Find("UI Root").transform;
            uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();
        }

        void Start()
        {
            m_FadeScreen = GameObject.Find("FadeScreen").GetComponent<FadeScreen>();
            // StartScene becomes the fade screen's start callback. It dereferences
            // quickMenuObject, so LoadBundleQuickMenu must have instantiated it by then.
            m_FadeScreen.m_StartScene = StartScene;

            // The three coroutines run side by side; only WaitLoadScene waits, polling for the
            // other two to finish.
            StartCoroutine(LoadBundleQuickMenu());
            StartCoroutine(LoadStringData());
            StartCoroutine(WaitLoadScene());
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && isStartScene && quickMenu != null && !quickMenu.IsSubMenuShow() && !quickMenu.IsShow() && selectDeviceObject == null && m_LoadingBar == null)
            {
                if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
                {
                    sceneManager.MoveScene("MainMenu");
                }
                else
                {
                    // While paired, leaving is refused as long as the drone reports Flight mode.
                    // WaitLoadScene seeds m_LorvovanState with None modes, so this never reads null
                    // before the first status packet arrives.
                    if(m_LorvovanState.modeFlight != ModeFlight.Flight)
                        sceneManager.MoveScene("MainMenu");
                }
            }
        }

        /// <summary>
        /// state data
        /// </summary>
        void ApplyStatus(byte[] data)
        {
            // Null for anything that is not a state packet, so such packets leave the stored state
            // and both flags untouched.
            Core.Lorvovan.Protocol.State outState = GetStateData(data);
            // Packets are ignored until StartScene has fetched the quick menu script.
            if (outState != null && quickMenu != null)
            {
                m_LorvovanState = outState;

                // Trim takes priority. If both flags are set, the LED request waits for a later
                // state packet.
                if (isSendTrimData)
                {
                    isSendTrimData = false;

                    PairingManager.instance.SendTrimData();
                }
                else if(isChangeLorvovanLed)
                {
                    isChangeLorvovanLed = false;

                    // The LED command follows the mode the device itself reports, not the saved
                    // setting used in SelectDeviceType.
                    if (outState.modeLorvovan == ModeLorvovan.Drive || outState.modeLorvovan == ModeLorvovan.DriveFPV)
                    {
                        PairingManager.instance.SendDriveLed();
                    }
                    else
                    {
                        PairingManager.instance.SendFlightLed();
                    }
                }
            }
        }

        /// <summary>
        /// 왼쪽버튼
        /// </summary>
        public void ButtonLeft()
        {
            // The left arrow shifts every nearby stage one slot right and lowers selectIndex. For
            // example, with 5 stages and selectIndex 1, stage 0 moves to the centre and
            // selectIndex becomes 0. It relies on this arrow being hidden at index 0 to keep the
            // index from going negative.
            MoveToRightStage();
            UpdateInfo();

            // Reaching the first stage hides this arrow. Stepping back from the last stage (now at
            // Length-2) shows the right arrow again.
            if (selectIndex == 0)
            {
                buttonLeft.SetActive(false);
            }
            else if (selectIndex == (stage.Length - 2))
            {
                buttonRight.SetActive(true);
            }
        }

        /// <summary>
        /// 오른쪽버튼
        /// </summary>
        public void ButtonRight()
        {
            // The right arrow shifts stages one slot left and raises selectIndex. For example,
            // with 5 stages and selectIndex 0, stage 1 lands in the centre and selectIndex becomes
            // 1.
            MoveToLeftStage();
            UpdateInfo();

            // Reaching the last stage hides this arrow. Leaving the first stage (now at index 1)
            // shows the left arrow again.
            if (selectIndex == (stage.Length - 1))
            {
                buttonRight.SetActive(false);
            }
            else if (selectIndex == 1)
            {
                buttonLeft.SetActive(true);
            }
        }

        /// <summary>
        /// loading bar
        /// </summary>
        void CreateLoadingBar()
        {
            // The early return means the event mask is changed once per bar, so the single
            // rollback in DestroyLoadingBar balances it.
            if (m_LoadingBar != null) return;

            //!< 로딩바	
            m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar")) as GameObject;
            // The UI camera switches to the "Loading" mask while the bar is up; DestroyLoadingBar
            // rolls it back.
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");

            m_LoadingBar.transform.parent = transform;
            m_LoadingBar.transform.localScale = new Vector3(1f, 1f, 1f);
            m_LoadingBar.transform.localPosition = new Vector3(0f, 0f, -700f);
        }

        /// <summary>
        /// loading bar percent
        /// </summary>
        void CreateLoadingBarPercent()
        {
            // Same steps as CreateLoadingBar with the percentage prefab. Because both share the
            // field, only one of the two bars can exist at once.
            if (m_LoadingBar != null) return;

            //!< 로딩바	
            m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar_Percent")) as GameObject;
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");

            m_LoadingBar.transform.parent = transform;
            m_LoadingBar.transform.localScale = new Vector3(1f, 1f, 1f);
            m_LoadingBar.transform.localPosition = new Vector3(0f, 0f, -700f);
        }

        /// <summary>
        /// 로딩바
        /// </summary>
        void DestroyLoadingBar()
        {
            // The rollback runs only when a bar existed, so extra calls do not undo a mask change
            // made elsewhere.
            if (m_LoadingBar != null)
            {
                Destroy(m_LoadingBar);
                m_LoadingBar = null;

                GlobalInstance.Instance.RollBackEventMask(uiCamera);
            }
        }

        /// <summary>
        /// 방해금지 팝업
        /// </summary>
        void DestroySelectDevice()
        {
            // The mask is rolled back only when the popup existed, mirroring DestroyLoadingBar.
            if (selectDeviceObject != null)
            {
                Destroy(selectDeviceObject);
                selectDeviceObject = null;

                GlobalInstance.Instance.RollBackEventMask(uiCamera);
            }
        }

        /// <summary>
        /// SelectDevice에서 카운트다운
        /// </summary>
        void DisconnectPairingAction()
        {
            //!< 팝업에서 옵션을 선택했고 disconnect일때
            DestroySelectDevice();
        }

        /// <summary>
        /// 에러 났을때
        /// </summary>
        void ErrorDone()
        {
            // Marks the user logged out and resets login data before reporting the dropped server
            // connection.
            GlobalInstance.Instance.IsLogin = false;
            GlobalInstance.Instance.m_Login.Init();
            PopupManager.instance.CreatePopup(PopupMessage.ServerDisconnected, uiCamera, trUiRoot, null);
        }

        /// <summary>
        /// 지역 언어에 맞는 column index
        /// </summary>
        int GetLanguageStageInfoColumn()
        {
            // Korean uses the Korean column and French uses the EngType column; every other
            // language falls back to the global column.
            int iCol = (int)StringDataColumn.GlobalType;
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    iCol = (int)StringDataColumn.KorType;
                    break;

                case SystemLanguage.French:
                    iCol = (int)StringDataColumn.EngType;
                    break;

                default:
                    iCol = (int)StringDataColumn.GlobalType;
                    break;
            }

            return iCol;
        }

        /// <summary>
        /// Get state data
        /// </summary>
        Core.Lorvovan.Protocol.State GetStateData(byte[] data)
        {
            // A null array yields null. A non-null array needs at least one byte for the type tag,
            // or reading data[0] throws.
            if (data == null)
                return null;

            // The first byte tags the packet type, and only State packets are parsed.
            DataType type = (DataType)data[0];
            if (type != DataType.State)
                return null;
            
            // Strips the tag byte. For example, a 7-byte packet gives a 6-byte payload copied from
            // index 1.
            byte[] pData = new byte[data.Length - 1];
            System.Array.ConstrainedCopy(data, 1, pData, 0, data.Length - 1);

            return Core.Lorvovan.Protocol.State.parse(pData);
        }

        /// <summary>
        /// 번들에서 quickmenu불러오기
        /// </summary>
        IEnumerator LoadBundleQuickMenu()
        {
            //!< 번들에서 서브 메뉴를 로딩
            string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "QuickMenu.unity3d");
            // On a download or bundle error nothing is instantiated and quickMenuObject stays
            // null.
            WWW wQuickMenu = new WWW(stpath);
            yield return wQuickMenu;

            if (wQuickMenu.error == null)
            {
                quickMenuObject = Instantiate(wQuickMenu.assetBundle.mainAsset) as GameObject;
                SetTransform(quickMenuObject.transform);

                //번들 메모리에서 해제
                wQuickMenu.assetBundle.Unload(false);
            }

            wQuickMenu.Dispose();

            // Counted even after a failed load, so WaitLoadScene is not held up by an error.
            currentLoadAssetCount++;
        }

        /// <summary>
        /// ExcelParser 스트링 데이터.
        /// </summary>
        IEnumerator LoadStringData()
        {
            string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Data/StageInfo.unity3d");
		    WWW wData = new WWW(stpath);
		    yield return wData;
		
		    if(wData.error == null)
		    {
                // Frees unreferenced assets before the table is instantiated.
                Resources.UnloadUnusedAssets();
			    TextAsset ta = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
			
			    //번들 메모리에서 해제
			    wData.assetBundle.Unload(false);

                // The stage array is filled before this loader counts as finished, so StartScene's
                // first UpdateInfo sees the parsed names.
                SetStageInfo(ta);
		    }

		    wData.Dispose();

            currentLoadAssetCount++;
        }

        /// <summary>
        /// 왼쪽으로 이동하기
        /// </summary>
        void MoveToLeftStage()
        {
            // Lays stages out around selectIndex+1, which becomes the centred stage. The centre is
            // (0,0) at full scale, neighbours sit at x ±390 at half scale and second neighbours at
            // x ±600 at quarter scale. The stage leaving on the left goes to x -1000, and stages
            // further away are not touched.
            for (int i = 0; i < stage.Length; i++)
            {
                if (i == selectIndex - 2)
                {
                    stage[i].SetPosition(new Vector3(-1000f, 0f, 0f));
                    stage[i].SetScale(new Vector3(1f, 1f, 1f));
                }
                else if (i == selectIndex - 1)
                {
                    stage[i].SetPosition(new Vector3(-600f, 170f, 0f));
                    stage[i].SetScale(new Vector3(0.25f, 0.25f, 0.25f));
                }
                else if (i == selectIndex)
                {
                    stage[i].SetPosition(new Vector3(-390f, 85f, 0f));
                    stage[i].SetScale(new Vector3(0.5f, 0.5f, 0.5f));
                }
                else if (i == selectIndex + 1)
                {
                    stage[i].SetPosition(new Vector3(0f, 0f, 0f));
                    stage[i].SetScale(new Vector3(1f, 1f, 1f));
                }
                else if (i == selectIndex + 2)
                {
                    stage[i].SetPosition(new Vector3(390f, 85f, 0f));
                    stage[i].SetScale(new Vector3(0.5f, 0.5f, 0.5f));
                }
                else if (i == selectIndex + 3)
                {
                    stage[i].SetPosition(new Vector3(600f, 170f, 0f));
                    stage[i].SetScale(new Vector3(0.25f, 0.25f, 0.25f));
                }
            }

            // Raised after the layout, which is computed from the old index.
            selectIndex++;
        }

        /// <summary>
        /// 오른쪽으로 이동하기
        /// </summary>
        void MoveToRightStage()
        {
            // Mirror of MoveToLeftStage centred on selectIndex-1, with the stage at selectIndex+2
            // leaving to x 1000. For example, with selectIndex 3, stage 2 goes to the centre, 3 to
            // x 390, 1 to x -390 and 0 to x -600.
            for (int i = 0; i < stage.Length; i++)
            {
                if (i == selectIndex - 3)
                {
                    stage[i].SetPosition(new Vector3(-600f, 170f, 0f));
                    stage[i].SetScale(new Vector3(0.25f, 0.25f, 0.25f));
                }
                else if (i == selectIndex - 2)
                {
                    stage[i].SetPosition(new Vector3(-390f, 85f, 0f));
                    stage[i].SetScale(new Vector3(0.5f, 0.5f, 0.5f));
                }
                else if (i == selectIndex - 1)
                {
                    stage[i].SetPosition(new Vector3(0f, 0f, 0f));
                    stage[i].SetScale(new Vector3(1f, 1f, 1f));
                }
                else if (i == selectIndex)
                {
                    stage[i].SetPosition(new Vector3(390f, 85f, 0f));
                    stage[i].SetScale(new Vector3(0.5f, 0.5f, 0.5f));
                }
                else if (i == selectIndex + 1)
                {
                    stage[i].SetPosition(new Vector3(600f, 170f, 0f));
                    stage[i].SetScale(new Vector3(0.25f, 0.25f, 0.25f));
                }
                else if (i == selectIndex + 2)
                {
                    stage[i].SetPosition(new Vector3(1000f, 0f, 0f));
                    stage[i].SetScale(new Vector3(1f, 1f, 1f));
                }
            }

            // Lowered after the layout, which is computed from the old index.
            selectIndex--;
        }

        /// <summary>
        /// 페어링실패시
        /// </summary>
        void PairingFailAction()
        {
            DestroyLoadingBar();
            PopupManager.instance.CreatePopup(PopupMessage.Pairing_Fail, uiCamera, trUiRoot, null);
        }

        /// <summary>
        /// 스테이지 버튼
        /// </summary>
        void PressStageAction(int stageNum)
        {
            // Only a click on the centred stage counts: its stage number must match the selected
            // entry's, so clicks on side stages do nothing.
            if (stageNum == stage[selectIndex].GetStageNum())
            {
                sceneManager.MoveScene("Tutorial");
            }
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
        /// 기기 연결 실패시
        /// </summary>
        void SearchFailAction()
        {
            DestroyLoadingBar();
            PopupManager.instance.CreatePopup(PopupMessage.NoSearchLanneBex, uiCamera, trUiRoot, null);
        }

        /// <summary>
        /// lorvovan 모드 변경하기
        /// </summary>
        void SelectDeviceType()
        {
            // Saves the drone setting first, then reads the device type back from that saved
            // setting.
            SecurityPlayerPrefs.Instance.SaveDroneSetting();

            ModeLorvovan modeLorvovan = (ModeLorvovan)SecurityPlayerPrefs.Instance.saveDroneSetting.deviceType.Value;
            //main menu에서 flight mode 설정
            if (modeLorvovan == ModeLorvovan.Drive || modeLorvovan == ModeLorvovan.DriveFPV)
            {
                //!< driveled로 변경하기.
                PairingManager.instance.SendDriveModeLed(modeLorvovan, Core.Lorvovan.Protocol.Light.Colors.Blue);
            }
            else
            {
                //!< flightled로 변경하기.
                PairingManager.instance.SendFlightModeLed(modeLorvovan, Core.Lorvovan.Protocol.Light.Colors.Red);
            }

            // Asks ApplyStatus to send the matching LED command again when the next state packet
            // arrives.
            isChangeLorvovanLed = true;
            // Closing the popup also rolls back the event mask.
            DestroySelectDevice();
        }

        /// <summary>
        /// set receive done delegate
        /// </summary>
        void SetNetworkReceiveDone()
        {
            // Hands the screen's duplicate-login and error handlers to the network manager. Here
            // it is only passed to the quick menu as its rollback callback.
            NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
        }

        /// <summary>
        /// stage info 저장
        /// </summary>
        void SetStageInfo(TextAsset ta)
        {
            ExcelReader reader = new ExcelReader();
            // If the table fails to load, the stages keep whatever values they already had.
            if (reader.LoadAsset(ta) == false) 
            {
                Debug.Log("No string info table");
                return;
            }

            int iIndex = 0;
            int iCol = GetLanguageStageInfoColumn();
            // Row 0 is skipped, so data row i fills stage[i-1]. For example, a table with 6 rows
            // fills stages 0 to 4.
            for (int i = 1; i < reader.RowsCount; i++)
            {
                // int.Parse throws if the stage number or star cell is empty or not a number.
                int iStageNum = int.Parse(reader.GetString(i, (int)StageInfoColumn.StageNum));	//!< stage num	
                int iStar = int.Parse(reader.GetString(i, (int)StageInfoColumn.Star));			//!< star

                string stIndex = reader.GetString(i, (int)StageInfoColumn.Index);				//!< index
                // The name comes from the language column picked once before the loop.
                string stName = reader.GetString(i, iCol);										//!< name

                stage[iIndex].Init(iStageNum, stName, stIndex, iStar);
                iIndex++;
            }
        }

        /// <summary>
        /// quickmenu의 parent를 설정
        /// </summary>
        void SetTransform(Transform trans)
        {
            // Parents the object under the UI root and resets its scale and position so the bundle
            // prefab sits at the root origin.
            trans.parent = trUiRoot;
            trans.localScale = new Vector3(1f, 1f, 1f);
            trans.localPosition = new Vector3(0f, 0f, 0f);
        }

        /// <summary>
        /// finish SimLoading scene
        /// </summary>
        void StartScene()
        {
            //!< quickmenu가 다 로드되면 스크립트를 받아온다..
            quickMenu = quickMenuObject.GetComponent<QuickMenu>();
            // The quick menu can call this to restore the screen's network handlers.
            quickMenu.rollBackNetworkReceiveDone = SetNetworkReceiveDone;
            // The scene's status bar (this screen loads none, and a private field gets no scene value).
            uiStatusBar = trUiRoot.GetComponentInChildren<StatusBar>();

            //!< main menu level
            if (GlobalInstance.Instance.IsLogin)
            {
                // The level is shown only for a logged-in user.
                uiStatusBar.SetLevel(GlobalInstance.Instance.m_Login.UserLv);
            }

            // Every stage reports its clicks to PressStageAction.
            for (int i = 0; i < stage.Length; i++)
            {
                stage[i].clickAction = PressStageAction;
            }


            // Resets to the first stage before the first UpdateInfo.
            selectIndex = 0;
            UpdateInfo();

            isStartScene = true;

            // StartScene and WaitLoadScene each add one to the global init counter.
            GlobalInstance.Instance.InitScriptCurrentCount++;
        }

        /// <summary>
        /// 스테이지 정보 업데이트
        /// </summary>
        void UpdateInfo()
        {
            // Locked stages show the lock icon and hide the cursor; the name label is updated
            // either way.
            if (stage[selectIndex].IsLock())
            {
                stage[selectIndex].EnableIconLock();
                stageCursor.SetActive(false);
            }
            else
            {
                stage[selectIndex].DisableIconLock();
                stageCursor.SetActive(true);
            }

            stageNameLabel.text = stage[selectIndex].GetStageName();
        }

        /// <summary>
        /// wait load bundle nd asset
        /// </summary>
        IEnumerator WaitLoadScene()
        {
            while (true)
            {
                // Polls every 0.1 s, so the wait ends up to 0.1 s after both conditions hold.
                yield return new WaitForSeconds(0.1f);

                //!< complete Loading scene && currentloadassetcount = maxloadassetcount
                if (GlobalInstance.Instance.IsSceneLoadComplete && currentLoadAssetCount >= maxLoadAssetCount)
                {
                    break;
                }
            }

            m_LorvovanState = new Core.Lorvovan.Protocol.State();
            m_LorvovanState.modeLorvovan = ModeLorvovan.None;
            m_LorvovanState.modeFlight = ModeFlight.None;
            m_LorvovanState.modeDrive = ModeDrive.None;

            GlobalInstance.Instance.InitScriptCurrentCount++;
        }
    }
}
