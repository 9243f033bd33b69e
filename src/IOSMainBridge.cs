  /*
   * Calls native iOS functions linked into the app binary (DllImport "__Internal") for voice and
   * vibration. It also saves, loads and checks files through FileStream. Each file method catches
   * and logs any exception instead of throwing it.
   */
  using System;
using UnityEngine;
using System.Runtime.InteropServices;
using System.IO;

public class IOSMainBridge
{
    [DllImport("__Internal")]
    static private extern void iOSBridgeCreateVoice(string gameObjName);
    [DllImport("__Internal")]
    static private extern void iOSBridgeStartVoice();
    [DllImport("__Internal")]
    static private extern void iOSBridgeStopVoice();
    [DllImport("__Internal")]
    static private extern void iOSBridgeVibrate(float millisecond);

    public void CreateVoice(string bridgeName)
    {
        iOSBridgeCreateVoice(bridgeName);
    }

    public void StartVoice()
    {
        iOSBridgeStartVoice();
    }

    public void StopVoice()
    {
        iOSBridgeStopVoice();
    }

    public void Vibrate(float millisecond)
    {
        iOSBridgeVibrate(millisecond);
    }

    public int SaveFile(string _name, byte[] pData)
    {
        int result = 0;
        Debug.Log(" SaveFile : " + _name);
        try
        {
            // FileMode.Create makes a new file or truncates an existing one, so the file ends up
            // holding exactly pData.
            FileStream _fs = new FileStream(_name, FileMode.Create, FileAccess.Write);
            if (null != _fs)
            {
                _fs.Write(pData, 0, pData.Length);
                _fs.Close();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(" File save error : " + _name);
            Debug.Log(" reason : " + e.ToString());
        }
        return result;
    }

    public byte[] LoadFile(string _name)
    {
        // Stays null when the file cannot be opened or read.
        byte[] filedata = null;
        Debug.Log(" LoadFile : " + _name);
        try
        {
            FileStream _fs = new FileStream(_name, FileMode.Open, FileAccess.Read);
            if (null != _fs)
            {
                filedata = new byte[_fs.Length];
                int length = (int)_fs.Length;
                int offset = 0;
                // Read may return fewer bytes than asked, so the loop keeps filling the remaining
                // range until it is full or Read returns 0. Example: a 10-byte file read as 6 then
                // 4 ends with offset 10 and length 0.
                while (length > 0)
                {
                    int numBytesRead = _fs.Read(filedata, offset, length);
                    if (numBytesRead == 0) break;
                    offset += numBytesRead;
                    length -= numBytesRead;
                }
                _fs.Close();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(" File load error : " + _name);
            Debug.Log(" reason : " + e.ToString());
        }
        return filedata;
    }

    public int IsFileExist(string _name)
    {
        int result = 0;
        try
        {
            FileStream _fs = new FileStream(_name, FileMode.Open, FileAccess.Read);
            if (null != _fs)
            {
                // Returns the file length, so an existing empty file gives 0 just as a missing one
                // does.
                result = (int)_fs.Length;
                _fs.Close();
            }
        }
        catch (Exception)
        {
            Debug.Log(" File is not exist : " + _name);
        }
        return result;
    }
}
