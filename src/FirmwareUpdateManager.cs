/*
 * Runs a firmware version popup that loads localized labels from an asset bundle, shows the
 * current firmware version, asks a server for the latest one and can start a download. Start reads
 * a stored firmware.dat JSON into _firmware, hides the update button and starts LoadData.
 * VersionUpdate reads _serverVersion, which only VersionCheckStart sets, so a version check has to
 * finish first. When no stored file parsed, the current version comes from the main and sub image
 * versions that PairingManager holds.
 */
using System.Collections;
using System.IO;
using SimpleJSON;
using LanneBex.Manager;
using UnityEngine;
using LanneBex.Etc;
using LanneBex.Global;

public class FirmwareUpdateManager : MonoBehaviour
{
	public string versionURL;
	public UILabel lblTitle;
	public UILabel lblCurrent;
	public UIButton btnUpdate;
	public UILabel lblUpdate;
	public UILabel btnCheckLabel;
	public UILabel btnUpdateLabel;
	public UILabel btnDoneLabel;
	
	public FirmwareDownloader downloader;

	private JSONNode _firmware = null;
	private JSONNode _serverVersion = null;

	private string txtVersionCheck;
	private string txtVersionUpdate;
	private string txtVersionCheckButton;
	private string txtVersionUpdateButton;
	private string txtDone;

	private bool _isCheckUpdate;
	
	IEnumerator LoadData()
	{
		string stpath;
		stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Firmware.unity3d");
		WWW wData = new WWW(stpath);
		yield return wData;
		if (wData.error == null)
		{
			TextAsset _levelAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
			wData.assetBundle.Unload(false);

			ExcelReader excelReader = new ExcelReader();
			// Rows 2 to 6 are read, so fewer than seven rows leaves every label unchanged; column
			// 0 holds Korean text and column 1 holds all other languages.
			if (excelReader.LoadAsset(_levelAsset) && excelReader.RowsCount > 6)
			{	
				if (Application.systemLanguage == SystemLanguage.Korean)
				{
					txtVersionCheck = excelReader.GetString(2, 0);
					txtVersionUpdate = excelReader.GetString(3, 0);
					txtVersionCheckButton = excelReader.GetString(4, 0);
					txtVersionUpdateButton = excelReader.GetString(5, 0);
					txtDone = excelReader.GetString(6, 0);
				}
				else
				{
					txtVersionCheck = excelReader.GetString(2, 1);
					txtVersionUpdate = excelReader.GetString(3, 1);
					txtVersionCheckButton = excelReader.GetString(4, 1);
					txtVersionUpdateButton = excelReader.GetString(5, 1);
					txtDone = excelReader.GetString(6, 1);
				}
				btnCheckLabel.text = txtVersionCheckButton;
				btnUpdateLabel.text = txtVersionUpdateButton;
				btnDoneLabel.text = txtDone;
				// Formatting with an empty string blanks the version placeholder until a real
				// version is known.
				lblUpdate.text = string.Format(txtVersionUpdate, "");
				lblCurrent.text = string.Format(txtVersionCheck, "");
			}
		}
		else
		{
			Debug.Log("Firmware.unity3d file not found.");
		}
		wData.Dispose();

		// Without a stored file, the version is shown as main.sub, so image versions 3 and 7 give
		// "3.7".
		if (_firmware != null)
		{
			try{
				if (_firmware["version"] != null)
				{
					lblCurrent.text = string.Format(txtVersionCheck, _firmware["version"].AsInt);
				}
			}catch{
				Debug.Log("Current version table setting failure.");
			}
		}
		else if(PairingManager.instance.FirmwareUpdateMainInfomation != null && PairingManager.instance.FirmwareUpdateSubInfomation != null)
		{
			lblCurrent.text = string.Format(txtVersionCheck, PairingManager.instance.FirmwareUpdateMainInfomation.imageVersion + "." + PairingManager.instance.FirmwareUpdateSubInfomation.imageVersion);
		}

		yield return null;
	}


	/// <summary>
	/// PairingManager calls this back after Start registers it; the update button is hidden
	/// whenever either image info is missing.
	/// </summary>
	void OnUpdateInformation()
	{
		if (PairingManager.instance.FirmwareUpdateMainInfomation != null && PairingManager.instance.FirmwareUpdateSubInfomation != null)
        {
			lblCurrent.text = string.Format(txtVersionCheck, PairingManager.instance.FirmwareUpdateMainInfomation.imageVersion + "." + PairingManager.instance.FirmwareUpdateSubInfomation.imageVersion);
        }else
		{
			btnUpdate.gameObject.SetActive(false);
		}
	}

	// Use this for initialization
	void Start()
	{
		// Assigning replaces any earlier handler, and OnDestroy clears it again.
		PairingManager.instance.onUpdateInformation = OnUpdateInformation;

		_firmware = LoadVersionInfo();
		btnUpdate.gameObject.SetActive(false);
		StartCoroutine(LoadData());

	}

	void OnDestroy()
	{
		PairingManager.instance.onUpdateInformation = null;
	}
	public void VersionCheck()
	{
		StartCoroutine(VersionCheckStart());	
	}

	IEnumerator VersionCheckStart() {

		WWW download = new WWW(versionURL);
		yield return download;
		try
		{
			if (download.error == null && download.text != null)
			{
				_serverVersion = JSON.Parse(download.text);

				// With a stored file, a single integer is compared, so local 4 against server 5
				// shows the button and fills the label with 5.
				if (_firmware != null)
				{
					if (_firmware["version"].AsInt < _serverVersion["version"].AsInt)
					{
						btnUpdate.gameObject.SetActive(true);
						lblUpdate.text = string.Format(txtVersionUpdate, _serverVersion["version"].AsInt);		
					}
				}
				else
				{
					// Otherwise the versionInfo entry whose version equals the top-level version
					// supplies the main and sub versions. The button appears if either device
					// image is older, or if the device versions are unknown.
					JSONArray versionlist = _serverVersion["versionInfo"].AsArray;

					foreach (JSONNode vers in versionlist)
					{
						if (vers != null && vers["version"].AsInt == _serverVersion["version"].AsInt)
						{	
							lblUpdate.text = string.Format(txtVersionUpdate, (string)vers["main"]["version"] + "." + (string)vers["sub"]["version"]);
							if(PairingManager.instance.FirmwareUpdateMainInfomation != null && PairingManager.instance.FirmwareUpdateSubInfomation != null)
							{
								if(PairingManager.instance.FirmwareUpdateMainInfomation.imageVersion < vers["main"]["version"].AsInt ||  PairingManager.instance.FirmwareUpdateSubInfomation.imageVersion < vers["sub"]["version"].AsInt)
						        {
									btnUpdate.gameObject.SetActive(true);
								}
							}else
							{
								btnUpdate.gameObject.SetActive(true);
							}
						}
					}
				}
			}
			else
			{
				Debug.Log("Network erorr 1");
			}
		}
		catch
		{
			Debug.Log("Network erorr 2");
		}
	}

	public void VersionUpdate()
	{
		if (downloader != null)
		{
			downloader.gameObject.SetActive(true);
			// Entries are matched the same way as in VersionCheckStart. Each match stops the
			// pairing state commands before the entry is handed to the downloader.
			JSONArray versionlist = _serverVersion["versionInfo"].AsArray;

			foreach (JSONNode vers in versionlist)
			{
				if (vers != null && vers["version"].AsInt == _serverVersion["version"].AsInt)
				{
					PairingManager.instance.StopSendStateCommand();
					
					downloader.StartDownload(vers);
					btnUpdate.gameObject.SetActive(false);
				}
			}
		}
	}

	public void ClosePopup()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns null when the file is absent, cannot be read, or does not parse as JSON.
	/// </summary>
	public JSONNode LoadVersionInfo()
	{
		byte[] original = null;

		try
		{
			if (!File.Exists(Path.Combine(Application.persistentDataPath, "firmware.dat"))) return null;

			using (FileStream fs = new FileStream(Path.Combine(Application.persistentDataPath, "firmware.dat"), FileMode.Open, FileAccess.Read))
			{
				if (fs != null)
				{
					original = new byte[fs.Length];
						int length = (int)fs.Length;
						int rcvLen = 0;
						// Read may return fewer bytes than asked for, so the loop keeps going
						// until the whole length is read.
						while (length > 0)
						{
							int readLen = fs.Read(original, rcvLen, length);
							// A zero-byte read means the end of the stream, so the loop stops with
							// whatever has arrived.
							if (readLen == 0)
								break;

							rcvLen += readLen;
							length -= readLen;
						}

					fs.Close();
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.Log(" firmware file load error reason : " + e.ToString());
		}

		if (original != null)
		{
			// The bytes are decoded with the platform's default encoding before JSON parsing.
			string str = System.Text.Encoding.Default.GetString(original);
			if (str != null)
			{
				JSONNode resultJson = JSON.Parse(str);
				if (resultJson != null)
				{
					return resultJson;
				}
			}
		}

		return null;
	}
}
