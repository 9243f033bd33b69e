/*
 * Runs a password reset as a three-step exchange with one server endpoint, reusing a single input
 * field for the email, the emailed code and then the new password. resetProgress selects the type
 * and fields ButtonSend posts, and onComplete advances it one step on each successful result. It
 * also keeps the email and code returned by the server for later requests. A failed result leaves
 * the step unchanged and shows a step-specific message. Texts come from a bundle string table,
 * with built-in English fallbacks wherever stringTable is still null.
 */
using UnityEngine;
using System.Collections;
using LanneBex.Global;
using LanneBex.Etc;

using System.Text;
using System.IO;

public class ViewResetPassword : MonoBehaviour
{
	public UILabel		labelTitle			= null;
	public UILabel		labelInformation	= null;
	public UILabel		labelHelp			= null;
	public UIButton		btnSend				= null;
	public UIButton		btnDone				= null;
	public UILabel		labelSend			= null;
	public UILabel		labelDone			= null;
	public UILabel 		labelEmail 			= null;
	public UIInput 		inputEmail 			= null;
	public GameObject 	spriteInput			= null;

	/// <summary>
	/// Steps in request order. onComplete relies on this declaration order, because it advances the
	/// step with ++.
	/// </summary>
	public enum ResetPasswordProgress
	{
		CHECK_EMAIL = 0,
		CHECK_CODE,
		CHECK_NEW_PASSWORD,
		RESET_COMPLETE
	}
	
	private ResetPasswordProgress	resetProgress		= ResetPasswordProgress.CHECK_EMAIL;
	
	private string[]		stringTable			= null;

	/// <summary>
	/// The email and code as returned by the server after the first two successful steps. Later
	/// requests send these instead of the input field's value.
	/// </summary>
	private string			_email;
	private string			_code;
	
	void Awake()
	{
		StartCoroutine(LoadTextTable());
	}
	
	IEnumerator LoadTextTable()
	{
		string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/ResetPassword.unity3d");
		WWW wData = new WWW(stpath);
		yield return wData;
		
		if(wData.error == null)
		{
			TextAsset _levelAsset;
			_levelAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
			
			wData.assetBundle.Unload(false);
			
			ExcelReader oldReader = new ExcelReader();
			
			if (oldReader.LoadAsset(_levelAsset))
			{
				// Row 0 is skipped, so stringTable[i] holds row i + 1. Korean reads column 0,
				// Japanese column 2 and any other language column 1.
				stringTable = new string[oldReader.RowsCount - 1];
				
				if (Application.systemLanguage == SystemLanguage.Korean)
				{
					for (int i = 0; i < oldReader.RowsCount - 1; i++)
					{
						stringTable[i] = oldReader.GetString(i + 1, 0);
					}
				}
				else if (Application.systemLanguage == SystemLanguage.Japanese)
				{
					for (int i = 0; i < oldReader.RowsCount - 1; i++)
					{
						stringTable[i] = oldReader.GetString(i + 1, 2);
					}
				}
				else
				{
					for (int i = 0; i < oldReader.RowsCount - 1; i++)
					{
						stringTable[i] = oldReader.GetString(i + 1, 1);
					}
				}

				labelTitle.text = stringTable[0];
				labelEmail.text = stringTable[1];
				labelHelp.text = stringTable[2];
				labelSend.text = stringTable[3];
				labelDone.text = stringTable[5];
			}
		}
		
		wData.Dispose();
	}

	void onComplete(string result)
	{
		// Shows both buttons hidden by ButtonSend before parsing starts, so they come back even if
		// parsing throws.
		labelInformation.text = string.Empty;
		btnSend.gameObject.SetActive(true);
		btnDone.gameObject.SetActive(true);

		try
		{
			SimpleJSON.JSONNode jsData = SimpleJSON.JSON.Parse(result);
			
			if (int.Parse(jsData["result"].Value) == 1)
			{
				// The postfix ++ picks the case for the step just answered and then advances. For
				// example, success at CHECK_EMAIL runs that case and leaves resetProgress at
				// CHECK_CODE.
				switch (resetProgress++)
				{
				case ResetPasswordProgress.CHECK_EMAIL:
					_email = jsData["email"].Value;
					inputEmail.gameObject.SetActive(true);
					spriteInput.SetActive(true);
					inputEmail.value = string.Empty;
					
					if (stringTable != null)
					{
						labelEmail.gameObject.SetActive(true);
						labelHelp.text = stringTable[8];
						labelEmail.text = stringTable[8];
					}
					else
					{
						labelHelp.text = "Check your E-Mail and Enter SECRET CODE for change password.";
					}
					break;
				case ResetPasswordProgress.CHECK_CODE:
					_code = jsData["code"].Value;
					inputEmail.gameObject.SetActive(true);
					spriteInput.SetActive(true);
					inputEmail.value = string.Empty;
					
					if (stringTable != null)
					{
						labelEmail.gameObject.SetActive(true);
						labelHelp.text = stringTable[10];
						labelEmail.text = stringTable[10];
					}
					else
					{
						labelHelp.text = "Enter new password.";
					}
					break;
				case ResetPasswordProgress.CHECK_NEW_PASSWORD:
					// On final success Send is hidden and Done is centred at (0, -120);
					// ButtonCancel moves it back to (-120, -120).
					btnSend.gameObject.SetActive(false);
					
					if (stringTable != null)
					{
						labelHelp.text = string.Empty;
						labelInformation.text = stringTable[13];
						labelDone.text = stringTable[4];
						btnDone.transform.localPosition = new Vector3(0, -120f, 0);
					}
					else
					{
						labelHelp.text = "Password reset complete.";
					}
					break;
				}
			}
			else
			{
				inputEmail.gameObject.SetActive(true);
				spriteInput.SetActive(true);
				
				// On a failed result resetProgress is not advanced, so the next ButtonSend repeats
				// the same step.
				switch (resetProgress)
				{
				case ResetPasswordProgress.CHECK_EMAIL:
					if (stringTable != null)
					{
						labelHelp.text = stringTable[7];
					}
					else
					{
						labelHelp.text = "[ff0000]Invalid E-Mail.[-]";
					}
					break;
				case ResetPasswordProgress.CHECK_CODE:
					if (stringTable != null)
					{
						labelHelp.text = stringTable[9];
					}
					else
					{
						labelHelp.text = "[ff0000]Invalid Code.[-]";
					}
					break;
				case ResetPasswordProgress.CHECK_NEW_PASSWORD:
                    if (stringTable != null)
					{
						labelHelp.text = stringTable[11];
					}
					else
					{
						labelHelp.text = "[ff0000]Invalid Password.[-]";
					}
					break;
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.Log(e.ToString());
		}
	}
	
	IEnumerator WaitForRequest(WWW www) 
	{
		yield return www;
		
		if (www.error == null)
		{
			onComplete(www.text);
		}
		else
		{
			// A network error keeps the current step and shows both buttons again. This text has
			// no table entry.
			labelHelp.text = "[ff0000]Please check your network.[-]";
			btnSend.gameObject.SetActive(true);
			btnDone.gameObject.SetActive(true);
		}
	}
	
	public void PressInputField()
	{
		labelEmail.gameObject.SetActive(false);
	}
	
	public void ButtonSend()
	{
		// Every step needs more than 4 characters, whether the field holds an email, a code or a
		// password. Shorter input shows the step's error message and sends no request.
		if (inputEmail.value.Length > 4)
		{
			btnSend.gameObject.SetActive(false);
			btnDone.gameObject.SetActive(false);
			labelEmail.gameObject.SetActive(false);
			
			WWWForm form = new WWWForm();
			
			if (Application.systemLanguage == SystemLanguage.Korean)
			{
				form.AddField("country", "ko");
			}
			else
			{
				form.AddField("country", "us");
			}
			
			// The first step sends the typed email. The second sends the server-returned _email
			// with the typed code. The third sends _email and the stored _code with the typed
			// password.
			if (resetProgress == ResetPasswordProgress.CHECK_EMAIL)
			{
				form.AddField("type", "CHECK_EMAIL");
				form.AddField("email", inputEmail.value);
			}
			else if (resetProgress == ResetPasswordProgress.CHECK_CODE)
			{
				form.AddField("type", "CHECK_CODE");
				form.AddField("email", _email);
				form.AddField("code", inputEmail.value);
			}
			else if (resetProgress == ResetPasswordProgress.CHECK_NEW_PASSWORD)
			{
				form.AddField("type", "CHECK_NEW_PASSWORD");
				form.AddField("email", _email);
				form.AddField("code", _code);
				form.AddField("password", inputEmail.value);
			}
			else if (resetProgress == ResetPasswordProgress.RESET_COMPLETE)
			{
				// At RESET_COMPLETE no request is sent: the step returns to CHECK_EMAIL and the
				// whole view is deactivated.
				resetProgress = ResetPasswordProgress.CHECK_EMAIL;
				gameObject.SetActive(false);
				return;
			}

			WWW www = new WWW("http://203.0.113.10/Lorvovan/reset.php", form);
			
			if (stringTable != null)
			{
				labelInformation.text = stringTable[6];
			}
			else
			{
				labelInformation.text = "Waiting.";
			}
			
			// Hidden while waiting. onComplete shows the field again in every case except after
			// the final step.
			inputEmail.gameObject.SetActive(false);
			spriteInput.SetActive(false);
			
			StartCoroutine(WaitForRequest(www));
		}
		else
		{
			// Same step messages as a failed server result in onComplete.
			switch (resetProgress)
			{
			case ResetPasswordProgress.CHECK_EMAIL:
				if (stringTable != null)
				{
					labelHelp.text = stringTable[7];
				}
				else
				{
					labelHelp.text = "[ff0000]Invalid E-Mail.[-]";
				}
				break;
			case ResetPasswordProgress.CHECK_CODE:
				if (stringTable != null)
				{
					labelHelp.text = stringTable[9];
				}
				else
				{
					labelHelp.text = "[ff0000]Invalid Code.[-]";
				}
				break;
			case ResetPasswordProgress.CHECK_NEW_PASSWORD:
				if (stringTable != null)
				{
					labelHelp.text = stringTable[11];
				}
				else
				{
					labelHelp.text = "[ff0000]Invalid Password.[-]";
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Resets the texts, the field, the buttons and Done's position, and returns to the email step.
	/// Unlike ButtonSend at RESET_COMPLETE, it keeps the view active.
	/// </summary>
	public void ButtonCancel()
	{
		labelInformation.text = string.Empty;
		inputEmail.value = string.Empty;
		labelEmail.gameObject.SetActive(true);
		
		labelEmail.text = stringTable[1];
		labelDone.text = stringTable[5];
		btnDone.transform.localPosition = new Vector3(-120f, -120f, 0f);
		
		btnSend.gameObject.SetActive(true);
		inputEmail.gameObject.SetActive(true);
		spriteInput.SetActive(true);

		resetProgress = ResetPasswordProgress.CHECK_EMAIL;
	}
}
