/*
 * Runs the nickname-creation screen. It highlights the input box while pressed and checks the
 * typed nickname for special characters. It can also place a loading bar under the UI root,
 * changing the UI camera's event mask until the bar is removed.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using LanneBex.Global;

namespace Lorvovan.Login
{
	public class CreateNickname : MonoBehaviour
	{
		public GameObject viewDefault;

		public UISprite inputNicknameBoxOn;
		public UIInput inputNickname;

		GameObject uiRoot;
		GameObject loadingBar;
		UICamera uiCamera;
		
		/// <summary>
		/// Finds the UI root and its Camera child, which the loading-bar methods depend on.
		/// </summary>
		void Start()
		{
			uiRoot = GameObject.Find("UI Root");			
			uiCamera = uiRoot.transform.FindChild("Camera").GetComponent<UICamera>();

		}

		public void ButtonNicknameOk()
		{
			if(!CheckSpecialText(inputNickname.value))
			{
			}
		}

		bool CheckSpecialText(string strIn)
		{
			// Returns true if the text holds any listed symbol. For example, "pilot_1" matches on
			// '_' and "pilot1" does not.
			return Regex.IsMatch(strIn, @"[~!@\#$%^&*\()\-=+_|\\/.,:;?""<>']");
		}

		void CreateLoadingBar()
		{
			// Returning early keeps a second call from adding another bar and changing the event
			// mask twice.
			if (loadingBar != null) return;

			loadingBar = Instantiate(Resources.Load("Common/LoadingBar_Normal")) as GameObject;
			
			GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");
			
			loadingBar.transform.parent = uiRoot.transform;
			loadingBar.transform.localScale = new Vector3(1f, 1f, 1f);
			loadingBar.transform.localPosition = new Vector3(0, 0, -700);
		}
		
		void DestroyLoadingBar()
		{
			if (loadingBar == null) return;
			
			Destroy(loadingBar);
			loadingBar = null;
			
			// The mask is rolled back only when a bar existed, matching the single change made on
			// creation.
			GlobalInstance.Instance.RollBackEventMask(uiCamera);
		}

		public void PressInputNickname()
		{
			inputNicknameBoxOn.enabled = true;
		}

		public void ReleaseInputNickname()
		{
			inputNicknameBoxOn.enabled = false;
		}
	}
}
