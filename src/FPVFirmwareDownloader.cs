/*
 * Downloads one file from a URL in a Unity coroutine, shows its progress while it runs, and on
 * success keeps the bytes in memory and writes them under the app's persistent data folder in an
 * "fpv" subfolder. Callers start it with onDownload and then poll Progress and ErrorCode, because
 * nothing else signals that the download has finished.
 */
using UnityEngine;
 
using System.Collections;
using System.IO;

public class FPVFirmwareDownloader : MonoBehaviour {

	/// <summary>
	/// Bit flags. Only 0x01 is set here, for a failed download, a failed write or an exception, and
	/// this class never clears it, so the flag stays set for later downloads.
	/// </summary>
	public int _errorInfo = 0x00;
    private byte[] _firmware = null;
    private int _firmwareSize = 0;
	private float _progress = 0.0f;

    public int ErrorCode { get { return _errorInfo; } }
    public byte[] Firmware { get { return _firmware; } }
    public int FirmwareSize { get { return _firmwareSize; } }
    public float Progress { get { return _progress; } }
	
	// Use this for initialization
	void Start () {
		_progress = 0.0f;
	}
	
    public void onDownload(string url, string filename)
    {
        StartCoroutine(DownloadFirmware(url,filename));
        Debug.Log("FPVFirmwareUpdateManager onDownload "+Path.Combine(url, filename));
    }
 
    private IEnumerator DownloadFirmware(string url, string filename)
    {
        WWW download = new WWW(Path.Combine(url,filename));

        while (!download.isDone) 
        {
            // Progress is sampled every 0.1 s. On failure it keeps the last sampled value, and it
            // becomes 1.0 only after a successful download has been saved.
            _progress = download.progress;
            yield return new WaitForSeconds(0.1f);
        }

        yield return download;
 
        Debug.Log("FPVFirmwareUpdateManager DownloadFirmware done");
        try
        {
            if (download.error == null)
            {
                _firmware = download.bytes;
                _firmwareSize = download.bytesDownloaded;

                // 파일 생성 
                if (Directory.Exists(Path.Combine(Application.persistentDataPath, "fpv")) == false)
                {
                    Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "fpv"));
                }

                // The saved name keeps only the last path segment, so filename "v2/main.bin" is
                // written to fpv/main.bin. SaveFile returns 0 both when writing throws and when
                // the data is empty, and either case sets the error flag.
                if (SaveFile(Path.Combine(Application.persistentDataPath, "fpv/" + Path.GetFileName(filename)), _firmware) == 0)
                {
                    _errorInfo = _errorInfo | 0x01;
                }
                _progress = 1.0f;
            }
            else
            {
                Debug.Log("main firmware a download fail.");
                _errorInfo = _errorInfo | 0x01;
            }
        }
        catch
        {
            _errorInfo = _errorInfo | 0x01;
            Debug.Log("Main patch a download failure");
        }

        download.Dispose();
        download = null;
    }

    /// <summary>
    /// Writes all the bytes to the path, replacing any existing file. It returns the byte count
    /// written, or 0 after logging the exception.
    /// </summary>
    public int SaveFile(string _name, byte[] pData)
    {
        int savedSize = 0;

        Debug.Log(" SaveFile : " + pData.Length + "bytes" + _name);
        try
        {
            FileStream keepDownStream = new FileStream(_name, FileMode.Create, FileAccess.Write);
            if (keepDownStream != null)
            {
                keepDownStream.Write(pData, 0, pData.Length);
                keepDownStream.Close();

                savedSize = pData.Length;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(" File save error : " + _name);
            Debug.Log(" reason : "+e.ToString());
        }

        return savedSize;
    }
}
