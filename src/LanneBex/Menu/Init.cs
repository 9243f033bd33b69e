/*
 * Waits more than two seconds after Start, and until the global instance exists, then marks the
 * run as a first run and loads the Intro scene. CheckUpdateFile swaps an executable for its _new
 * copy on Windows.
 */
using UnityEngine;
using System.IO;

namespace LanneBex.Menu
{
	public class Init : MonoBehaviour 
	{
		float m_fStartTime = 0.0f;
		
		// Use this for initialization
		void Start () 
		{
			m_fStartTime = Time.time;
		}
		
		// Update is called once per frame
		void Update () 
		{
			if(LanneBex.Global.GlobalInstance.Instance == null)
				return;
			
			// Measured from Start. If GlobalInstance is still null, the switch moves to the first
			// later frame where it exists.
			if( Time.time -  m_fStartTime > 2f)
			{
				InitGame();
				Application.LoadLevel("Intro");
			}
		}

		void InitGame()
		{
			// Read by Intro.Awake to run the one-time setup.
			LanneBex.Global.GlobalInstance.Instance.IsFirstRun = true;
		}
		
		/// <summary>
		/// Checks the update file.
		/// </summary>
		void CheckUpdateFile()
		{
			string sPath = string.Empty;
			string oldFile = string.Empty;
			string newFile = string.Empty;
			
			if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			{
				sPath = System.IO.Directory.GetCurrentDirectory();
				oldFile = sPath + "\\Drone Fighter.exe";
				newFile = sPath + "\\Drone Fighter_new.exe";
			}
			else
			{
				sPath = Application.dataPath;
			}
			
			if(File.Exists(newFile))
			{
				// The old file is deleted first because File.Move fails if the destination exists.
				File.Delete(oldFile);
				File.Move(newFile, oldFile);
			}
			
		}
	}
}
