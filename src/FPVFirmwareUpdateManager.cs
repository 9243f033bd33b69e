/*
 * Checks a server firmware version against a JSON record stored under persistentDataPath,
 * downloads the firmware through an FPVFirmwareDownloader, and then hands it to the pairing
 * manager. FPVVersionCheck loads the local record. VersionCheck then fetches the server JSON and
 * shows the update button if no local record was loaded or the server version is higher.
 * StartDownload is the handler for both steps: before the download finishes it starts it, and once
 * Update has moved _status to DownloadComplete it sends the firmware instead. The shared _status
 * field links Update, StartDownload and ValidUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FPVFirmwareUpdateManager : MonoBehaviour
{
    static string versionURL = "http://203.0.113.10/Lorvovan/firmwareFPV.php";

    static string localFile = "/firmware/firmwareFPV.json";
    
    /// <summary>
    /// Parsed server reply, set by VersionCheckStart and later read for "url" and "filename" when
    /// the download starts.
    /// </summary>
    SimpleJSON.JSONNode _serverVersion;
    /// <summary>
    /// Stays null until FPVVersionCheck finds and parses the local file, which makes any successful
    /// server reply count as an update.
    /// </summary>
    SimpleJSON.JSONNode _localVersion;
    
    public UIButton btnUpdate;
    public UIButton btnCheck;
    public UIButton btnDone;
    	
	public enum FirmwareUpdateStatus                //Order!! strickly fixed
	{
		CheckVersion = 0,                           //You should not change this order
		CheckFPVKit,
		
		Ready,
		Downloading,                                // Click start download
        DownloadComplete,                           // Downlaod 100%
		Updating,                                   // Click start firmware update
		UpdateComplete,
	}
		
	FirmwareUpdateStatus _status;
	
	public FPVFirmwareDownloader    	downloader;

    /// <summary>
    /// Polls the downloader only while Downloading. Re-showing the update button here makes its
    /// next press take the send branch of StartDownload.
    /// </summary>
    void Update()
    {
        if(_status == FirmwareUpdateStatus.Downloading)
        {
            if (downloader.Progress == 1.0f)
            {
                _status = FirmwareUpdateStatus.DownloadComplete;
                Debug.Log("FPVFirmwareUpdateManager DownloadComplete");
                btnUpdate.gameObject.SetActive(true);
            }
        }
    }

    public void FPVVersionCheck()
    {
        // The leading slash is trimmed because Path.Combine returns a rooted second argument
        // unchanged, which would drop persistentDataPath.
        string path = System.IO.Path.Combine(Application.persistentDataPath, localFile.TrimStart('/'));

        // A missing file leaves _localVersion as it was. Read or parse exceptions are swallowed
        // and only logged.
        try
        {
            if (System.IO.File.Exists(path))
            {
                _localVersion = SimpleJSON.JSON.Parse(System.IO.File.ReadAllText(path));
            }
        }
        catch
        {
            Debug.Log("Network erorr 2");
        }
    }

	public void VersionCheck()
	{
        Debug.Log("FPVFirmwareUpdateManager VersionCheck");
		StartCoroutine(VersionCheckStart());
	}
	       
    /// <summary>
    /// True only between download completion and the send in StartDownload, which moves _status on
    /// to UpdateComplete.
    /// </summary>
    public bool ValidUpdate()
    {
        if(_status == FirmwareUpdateStatus.DownloadComplete)
            return true;

        return false;
    }
    
	IEnumerator VersionCheckStart()
	{       
        WWW download = new WWW(versionURL);
                
		// Suspends the coroutine until the request finishes, so error and text are final below.
		yield return download;		

        try
        {
            if (download.error == null && download.text != null)
            {
                Debug.Log(download.text);
                
                _serverVersion = SimpleJSON.JSON.Parse(download.text);

                if (_localVersion != null)
                {
                    // For example, local 3 and server 4 swaps the buttons. Equal versions leave
                    // both buttons as they were.
                    if (_localVersion["version"].AsInt < _serverVersion["version"].AsInt)
                    {
                        btnUpdate.gameObject.SetActive(true);
                        btnCheck.gameObject.SetActive(false);
                    }
                }
                else
                {
                    btnUpdate.gameObject.SetActive(true);
                    btnCheck.gameObject.SetActive(false);
                }

            }
            else
            {
                Debug.Log("Network download error 1");
            }
        }
        catch
        {
            Debug.Log("Network parse error 2");
        }
        
    }
            
	/// <summary>
	/// One button drives both phases, and _status decides which one runs.
	/// </summary>
	public void StartDownload()
	{
        if (_status == FirmwareUpdateStatus.DownloadComplete)
        {
            _status = FirmwareUpdateStatus.Updating;

            btnDone.gameObject.SetActive(false);
            btnUpdate.gameObject.SetActive(false);

            Debug.Log("FPVFirmwareUpdateManager SendFirmware");
            LanneBex.Manager.PairingManager.instance.SendFirmware(2, downloader.Firmware);
            // Set right after SendFirmware returns, so the Done button reappears as soon as the
            // call finishes.
            _status = FirmwareUpdateStatus.UpdateComplete;
            btnDone.gameObject.SetActive(true);
        }
        else
        {
            Debug.Log("FPVFirmwareUpdateManager StartDownload");
            btnUpdate.gameObject.SetActive(false);
            StartCoroutine(Downloader());
        }
	}

	IEnumerator Downloader()
	{
        // Waits one frame, so the state change and download start happen after the button handler
        // returns.
        yield return null;

		_status = FirmwareUpdateStatus.Downloading;
		// Relies on _serverVersion having been set by a successful VersionCheckStart.
		downloader.onDownload((string)_serverVersion["url"], (string)_serverVersion["filename"]);
	}
    
	public void UpdateFirmware(int type, int version)
	{		
	}

    /// <summary>
    /// Hides the whole panel. _status is left unchanged.
    /// </summary>
    public void PressDone()
    {
        this.gameObject.SetActive(false);
    }
}
