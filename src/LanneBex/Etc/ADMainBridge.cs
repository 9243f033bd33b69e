/*
 * Calls methods by name on the current Android activity through AndroidJavaObject. init must run
 * first, and it fills adObject only on Android; every other method calls through adObject. The
 * Check methods and IsDroneFighterAvailable treat any nonzero reply as true. IsBluetoothOn,
 * IsGoogleLogin, IsNetworkOn, IsVoiceAvailable and SetBluetoothOn need exactly 1. ParseMessage and
 * getToken decode length-prefixed string lists.
 */
using UnityEngine;

namespace LanneBex.Etc
{
    public class ADMainBridge
    {
        AndroidJavaObject adObject;

        public System.Action<string[]>	m_SpeechResultAction;
		
		
        public void init()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // The using block disposes the class handle; the activity object it returned is
                // kept in adObject.
                using (AndroidJavaClass androidUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    adObject = androidUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                }
            }
        }

        // permission
        public bool CheckBluetoothPermission()
        {
            int nResult = 0;

            nResult = adObject.Call<int>("checkBluetoothPermission");

            return (nResult == 0) ? false : true;
        }

        public bool CheckCameraPermission()
        {
            int nResult = 0;

            nResult = adObject.Call<int>("checkCameraPermission");

            return (nResult == 0) ? false : true;
        }

        public bool CheckVoicePermission()
        {
            int nResult = 0;

            nResult = adObject.Call<int>("checkVoicePermission");

            return (nResult == 0) ? false : true;
        }

		public void CreateVoice(string bridgeName)
		{
			adObject.Call("createVoice", bridgeName);
		}
		
		public int GetOsVersion()
		{
			return adObject.Call<int>("getAndroidOs");
		}
		
		/// <summary>
		/// Reads one length:text token starting at startIndex and sets stopIndex just past it. From
		/// index 2 of 2:5:hello3:abc, it returns hello with stopIndex 1 + 1 + 5 + 2 = 9.
		/// </summary>
		string getToken( string currentString, int startIndex, out int stopIndex )
        {
            string	retText = string.Empty;
            int		endChar = 0;

            try
            {
                string temp = currentString.Substring(startIndex);
                endChar = temp.IndexOf(':');

                // With no colon left, it returns an empty string and stopIndex lands one past
                // startIndex.
                if (endChar < 0)
                {
                    endChar = 0;
                }
                else
                {
                    string sLength = temp.Substring(0, endChar);
                    retText = temp.Substring(endChar + 1, int.Parse(sLength));
                }
            }
            catch (System.Exception e)
            {
                // A bad length or too-short text is logged instead of thrown, and the token comes
                // back empty.
                Debug.Log("2. e : " + e.Message);
            }

            stopIndex = endChar + 1 + retText.Length + startIndex;

            return retText;
        }

        public void GoogleLogin(string _name)
		{
			adObject.Call("googleLogin", _name);
        }

		public void InitSensor()
		{
			adObject.Call("initSensor");
		}

		public bool IsDroneFighterAvailable(string _name)
        {
            int nResult = 0;
			nResult = adObject.Call<int>("isDroneFighterAvailable", _name);
			
			if( nResult == 0 )
            {
            	return false;
            }
			return true;
		}
		
		public int IsFileExist(string _name)
		{
			return adObject.Call<int>("isFileExist", _name);
		}
		
		public bool IsBluetoothOn()
		{
			int nResult = 0;
			nResult = adObject.Call<int>("isBluetoothOn");
            if (nResult == 1)
                return true;
            return false;
		}

        public bool IsGoogleLogin()
        {
            int nResult = 0;
            nResult = adObject.Call<int>("IsGoogleLogin");
            if (nResult == 1)
                return true;
            return false;
        }

        public bool IsNetworkOn()
		{
			int nResult = 0;
			nResult = adObject.Call<int>("IsNetworkOn");
            if (nResult == 1)
                return true;
            return false;
        }

        public bool IsVoiceAvailable()
		{
			int nResult = 0;
			nResult = adObject.Call<int>("recognitionAvailable");
            if (nResult == 1)
                return true;
            return false;
        }
		
		public byte[] LoadFile(string _name)
		{
			return adObject.Call<byte[]>("loadFile", _name);
		}
		
		/// <summary>
		/// The leading count: gives the array size, then getToken reads that many tokens back to
		/// back, so 2:5:hello3:abc yields hello and abc. A message without a leading count and
		/// colon throws.
		/// </summary>
		string[]	ParseMessage(string message)
		{
			int nIndex, nStartIndex;

			nIndex		= message.IndexOf( ':' );
			string		sCount		= message.Substring( 0, nIndex );
			int			nCount		= int.Parse( sCount );
			string[]	rArray 		= new string[nCount];

			nStartIndex	= nIndex+1;

			for( int i=0; i<nCount; ++i )
			{
				rArray[i]	= getToken( message, nStartIndex, out nStartIndex );
			}

			return rArray;
		}
		
		// permission
        public void BluetoothRequestPermissions(string _name)
		{
			adObject.Call("requestBluetoothPermissions", _name);
		}
		
		public void CameraRequestPermissions(string _name)
		{
			adObject.Call("requestCameraPermissions", _name);
		}
		
		public void VoiceRequestPermissions(string _name)
		{
			adObject.Call("requestVoicePermission", _name);
		}
		
		public int SaveFile(string _name, byte[] pData)
		{
			return adObject.Call<int>("saveFile", _name, pData);
		}

		public bool SetBluetoothOn(bool isEnabled)
		{
			int nResult = 0;
			nResult = adObject.Call<int>("setBluetooth", isEnabled);
            if (nResult == 1)
                return true;
            return false;
        }

		
		public void StartRepeatVoice()
		{
			adObject.Call("startRepeatVoice");
		}
		
		public void StartVoice()
		{
			adObject.Call("startVoice");
		}

		public void StopVoice(bool isDestroy)
		{
			adObject.Call("stopVoice", isDestroy);
		}
		
        public void StartAccelSensor(string objectName)
		{
			adObject.Call("startAccelSensor", objectName);
		}

		public void StartAngleSensor(string objectName)
		{
			adObject.Call("startAngleSensor", objectName);
		}
		
		public void StartDroneFighterControl(string bridgeName)
		{
			adObject.Call("startDroneFighterControl", bridgeName);
		}

		public void StartGyroSensor(string objectName)
		{
			adObject.Call("startGyroSensor", objectName);
		}
		
		public void StopDroneFighterControl()
		{
			adObject.Call("stopDroneFighterControl");
		}
		
		public void StopRepeatVoice()
		{
			adObject.Call("stopRepeatVoice");
		}
		
		public void StopSensor()
		{
			adObject.Call("stopSensor");
		}

		public void Vibrate(float millisecond)
		{
			// The Java side receives the duration as text, formatted with the current culture.
			string temp = System.Convert.ToString(millisecond);
			adObject.Call("setVibrate", temp);
		}
    }
}
