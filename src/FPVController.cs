/*
 * Streams live video from the native plugin onto this object's renderer. Update drives everything
 * from the main thread. While disconnected, it calls OpenVideo about once a second, and that
 * worker thread runs openVideoStream and sets isConnected on success. Once connected, Update
 * starts the decode thread (onFrameMove) and the end-of-frame coroutine, and creates or resizes a
 * texture whose native pointer the plugin draws into. The decode thread and the coroutine pass
 * frames through hasNewFrame, while _streamLock keeps decodeFrame and the render event from
 * overlapping. Leaving Wi-Fi pairing or destroying the object runs CloseVideo.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

public class FPVController : MonoBehaviour {
    private Thread streamConnectThread;
    private Thread streamFrameThread;

	/// <summary>
	/// _lock serializes the singleton lookup in Instance, and _streamLock is shared by the decode
	/// thread and the end-of-frame coroutine.
	/// </summary>
	private static object _lock = new object();
	private static object _streamLock = new object();

	/// <summary>
	/// At the 60 fps target set in Awake, fAccum passes this 1/30 s interval about every second
	/// frame, so the connected branch of Update runs at roughly 30 Hz.
	/// </summary>
	private float frameInterval = 1f/30f;

    /// <summary>
    /// The first read finds an existing component in the scene or creates a GameObject carrying
    /// one, calls init in either case and caches the result; later reads return the cached
    /// instance.
    /// </summary>
    public static FPVController Instance
	{
		get
		{
			lock (_lock)
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof (FPVController)) as FPVController;
					if (_instance == null)
					{
						GameObject go = new GameObject("FPVImage");
						_instance = go.AddComponent<FPVController>();
						_instance.init();
					
					}
					else
					{
						_instance.init();
					}
				}
				return _instance;
			}
		}
	}

    private static FPVController _instance;
	private static bool _isInitComplete = false;

	private UIPanel mainPanel;
	private bool isConnected = false;

	private bool isProcessingFrame = false;
	/// <summary>
	/// Loop condition for the decode thread; CloseVideo clears it before joining so the thread can
	/// leave its loop.
	/// </summary>
	private bool _runFrameThread = true;
	/// <summary>
	/// Shared timer: while connected it counts toward frameInterval, and while disconnected it
	/// counts toward the one-second reconnect attempt.
	/// </summary>
	private float fAccum = 0f;

	// Declare Unity's DLL functions:
	[DllImport("movieInterface")]
    public static extern int openStream( string streamPath );
	[DllImport("movieInterface")]
    public static extern int decodeFrame();
	[DllImport("movieInterface")]
	public static extern int getPictureSize();
	[DllImport("movieInterface")]
	public static extern int getWidth();
	[DllImport("movieInterface")]
	public static extern int getHeight();
	[DllImport("movieInterface")]
	public static extern void getFrame([Out] byte[] pData);
	[DllImport("movieInterface")]
    public static extern int closeStream();
	[DllImport("movieInterface")]
	private static extern void SetTextureFromUnity(System.IntPtr texturePtr);
	[DllImport("movieInterface")]
	private static extern System.IntPtr GetRenderEventFunc ();
	[DllImport("movieInterface", EntryPoint="startRecording")]
	public static extern int startRecording();
	[DllImport("movieInterface", EntryPoint="writeRecording")]
	public static extern int writeRecording(float deltaTime);
	[DllImport("movieInterface", EntryPoint="endRecording")]
	public static extern int endRecording();
	
    private void init()
    {

    }

	void Awake()
    {
        Application.targetFrameRate = 60;
    }

    // Use this for initialization
    void Start () {
        // Both threads are created unstarted; OpenVideo starts the connect thread, and Update
        // starts the frame thread after a connection succeeds.
        streamConnectThread = new Thread(new ThreadStart(openVideoStream));
        streamFrameThread = new Thread(new ThreadStart(onFrameMove));
        
		float distanceToScreen = 0f;
		Camera camera = GameObject.Find("UI Root").transform.FindChild("Camera").GetComponent<Camera>();
		// The plane's depth is 0.2 times the UI camera's orthographic size, and its width scales
		// that by the screen aspect; for example, size 1 on a 1920×1080 screen gives a depth of
		// 0.2 and a width of about 0.356.
		distanceToScreen = camera.orthographicSize * 0.2f;
		float planeWidth = (distanceToScreen * Screen.width) / Screen.height;
 
		transform.localScale = new Vector3(planeWidth, 1f, distanceToScreen);
		
		UIRoot uiroot = FindObjectOfType<UIRoot>();
		if (uiroot != null)
		{
			mainPanel = uiroot.gameObject.GetComponent<UIPanel>();
		}
		else
		{
            // error
            Debug.Log("MainPanel not found.");
		}

		GetComponent<Renderer>().material.color = Color.black;
	}

	// Update is called once per frame
	void Update () 
	{
		if (isConnected)
        {
			fAccum += Time.deltaTime;
			if (fAccum > frameInterval)
			{
				// Any pairing mode other than Wi-Fi tears the stream down, and the timer restarts
				// from zero.
				if (LanneBex.Manager.PairingManager.instance.pairingMode != LanneBex.Manager.PairingManager.PairingMode.PairingWifi)
				{
					if (isConnected)
					{
						CloseVideo();
					}
					fAccum = 0;
					return;
				}

                if (isProcessingFrame == false)
                {
                    isProcessingFrame = true;

                    // Only a freshly created thread is Unstarted, so the decode thread and the
                    // upload coroutine start once per connection.
                    if (streamFrameThread != null && streamFrameThread.ThreadState == System.Threading.ThreadState.Unstarted)
                    {
                        streamFrameThread.Start();
                        StartCoroutine(CallPluginAtEndOfFrames());
                    }

                    int currSize = getPictureSize();

                    if (currSize > 0)
                    {
						// The texture is created once and resized when the reported picture size
						// changes. It is handed to the plugin by native pointer; the end-of-frame
						// upload coroutine starts with each connection's decode thread.
						if (currSize != pictureSize)
	                    {
							if (rtspTexture == null)
							{
								rtspTexture = new Texture2D(getWidth(), getHeight(), TextureFormat.RGB24, false);
		                        rtspTexture.Apply();
								
								GetComponent<Renderer>().material.mainTexture = rtspTexture;
								GetComponent<Renderer>().material.color = Color.white;
		                        SetTextureFromUnity(rtspTexture.GetNativeTexturePtr());

            		            texID = rtspTexture.GetNativeTexturePtr().ToInt32();
							}
							else
							{
								rtspTexture.Resize(getWidth(), getHeight());
							}

							pictureSize = currSize;
	                    }
					
						if (isRecoding)
						{
							// Passes the time accumulated since the previous tick, about 0.033 s
							// at 30 Hz.
							writeRecording(fAccum);
						}
					}

					isProcessingFrame = false;
                }

				fAccum = 0f;
			}
        }
        else
		{
			// No retry happens while a connect thread is still running; otherwise OpenVideo is
			// called once more than a second has accumulated.
			if (isConnectionWaiting == false)
			{
				fAccum += Time.deltaTime;
				if (fAccum > 1)
				{
					fAccum = 0f;
					OpenVideo();
				}
			}
		}
	}

	void OnDestroy()
	{
		CloseVideo();
	}

	private IEnumerator CallPluginAtEndOfFrames()
	{
		while (isConnected)
		{
			// Wait until all frame rendering is done
			yield return new WaitForEndOfFrame();

			// Set time for the plugin
            if (texID != 0 && rtspTexture != null && hasNewFrame)
            {
                // Clearing the flag before the upload lets the decode thread start on the next
                // frame.
                hasNewFrame = false;

                lock (_streamLock)
                {
					GL.IssuePluginEvent(GetRenderEventFunc(), 1);
                }
            }
		}
	}

	private void onFrameMove()
	{
		while (_runFrameThread == true)
		{
			// Decodes only after the previous frame has been consumed; a return of 0 marks a frame
			// as ready, and any other value backs off for 30 ms.
			if (hasNewFrame == false)
			{
				lock (_streamLock)
				{
	 				int state = decodeFrame();
					if (state == 0)
					{
						hasNewFrame = true;
						Thread.Sleep(10);
					}
					else
					{
						Thread.Sleep(30);
					}
				}
			}
			else
			{
				Thread.Sleep(10);
			}
		}
	}

	private void openVideoStream()
	{
		if (isConnected)
        {
			closeStream();
			isConnected = false;
        }

		int state = openStream( "rtsp://192.168.100.1/cam1/mpeg4" );
		// A nonzero return is logged as the failure code and leaves isConnected false.
		if( state != 0 ) {
			Debug.Log( ">>> Can't open stream. : " + state );
		}
		else
        {
			Debug.Log ( ">>> Stream connect ok" );
			isConnected = true;

			if (mainPanel != null)
			{
				// The main panel is dimmed to half opacity while video plays, and CloseVideo
				// restores it.
				mainPanel.alpha = 0.5f;
			}
        }

		// Cleared whether or not the open succeeded, so Update may schedule another attempt.
		isConnectionWaiting = false;
	}

    private int texID = 0;
	private Texture2D rtspTexture = null;
	private int frameDrop = 0;
	bool hasNewFrame = false;
	private int pictureSize = 0;
	private bool isRecoding = false;

	public bool IsConnected
	{
		get { return isConnected; }
	}

	/// <summary>
	/// Does nothing while disconnected or before the stream texture exists. Otherwise it copies the
	/// current raw RGB24 frame from the plugin and encodes it to PNG. It writes the file under a
	/// name built from the year, day of year, hour, minute, second and millisecond, then broadcasts
	/// a media-scanner intent through the Android activity so the file gets indexed.
	/// </summary>
	public void PressTakePhoto()
	{
		if (!isConnected) return;

		if (rtspTexture != null)
		{
			int pictureSize = getPictureSize();
			byte[] pData = new byte[pictureSize];
			getFrame(pData);
			
			Texture2D texture = new Texture2D(getWidth(), getHeight(), TextureFormat.RGB24, false);
			texture.LoadRawTextureData(pData);
			
			texture.Apply();
			
			DateTime time = DateTime.Now;

			byte[] imgData = texture.EncodeToPNG();
			string fileName = string.Format("/storage/emulated/0/Pictures/lorvovan_{0,4:0000}_{1,2:00}_{2,2:00}_{3,2:00}_{4,2:00}{5,2:00}.png"
				, time.Year, time.DayOfYear, time.Hour, time.Minute, time.Second, time.Millisecond);
			
			File.WriteAllBytes(fileName, imgData);
			
			AndroidJavaClass UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", "android.intent.action.MEDIA_SCANNER_SCAN_FILE", uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + fileName));
			currentActivity.Call("sendBroadcast",intentObject);
		}
	}

	public void PressRecordingStart()
	{		
		try
		{
			if (!System.IO.Directory.Exists("/storage/emulated/0/Movies"))
			{
				System.IO.Directory.CreateDirectory("/storage/emulated/0/Movies");
			}
		} catch (System.IO.IOException)
		{
			Debug.Log ("Directory Error");
		}

		startRecording();
		isRecoding = true;
	}

	public void PressRecordingEnd()
	{
		// The flag is cleared first so Update stops calling writeRecording before endRecording
		// runs.
		isRecoding = false;
		endRecording();
	}

    private bool isConnectionWaiting = false;
	
    public void OpenVideo()
	{
		if (isConnectionWaiting == false)
		{
			isConnectionWaiting = true;
			
			// A finished Thread cannot be restarted, so a stopped or cleared connect thread is
			// replaced with a new one.
			if (streamConnectThread == null || streamConnectThread.ThreadState == System.Threading.ThreadState.Stopped)
			{
				streamConnectThread = new Thread(openVideoStream);
			}
			if (streamFrameThread == null)
			{
				_runFrameThread = true;
				streamFrameThread = new Thread(onFrameMove);
			}
			
			if (streamConnectThread.ThreadState == System.Threading.ThreadState.Unstarted)
				streamConnectThread.Start();
		}
	}
	
	/// <summary>
	/// Acts only while connected. Clearing isConnected ends the coroutine loop, and clearing
	/// _runFrameThread ends the decode loop. Both threads are joined before closeStream so no
	/// decode call runs on a closed stream, and then the black material and full panel opacity are
	/// restored.
	/// </summary>
	public void CloseVideo()
    {
        if (isConnected)
        {
            isConnected = false;

			isConnectionWaiting = false;

            _runFrameThread = false;
			streamConnectThread.Join();
			streamFrameThread.Join();

            streamConnectThread = null;
            streamFrameThread = null;

			closeStream();

			GetComponent<Renderer>().material.color = Color.black;

			if (mainPanel != null)
			{
				mainPanel.alpha = 1f;
			}
        }
	}
}
