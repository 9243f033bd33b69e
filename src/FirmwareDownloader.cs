/*
 * Downloads two images, image_a.eb and image_b.eb, for each of two targets, main and sub. It saves
 * them under persistentDataPath/main/<version> and sub/<version>, then drives the update of sub
 * first and main second through PairingManager. StartDownload runs DownloadMain and DownloadSub
 * side by side. Each moves its progress value from 0 to 1 over image a and from 1 to 2 over image
 * b, and ORs a bit into _errorInfo on failure. Update works as a state machine over _phase:
 * Download, then UpdateSub, then UpdateMain. Each update phase ticks on a cooldown, and finishing
 * clears the pairing manager's update flag and callback, requests a BLE lookup and hides the
 * object.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class FirmwareDownloader : MonoBehaviour
{
    /// <summary>
    /// Overall bar spanning download and both updates. progressSubBar shows only the current stage.
    /// </summary>
    public UIProgressBar progressBar;
    public UILabel lblPercentage;

    public UIProgressBar progressSubBar;
    /// <summary>
    /// Range 0–2 per target: 0–1 while image a downloads, 1–2 while image b downloads.
    /// </summary>
    float _progressMain;
    float _progressSub;
    byte[] _mainBuffer;
    byte[] _subBuffer;

    /// <summary>
    /// Built at the end of each download coroutine and handed to the matching updater through
    /// connectObjects.
    /// </summary>
    Core.Lorvovan.Firmware.Firmware _firmwareMain;
    Core.Lorvovan.Firmware.Firmware _firmwareSub;

    /// <summary>
    /// Seconds between update ticks in the UpdateSub and UpdateMain phases.
    /// </summary>
    float _updateCoolTime = 0.05f;

    public enum FirmwarePhase
    {
        None = 0,
        Download,
        UpdateMain,
        UpdateSub,

        Error
    }

    /// <summary>
    /// Defaults to None, so Update does no phase work until StartDownload sets Download.
    /// </summary>
    FirmwarePhase _phase;

    Core.Lorvovan.Firmware.UpdaterMain _updateMain;
    Core.Lorvovan.Firmware.UpdaterSub _updateSub;

    //Done Delay Count
    float _closeDelay = 0.0f;
    int _updateLookupCount = 0;

    /// <summary>
    /// Bit flags: 1 for a main failure, 2 for a sub failure. In the shown code it is only ever
    /// OR-ed, so a flag stays set for the component's life.
    /// </summary>
    int _errorInfo = 0;
    bool _startPatchFirmware = false;

    /// <summary>
    /// Tick accumulator shared by both update phases. It is reset when sub hands over to main.
    /// </summary>
    float _readyForMainUpdateTime;

    /// <summary>
    /// Registered as the pairing manager's onUpdateLocationCorrect callback. It routes correction
    /// data to the main updater in UpdateMain and to the sub updater in any other phase, including
    /// the direct call made at the end of Download.
    /// </summary>
    void UpdateLocationCorrectRecv()
    {
        if (_phase == FirmwarePhase.UpdateMain)
        {
            if (LanneBex.Manager.PairingManager.instance.FirmwareUpdateLocationCorrect != null)
                _updateMain.update(LanneBex.Manager.PairingManager.instance.FirmwareUpdateLocationCorrect);
        }
        else
        {
            if (LanneBex.Manager.PairingManager.instance.FirmwareUpdateLocationCorrect != null)
                _updateSub.update(LanneBex.Manager.PairingManager.instance.FirmwareUpdateLocationCorrect);
        }
    }

    void Start()
    {
        // Falls back to the first UILabel among the children when none is assigned.
        if(lblPercentage == null)
            lblPercentage = gameObject.GetComponentInChildren<UILabel>();
    }
    
    /// <summary>
    /// Expects "version" plus "main" and "sub" objects, each holding version, url and image. Both
    /// coroutines run at once. A null argument does nothing and leaves _phase unchanged.
    /// </summary>
    public void StartDownload(SimpleJSON.JSONNode version_info)
    {
        if (version_info != null)
        {
            string version = version_info["version"].Value;

            _phase = FirmwarePhase.Download;

            if (version != null)
            {
                StartCoroutine(DownloadMain(version_info["main"]["version"].AsInt, version_info["main"]["url"].Value, version_info["main"]["image"].Value));
                StartCoroutine(DownloadSub(version_info["sub"]["version"].AsInt, version_info["sub"]["url"].Value, version_info["sub"]["image"].Value)); 
            }

        }
    }
    
    public bool HasError
    {
        get
        {
            // Any set bit, for main (1) or sub (2), counts as an error.
            if (_errorInfo == 0)
                return false;

            return true;
        }
    }
    
    /// <summary>
    /// The file names are fixed, and only the URL and version vary. Version 7, for example, saves
    /// to persistentDataPath/main/7/image_a.eb and image_b.eb.
    /// </summary>
    IEnumerator DownloadMain(int version, string mainURL, string mainFilename)
    {
        WWW download = new WWW(System.IO.Path.Combine(mainURL, "image_a.eb"));
        // Samples progress every 0.1 s so Update can draw it. The following yield waits for the
        // request to actually finish.
        while (download.progress < 1.0f)
        {
            _progressMain = download.progress;
            yield return new WaitForSeconds(0.1f);
        }
        
        yield return download;

        try
        {
            if (download.error == null)
            {
                _mainBuffer = download.bytes;

                // The parent folder is created before the version folder. This runs only for image
                // a, and image b reuses the same folder.
                if (!Directory.Exists(System.IO.Path.Combine(Application.persistentDataPath, "main")))
                {
                    Directory.CreateDirectory(System.IO.Path.Combine(Application.persistentDataPath, "main"));
                }

                if (!Directory.Exists(System.IO.Path.Combine(Application.persistentDataPath, "main/" + version)))
                {
                    Directory.CreateDirectory(System.IO.Path.Combine(Application.persistentDataPath, "main/" + version));
                }

                // SaveFile returns 0 on failure, which sets the main error bit.
                if (SaveFile(System.IO.Path.Combine(Application.persistentDataPath, "main/" + version + "/image_a.eb"), _mainBuffer) == 0)
                    _errorInfo = _errorInfo | 1;

                _progressMain = 1.0f;
            }
            else
            {
                // Progress is still advanced to 1 so the combined total can reach its end value,
                // while the error bit records the failure.
                Debug.Log("main firmware a download fail.");
                _errorInfo = _errorInfo | 1;
                _progressMain = 1.0f;
            }
        }
        catch
        {
            _errorInfo = _errorInfo | 1;
            Debug.Log("Main patch a download failure");
        }
        
        // Frees the first request before the second one reuses the variable.
        download.Dispose();
        download = null;

        download = new WWW(System.IO.Path.Combine(mainURL, "image_b.eb"));
        while (download.progress < 1.0f)
        {
            // Offset by 1 so image b continues from where image a ended.
            _progressMain = 1.0f + download.progress;
            yield return new WaitForSeconds(0.1f);
        }

        yield return download;

        try
        {
            if (download.error == null)
            {
                _mainBuffer = download.bytes;

                if (SaveFile(System.IO.Path.Combine(Application.persistentDataPath, "main/" + version + "/image_b.eb"), _mainBuffer) == 0)
                    _errorInfo = _errorInfo | 1;

                _progressMain = 2.0f;
            }
            else
            {
                Debug.Log("main firmware b download fail.");
                _errorInfo = _errorInfo | 1;
                _progressMain = 2.0f;
            }
        }
        catch
        {
            _errorInfo = _errorInfo | 1;
            Debug.Log("Main patch b download failure");
        }

        // Constructed after both attempts whatever their outcome. Update checks _errorInfo before
        // using it.
        _firmwareMain = new Core.Lorvovan.Firmware.Firmware(Application.persistentDataPath, version, Core.Lorvovan.Firmware.Firmware.Target.Main);
        
    }
    
    /// <summary>
    /// Same sequence as DownloadMain, but for the sub target: it saves under the sub folder and
    /// reports failures through bit 2.
    /// </summary>
    IEnumerator DownloadSub(int version, string subURL, string subFilename)
    {
        WWW download = new WWW(System.IO.Path.Combine(subURL, "image_a.eb"));
        while (download.progress < 1.0f)
        {
            _progressSub = download.progress;
            yield return new WaitForSeconds(0.1f);
        }

        yield return download;

        try
        {
            if (download.error == null)
            {
                _subBuffer = download.bytes;

                if (!Directory.Exists(System.IO.Path.Combine(Application.persistentDataPath, "sub")))
                {
                    Directory.CreateDirectory(System.IO.Path.Combine(Application.persistentDataPath, "sub"));
                }
                
                if (!Directory.Exists(System.IO.Path.Combine(Application.persistentDataPath, "sub/" + version)))
                {
                    Directory.CreateDirectory(System.IO.Path.Combine(Application.persistentDataPath, "sub/" + version));
                }

                if (SaveFile(System.IO.Path.Combine(Application.persistentDataPath, "sub/" + version + "/image_a.eb"), _subBuffer) == 0)
                    _errorInfo = _errorInfo | 2;
                _progressSub = 1.0f;
            }
            else
            {
                Debug.Log("sub firmware a download fail.");
                _errorInfo = _errorInfo | 2;
                _progressSub = 1.0f;
            }
        }
        catch
        {
            _errorInfo = _errorInfo | 2;
            Debug.Log("Sub patch a download failure");
        }
        
        // The request for image a is not disposed before this request replaces it.
        download = new WWW(System.IO.Path.Combine(subURL, "image_b.eb"));
        while (download.progress < 1.0f)
        {
            _progressSub = 1.0f + download.progress;
            yield return new WaitForSeconds(0.1f);
        }

        yield return download;

        try
        {
            if (download.error == null)
            {
                _subBuffer = download.bytes;

                if (SaveFile(System.IO.Path.Combine(Application.persistentDataPath, "sub/" + version + "/image_b.eb"), _subBuffer) == 0)
                    _errorInfo = _errorInfo | 2;

                _progressSub = 2.0f;
            }
            else
            {
                Debug.Log("sub firmware b download fail.");
                _errorInfo = _errorInfo | 2;
                _progressSub = 2.0f;
            }
        }
        catch
        {
            _errorInfo = _errorInfo | 2;
            Debug.Log("Sub patch b download failure");
        }

        // Becomes the object connected to the sub updater when the Download phase ends.
        _firmwareSub = new Core.Lorvovan.Firmware.Firmware(Application.persistentDataPath, version, Core.Lorvovan.Firmware.Firmware.Target.Sub);        
    }

    /// <summary>
    /// 패치 파일을 저장합니다.
    /// </summary>
    public int SaveFile(string _name, byte[] pData)
    {
        int nLen = 0;
        try
        {
            FileStream patchStream = new FileStream(_name, FileMode.Create, FileAccess.Write);
            if (patchStream != null)
            {

                patchStream.Write(pData, 0, pData.Length);
                patchStream.Close();

                nLen = pData.Length;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(" File save error : " + _name);
            Debug.Log(" reason : " + e.ToString());
        }

        return nLen;
    }

    void Update()
    {
        if (_phase == FirmwarePhase.Download)
        {
            // Downloads fill the first fifth of the bar: with both targets at 2, (2 + 2) / 20 =
            // 0.2. The sub bar uses / 4, so the same total reads 1.
            progressBar.value = (_progressMain + _progressSub) / 20.0f;

            lblPercentage.text = string.Format("{0:F0}%", progressBar.value * 100);
            progressSubBar.value = (_progressMain + _progressSub) / 4.0f;

            // Reached only when both targets report 2. On error the phase stays Download, so this
            // check repeats every frame and keeps showing "Error!".
            if (progressBar.value == 0.2f)
            {
                if (_errorInfo != 0)
                {
                    lblPercentage.text = "Error!";
                }
                else
                {
                    if (_updateMain == null)
                        _updateMain = new Core.Lorvovan.Firmware.UpdaterMain();
                    if (_updateSub == null)
                        _updateSub = new Core.Lorvovan.Firmware.UpdaterSub();

                    if (_updateMain != null && _updateSub != null)
                    {
                        // Sub is connected and primed with any pending device information before
                        // main, matching the sub-then-main order.
                        _updateSub.connectObjects(_firmwareSub);
                        if (LanneBex.Manager.PairingManager.instance.FirmwareUpdateSubInfomation != null)
                            _updateSub.update(LanneBex.Manager.PairingManager.instance.FirmwareUpdateSubInfomation);

                        _updateMain.connectObjects(_firmwareMain);
                        if (LanneBex.Manager.PairingManager.instance.FirmwareUpdateMainInfomation != null)
                            _updateMain.update(LanneBex.Manager.PairingManager.instance.FirmwareUpdateMainInfomation);

                        // Called once directly to apply any correction data that is already
                        // waiting. Because _phase is still Download, it goes to the sub updater.
                        UpdateLocationCorrectRecv();
                        LanneBex.Manager.PairingManager.instance.FirmwareUpdating = true;
                        // From here on, new correction data reaches the updaters through this
                        // callback.
                        LanneBex.Manager.PairingManager.instance.onUpdateLocationCorrect = UpdateLocationCorrectRecv;

                        _phase = FirmwarePhase.UpdateSub;

                        progressSubBar.value = 0.0f;
                    }

                    
                }
            }               
            
        }
        else if (_phase == FirmwarePhase.UpdateSub)
        {
            // Acts only once the accumulated time exceeds _updateCoolTime, so each tick sends at
            // most one data block.
            _readyForMainUpdateTime += Time.deltaTime;
            if (_readyForMainUpdateTime > _updateCoolTime)
            {
                _readyForMainUpdateTime = 0f;
                if (_updateSub != null)
                {
                    // Ready starts the update, Updating feeds device information and sends the
                    // next block, and UpdateComplete hands over to main.
                    if (_updateSub.state == Core.Lorvovan.Firmware.Updater.State.Ready)
                    {
                        _updateSub.startFirmwareUpdate();
                    }
                    else if (_updateSub.state == Core.Lorvovan.Firmware.Updater.State.Updating)
                    {
                        if (LanneBex.Manager.PairingManager.instance.FirmwareUpdateSubInfomation != null)
                        {
                            _updateSub.update(LanneBex.Manager.PairingManager.instance.FirmwareUpdateSubInfomation);
                            // Cleared after use so each information packet is applied only once.
                            LanneBex.Manager.PairingManager.instance.ResetSubInfomation();
                        }

                        LanneBex.Manager.PairingManager.instance.SendData(_updateSub.getTransferDataBlock());
                    }
                    else if (_updateSub.state == Core.Lorvovan.Firmware.Updater.State.UpdateComplete)
                    {
                        _phase = FirmwarePhase.UpdateMain;
                        _readyForMainUpdateTime = 0f;
                    }

                    progressSubBar.value = _updateSub.getPercentage();
                    // Sub fills the next half of the bar. With downloads done and getPercentage
                    // 0.5, (4 + 5) / 20 = 0.45, shown as 45%.
                    progressBar.value = (_progressMain + _progressSub + _updateSub.getPercentage() * 10f) / 20.0f;
                    lblPercentage.text = string.Format("{0:F0}%", progressBar.value * 100);
                }
                else
                {
                    // Recreates the sub updater if it is missing and primes it. Its first real
                    // tick follows after the next cooldown.
                    _updateSub = new Core.Lorvovan.Firmware.UpdaterSub();
                    _updateSub.connectObjects(_firmwareSub);

                    if (LanneBex.Manager.PairingManager.instance.FirmwareUpdateSubInfomation != null)
                        _updateSub.update(LanneBex.Manager.PairingManager.instance.FirmwareUpdateSubInfomation);
                    
                    progressSubBar.value = 0.0f;
                }
            }
        }
        else if (_phase == FirmwarePhase.UpdateMain)
        {
            _readyForMainUpdateTime += Time.deltaTime;
            if (_readyForMainUpdateTime > _updateCoolTime)
            {
                _readyForMainUpdateTime = 0f;
                if (_updateMain != null)
                {
                    if (_updateMain.state == Core.Lorvovan.Firmware.Updater.State.Ready)
                    {
                        _updateMain.startFirmwareUpdate();
                    }
                    else if (_updateMain.state == Core.Lorvovan.Firmware.Updater.State.Updating)
                    {
                        if (LanneBex.Manager.PairingManager.instance.FirmwareUpdateMainInfomation != null)
                        {
                            _updateMain.update(LanneBex.Manager.PairingManager.instance.FirmwareUpdateMainInfomation);
                            LanneBex.Manager.PairingManager.instance.ResetMainInfomation();
                        }
                            
                        LanneBex.Manager.PairingManager.instance.SendData(_updateMain.getTransferDataBlock());
                    }
                    else if (_updateMain.state == Core.Lorvovan.Firmware.Updater.State.UpdateComplete)
                    {
                        // Tears down the update link, then requests a BLE lookup before hiding the
                        // object.
                        LanneBex.Manager.PairingManager.instance.FirmwareUpdating = false;
                        LanneBex.Manager.PairingManager.instance.ResetUpdateLocationCorrect();
                        LanneBex.Manager.PairingManager.instance.onUpdateLocationCorrect = null;
                        LanneBex.Manager.PairingManager.instance.SendBLELookup();
                        gameObject.SetActive(false);
                    }

                    progressSubBar.value = _updateMain.getPercentage();
                    // Main starts after the 10 units given to sub. Downloads done with
                    // getPercentage 0.5 gives (4 + 10 + 3) / 20 = 0.85.
                    progressBar.value = (_progressMain + _progressSub + 10f + _updateMain.getPercentage() * 6f) / 20.0f;
                    lblPercentage.text = string.Format("{0:F0}%", progressBar.value * 100);
                }
                else
                {
                    // With no main updater, the update is treated as finished: the bar is forced
                    // to 100% and the same teardown runs.
                    LanneBex.Manager.PairingManager.instance.FirmwareUpdating = false;
                    progressBar.value = 1.0f;
                    lblPercentage.text = string.Format("{0:F0}%", progressBar.value * 100);
                    LanneBex.Manager.PairingManager.instance.ResetUpdateLocationCorrect();
                    LanneBex.Manager.PairingManager.instance.onUpdateLocationCorrect = null;
                    LanneBex.Manager.PairingManager.instance.SendBLELookup();
                    gameObject.SetActive(false);
                }
            }
        }

        // Checked every frame in every phase, so losing pairing at any point runs the same
        // teardown and closes the object.
        if (LanneBex.Manager.PairingManager.instance.pairingMode == LanneBex.Manager.PairingManager.PairingMode.None)
        {
            LanneBex.Manager.PairingManager.instance.FirmwareUpdating = false;
            LanneBex.Manager.PairingManager.instance.ResetUpdateLocationCorrect();
            LanneBex.Manager.PairingManager.instance.onUpdateLocationCorrect = null;
            LanneBex.Manager.PairingManager.instance.SendBLELookup();
            gameObject.SetActive(false);
        }

    }
}
