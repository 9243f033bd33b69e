/*
 * Drives a two-step sign-up screen: ButtonVerification posts the email to request a code, then
 * ButtonCreate posts the email, password and code to create the account. Both requests go through
 * WaitForRequest to onComplete, where isVerification tells which step the server answered. That
 * decides which message is shown and which button is re-enabled. Start enables only the
 * verification button and loads stringTable from a bundle, and fixed indices into that table
 * supply every label and message. ButtonCancel returns the screen to its starting state.
 */
using UnityEngine;
using System.Collections;
using LanneBex.Global;
using LanneBex.Etc;
using LanneBex.Manager;

using System.Text;
using System.IO;

public class ViewRegister : MonoBehaviour
{
	public UILabel 		labelButtonVerification = null;
	public UILabel 		labelButtonCreate		= null;
	public UILabel		labelButtonCancel		= null;
	
	public UIButton 	btnVerification 		= null;		// 확인
	public UIButton		btnCreate				= null;		// 생성
	
	public UILabel		labelMessage			= null;
	
	public UIInput		inputID					= null;		// 이메일 입력
	public UIInput		inputPassword			= null;		// 패스워드 입력
	public UIInput		inputPasswordAgain		= null;		// 패스워드 확인
	public UIInput		inputVerification		= null;		// 인증번호
	
	public UILabel 		labalID					= null;		// ID 레이블
	public UILabel 		labelPassword			= null;		// 패스워드 레이블
	public UILabel 		labelPasswordAgain		= null;		// 패스워드 확인 레이블
	public UILabel		labelVerification		= null; 	// 인증번호 레이블
	public UILabel		labelVerificationTitle	= null;		// 인증번호 확인 레이블
	
	/// <summary>
	/// False while a code is being requested, and true once a code has been sent and the account
	/// step is active. onComplete reads it to interpret each result.
	/// </summary>
	private bool		isVerification			= false;	// 인증번호 요청 확인
	
	private string[]	stringTable				= null;
	
	void Start()
	{
		btnVerification.SetState(UIButtonColor.State.Normal, true);
		btnVerification.isEnabled = true;
		
		btnCreate.SetState(UIButtonColor.State.Disabled, true);
		btnCreate.isEnabled = false;
		
		StartCoroutine(LoadTextTable());
	}
	
	IEnumerator LoadTextTable()
	{
		string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Register.unity3d");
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
				// Row 0 is skipped, so stringTable[i] holds row i + 1; e.g. stringTable[4] comes
				// from row 5. Korean reads column 0, Japanese column 2 and any other language
				// column 1.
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
				
				// View에 언어 적용
				labelButtonVerification.text = stringTable[4];
				// Index 26 is read below, so the table needs at least 27 entries after the skipped
				// row.
				labelButtonCreate.text = stringTable[5];
				labelButtonCancel.text = stringTable[6];
				labalID.text = stringTable[7];
				labelPassword.text = stringTable[8];
				labelPasswordAgain.text = stringTable[9];
				labelVerification.text = stringTable[17];
				labelVerificationTitle.text = stringTable[18];
				labelMessage.text = stringTable[26];
			}
		}
		
		wData.Dispose();
	}
	
	// Verification 요청, Create 인증번호 확인 등 결과에 사용
	void onComplete(string result)
	{
		try
		{
			SimpleJSON.JSONNode jsData = SimpleJSON.JSON.Parse(result);

			// The response must be JSON with a numeric result field. 1 is success for either step,
			// 2 is acted on only in the code request step, and any other value shows an error
			// message chosen by step.
			if (int.Parse(jsData["result"].Value) == 1)
			{
				// 가입 완료 시 버튼 전부 잠금, 아니면 인증번호 발송 성공
				if (isVerification)
				{
					// On success of the account step both buttons stay locked, and the method
					// returns before the re-enable block below, so only ButtonCancel unlocks the
					// screen.
					btnVerification.SetState(UIButtonColor.State.Disabled, true);
					btnVerification.isEnabled = false;
					
					btnCreate.SetState(UIButtonColor.State.Disabled, true);
					btnCreate.isEnabled = false;
					
					isVerification = false;
					labelButtonCancel.text = stringTable[25];
					labelMessage.text = stringTable[24];
					return;
				}
				else
				{
					labelMessage.text = stringTable[14];
					// Once the code is sent, switching to the account step makes the block below
					// enable Create instead of the verification button.
					isVerification = true;
				}
			}
			else if (int.Parse(jsData["result"].Value) == 2)
			{
				// 이메일 중복 입력
				if (!isVerification)
				{
					labelMessage.text = stringTable[10];
				}
			}
			else
			{
				// 인증번호 틀림 또는 서버 에러
				if (isVerification)
				{
					labelMessage.text = stringTable[12];
				}
				else
				{
					labelMessage.text = stringTable[23];
				}
			}
			
			// Re-enables the button of the current step. For example, after a code is sent
			// isVerification is true, so Create is enabled and the verification button stays
			// disabled.
			if (isVerification)
			{
				btnCreate.SetState(UIButtonColor.State.Normal, true);
				btnCreate.isEnabled = true;
			}
			else
			{
				btnVerification.SetState(UIButtonColor.State.Normal, true);
				btnVerification.isEnabled = true;
			}
		}
		catch (System.Exception e)
		{
			// Reached when parsing fails. The button disabled before the request is not re-enabled
			// here.
			Debug.Log(e.ToString());
		}
	}

	IEnumerator WaitForRequest(WWW www) 
	{
		yield return www;

		// A network error shows no message and only re-enables the current step's button.
		if (www.error == null)
		{
			Debug.Log(www.text);
			onComplete (www.text);
		}
		else
		{
			if (isVerification)
			{
				btnCreate.SetState(UIButtonColor.State.Normal, true);
				btnCreate.isEnabled = true;
			}
			else
			{
				btnVerification.SetState(UIButtonColor.State.Normal, true);
				btnVerification.isEnabled = true;
			}
		}
	}
	
	// 확인 버튼 클릭, 서버에 인증번호 요청
	public void ButtonVerification()
	{
		// Any non-empty email is sent, and the server's result decides what message follows.
		if (inputID.value.Length > 0)
		{
			// 버튼 비활성화
			btnVerification.SetState(UIButtonColor.State.Disabled, true);
			btnVerification.isEnabled = false;
			
			WWWForm form = new WWWForm();
			
			// Korean sends "ko", and every other language sends "us", Japanese included.
			if (Application.systemLanguage == SystemLanguage.Korean)
			{
				form.AddField("country", "ko");
			}
			else
			{
				form.AddField("country", "us");
			}
			
			form.AddField("email", inputID.value);
			
			WWW www = new WWW("http://203.0.113.10/Lorvovan/verification.php", form);

			StartCoroutine(WaitForRequest(www));
		}
		else
		{
			labelMessage.text = stringTable[22];
		}
	}
	
	// 생성 버튼 클릭, 서버에 인증번호 확인 및 계정 생성 요청
	public void ButtonCreate()
	{
		// The length tests below run only after this check fails, to choose the message.
		// Mismatched "abcd" and "abcde" give index 20. Mismatched 6-character passwords with code
		// "123" give 21, and with a 5-character code they give 19.
		if (inputPassword.value.Equals(inputPasswordAgain.value) && inputVerification.value.Length > 0)
		{
			// 버튼 비활성화
			btnCreate.SetState(UIButtonColor.State.Disabled, true);
			btnCreate.isEnabled = false;
			
			WWWForm form = new WWWForm();
			
			if (Application.systemLanguage == SystemLanguage.Korean)
			{
				form.AddField("country", "ko");
			}
			else
			{
				form.AddField("country", "us");
			}
			
			form.AddField("email", inputID.value);
			form.AddField("password", inputPassword.value);
			form.AddField("code", inputVerification.value);
			
			WWW www = new WWW("http://203.0.113.10/Lorvovan/signup.php", form);

			StartCoroutine(WaitForRequest(www));
		}
		else if (inputPassword.value.Length < 5 || inputPasswordAgain.value.Length < 5)
		{
			labelMessage.text = stringTable[20];
		}
		else if (inputVerification.value.Length < 5)
		{
			labelMessage.text = stringTable[21];
		}
		else
		{
			labelMessage.text = stringTable[19];
		}
	}
	
	// 취소 버튼 클릭
	public void ButtonCancel()
	{
		// Clears the inputs, shows the placeholder labels again, and restores the texts, buttons
		// and isVerification to the state Start and LoadTextTable set up.
		inputID.value = string.Empty;
		inputPassword.value = string.Empty;
		inputPasswordAgain.value = string.Empty;
		inputVerification.value = string.Empty;
		
		labalID.gameObject.SetActive(true);
		labelPassword.gameObject.SetActive(true);
		labelPasswordAgain.gameObject.SetActive(true);
		labelVerification.gameObject.SetActive(true);
		
		labelMessage.text = stringTable[26];
		labelButtonCancel.text = stringTable[6];
		
		// 버튼 리셋
		btnVerification.SetState(UIButtonColor.State.Normal, true);
		btnVerification.isEnabled = true;
		
		btnCreate.SetState(UIButtonColor.State.Disabled, true);
		btnCreate.isEnabled = false;
		
		isVerification = false;
	}

	public void PressEmail()
	{
		// The placeholder label is hidden when its field is pressed and shown again only by
		// ButtonCancel.
		labalID.gameObject.SetActive(false);
	}

	public void PressPassword()
	{
		labelPassword.gameObject.SetActive(false);
	}

	public void PressPasswordAgain()
	{
		labelPasswordAgain.gameObject.SetActive(false);
	}

	public void PressVerificationCode()
	{
		labelVerification.gameObject.SetActive(false);
	}
}
