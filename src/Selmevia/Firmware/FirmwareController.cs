/*
 * Loads firmware version information from a JSON file in Unity's persistent data folder when the
 * controller is constructed, and writes a default file if none exists or parsing yields no node.
 * The constructor reads the whole file into a byte array, decodes it with the default encoding and
 * parses it with SimpleJSON. The three version properties then share that parsed node and read its
 * "main", "sub" and "fpv" keys as integers. Any exception during loading is logged rather than
 * thrown, so a failed load leaves the node null and every version property returns 0.
 */
using System.IO;
using System.Text;
using UnityEngine;
using LitJson;

namespace Selmevia.Firmware
{
    public class FirmwareController
    {
        public static string firmwareInfoFilename = "Firmware.json";
        public enum FirmwareType
        {
            Unknown,    // 0
            Lorvovan_MAIN,
            Lorvovan_SUB,
            Lorvovan_FPV,
            Max
        }

        [System.Serializable]
        public class FirmwareClass
        {
            public FirmwareType firmwareType;
            public Object firmware;
        }

        public FirmwareClass[] firmwareList;
        private SimpleJSON.JSONNode firmwareInfo;

        public int MainVersion
        {
            get
            {
                if (firmwareInfo != null)
                {
                    try
                    {
                        // Any exception from the lookup or the integer conversion becomes 0, the
                        // same value returned when nothing was loaded.
                        return firmwareInfo["main"].AsInt;
                    }
                    catch (System.Exception)
                    {
                        return 0;
                    }
                }

                return 0;
            }
        }
        public int SubVersion
        {
            get
            {
                if (firmwareInfo != null)
                {
                    try
                    {
                        return firmwareInfo["sub"].AsInt;
                    }
                    catch (System.Exception)
                    {
                        return 0;
                    }
                }

                return 0;
            }
        }
        public int FPVVersion
        {
            get
            {
                if (firmwareInfo != null)
                {
                    try
                    {
                        return firmwareInfo["fpv"].AsInt;
                    }
                    catch (System.Exception)
                    {
                        return 0;
                    }
                }
                return 0;
            }
        }

        public FirmwareController()
        {
            if (firmwareInfo == null)
            {
                try
                {
                    string filename = Path.Combine(Application.persistentDataPath, firmwareInfoFilename);
                    // local에 json파일이 있는지 확인하고
                    if (File.Exists(filename) == true)
                    {
                        // 있다면 로드해온다.
                        byte[] fileData = null;
                        FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

                        if (fs != null)
                        {
                            // File 크기만큼 생성해서
                            fileData = new byte[fs.Length];

                            // One Read call may return fewer bytes than asked for, so the loop
                            // keeps reading until all fs.Length bytes are in; for example, a
                            // 10-byte file read as 6 and then 4 bytes moves pos from 0 to 6 to 10
                            // and length from 10 to 4 to 0.
                            int length = (int)fs.Length;
                            int pos = 0;
                            while (length > 0)
                            {
                                int bytesRead = fs.Read(fileData, pos, length);

                                // A Read result of 0 means end of stream, so the loop stops and
                                // any unfilled tail of fileData stays zero.
                                if (bytesRead == 0)
                                    break;

                                pos += bytesRead;
                                length -= bytesRead;
                            }
                            fs.Close();
                        }

                        if (fileData != null)
                        {
                            var jsonString = Encoding.Default.GetString(fileData);

                            if(jsonString != null)
                                firmwareInfo = SimpleJSON.JSON.Parse(jsonString);
                        }
                    }

                    // Reached when the file was missing or parsing gave no node; a new node
                    // holding only a "version" of "0" is written back so that a later construction
                    // finds a file.
                    if (firmwareInfo == null)
                    {
                        firmwareInfo = new SimpleJSON.JSONNode();

                        firmwareInfo["version"] = "0";
                        var jsonString = firmwareInfo.ToString();
                        byte[] fileData = Encoding.Default.GetBytes(jsonString);
                        SaveFile(filename, fileData);
                    }                    
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }
        }

        /// <summary>
        /// Creates or truncates the file and writes all of pData; errors are logged with a " reason
        /// : " prefix and are not rethrown.
        /// </summary>
        private void SaveFile(string _name, byte[] pData)
        {
            try
            {
                FileStream fs = new FileStream (_name, FileMode.Create, FileAccess.Write);
                if (fs != null)
                {
                    fs.Write (pData, 0, pData.Length);
                    fs.Close ();
                }              
            }
            catch (System.Exception e)
            {
                Debug.Log (" reason : " + e.ToString ());
            }   
        }
    }
}
