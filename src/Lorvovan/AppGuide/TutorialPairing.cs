/*
 * Runs a step-by-step pairing tutorial by turning panels in the tutorial array on and off. Start
 * loads the text bundle and shows panel 0 once it arrives. ButtonOK, ButtonQuickMenu and
 * ButtonPairing then move through panels 1 to 3. A polling coroutine hands callbacks to the
 * pairing screen, which drives panels 3 to 5 until EndTutorial runs endTutorialAction.
 * SetQuickMenu and SetUICamera must be called before the buttons, because those paths use the
 * references without null checks.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using LanneBex.Manager;
using LanneBex.Global;
using LanneBex.Security;
using Lorvovan.Menu;
using System;

namespace Lorvovan.AppGuide
{
	public class TutorialPairing : MonoBehaviour 
	{		
		public System.Action endTutorialAction;
		public GameObject mask;
		public GameObject doNotShowAgain;
		public GameObject checkMark;
		/// <summary>
		/// Needs at least six entries, since indices 0 to 5 are used.
		/// </summary>
		public GameObject[] tutorial;

		private GameObject textOne; 
		private GameObject textTwo;
		private GameObject textFive;
		private GameObject textSix; 
		private UICamera uiCamera;
		private QuickMenu quickMenu;
		private StringManager textManager;

		/// <summary>
		/// Set to values 1 to 4, but only ButtonOK reads it, to tell its first press from later
		/// ones.
		/// </summary>
		private int tutorialStep;

		private bool isDoNotShowAgain;
		private bool isChangeLorvovanName;


		void Start () 
		{
			textManager = GetComponent<StringManager> ();
			// FindChild returns null for a missing child, so a renamed panel or text object makes
			// these chains throw.
			textOne = this.transform.FindChild ("Tutorial 1").transform.FindChild ("Text Box").FindChild ("Text 1-1").gameObject;
			textTwo= this.transform.FindChild ("Tutorial 1").transform.FindChild ("Text Box").FindChild ("Text 1-2").gameObject;
			textFive = this.transform.FindChild ("Tutorial 5").transform.FindChild ("Text Box").FindChild ("Text 5-1").gameObject;
			textSix = this.transform.FindChild ("Tutorial 5").transform.FindChild ("Text Box").FindChild ("Text 5-2").gameObject; 

			StartCoroutine (LoadStringData ());

			tutorialStep = 1;
			isDoNotShowAgain = false;
			isChangeLorvovanName = false;
		}

		public void ButtonDoNotShow()
		{
			if (isDoNotShowAgain) 
			{
				isDoNotShowAgain = false;
				checkMark.SetActive (false);
			} 
			else 
			{
				isDoNotShowAgain = true;
				checkMark.SetActive (true);
			}
		}

		/// <summary>
		/// The first press swaps text 1-1 for 1-2, hides the do-not-show option and puts the quick
		/// menu into tutorial mode; any later press moves from panel 0 to panel 1.
		/// </summary>
		public void ButtonOK()
		{
			if (tutorialStep == 1) 
			{
				textOne.SetActive (false);
				textTwo.SetActive (true);
				tutorialStep = 2;
				doNotShowAgain.SetActive (false);
				quickMenu.SetTutorialPairing (true);
			} 
			else 
			{
				tutorialStep = 3;
				tutorial [0].SetActive (false);
				tutorial [1].SetActive (true);
			}
		}

		public void ButtonPairing()
		{
			tutorial [2].SetActive (false);
			tutorial [3].SetActive (true);

			GlobalInstance.Instance.RollBackEventMask (uiCamera);
			quickMenu.ButtonPairing ();

			// The skip choice is saved only if the box is ticked when this button is reached;
			// ticking it and leaving earlier saves nothing.
			if (isDoNotShowAgain) 
			{
			    SecurityPlayerPrefs.Instance.saveTutorial.tutorialPairing.Value = 1;
				SecurityPlayerPrefs.Instance.SaveTutorial ();
			}

			StartCoroutine (CheckPairingMenu ());
		}

		public void ButtonQuickMenu()
		{
			tutorialStep = 4;
			tutorial [1].SetActive (false);

			GlobalInstance.Instance.RollBackEventMask (uiCamera);
			quickMenu.ButtonOpen ();
			// After 0.3 s the mask hides and panel 2 shows, and after 1 s the event mask switches
			// to FadeScreen; Invoke finds both methods by name, so renaming them breaks this
			// without a compile error.
			Invoke ("EnablePairingButtonExplain", 0.3f);
			Invoke ("ChangeEventMask", 1f);
		}

		private void CancelPairing ()
		{
			Debug.Log ("1.CancelPairing");
			EndTutorial ();
		}

		private void ChangeEventMask()
		{
			GlobalInstance.Instance.ChangeEventMask (uiCamera, "FadeScreen");
		}

		/// <summary>
		/// This toggles. isChangeLorvovanName starts false, so the first call hides panel 4 and the
		/// second shows it again.
		/// </summary>
		private void ChangeLorvovanName()
		{
			if (isChangeLorvovanName) 
			{
				isChangeLorvovanName = false;
				tutorial [4].SetActive (true);
			} 
			else 
			{
				isChangeLorvovanName = true;
				tutorial [4].SetActive (false);
			}
		}

		/// <summary>
		/// Polls every 0.1 s for the spawned Pairing(Clone) object and registers the callbacks once
		/// it appears; if it never appears, polling continues.
		/// </summary>
		private IEnumerator CheckPairingMenu()
		{
			bool isEnd = false;

			while(!isEnd)
			{
				yield return new WaitForSeconds(0.1f);
				GameObject pairing = GameObject.Find ("Pairing(Clone)");

				if(pairing != null)
				{
					isEnd = true;
					// The arguments are positional, and CancelPairing fills two of the slots.
					pairing.GetComponent<Pairing> ().SetTutorialAction (EndSearchAction, EndPairingSelect, CancelPairing, SelectLorvovanAction, ConnectLorvovan, CancelPairing, ChangeLorvovanName);
				}
			}
		}

		private void ConnectLorvovan ()
		{
			tutorial [3].SetActive (false);
			tutorial [4].SetActive (false);
			tutorial [5].SetActive (true);
			Invoke ("EndTutorial", 2f);
		}

		private void EnablePairingButtonExplain ()
		{
			mask.SetActive (false);
			tutorial [2].SetActive (true);
		}

		private void EndPairingSelect ()
		{
			tutorial [3].SetActive (false);
		}

		/// <summary>
		/// false ends the tutorial at once; true moves from panel 3 to panel 4.
		/// </summary>
		private void EndSearchAction (bool isSearch)
		{
			if (!isSearch) {
				EndTutorial ();
			} else {
				tutorial [3].SetActive (false);
				tutorial [4].SetActive (true);
			}
		}

		private void EndTutorial ()
		{
			quickMenu.SetTutorialPairing (false);

			if(endTutorialAction != null)
			{
				endTutorialAction ();
			}
		}
			
		private IEnumerator LoadStringData()
		{
			string stpath = Path.Combine (GlobalInstance.Instance.BundlePath, "Data/TutorialPairing.unity3d");
			WWW wData = new WWW (stpath);

			yield return wData; 

			// On error nothing is shown, so panel 0 never appears and no message is logged;
			// Dispose runs in both cases.
			if (wData.error == null)
			{
				Resources.UnloadUnusedAssets();
				TextAsset textAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
				// Unload(false) frees the bundle but keeps the instantiated copy that is handed to
				// textManager.
				wData.assetBundle.Unload(false);
				textManager.SetTextAsset (textAsset);
				tutorial [0].SetActive (true);
			}

			wData.Dispose ();
		}

		private void SelectLorvovanAction ()
		{
			textFive.SetActive (false);
			textSix.SetActive (true);
		}

		public void SetQuickMenu(QuickMenu quick)
		{
			quickMenu = quick;
		}

		public void SetUICamera(UICamera camera)
		{
			uiCamera = camera;
		}
	}
}
