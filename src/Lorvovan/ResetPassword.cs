using UnityEngine;
using System.Text.RegularExpressions;
using LanneBex.Etc;

namespace Lorvovan
{
	namespace Login
	{
		/// <summary>
		/// Drives password reset: page one for e-mail, page two for the code, page three for the
		/// new password.
		/// </summary>
		public class ResetPassword : MonoBehaviour
		{
			public GameObject viewDefault;				// 일반 로그인 화면

			public GameObject pageOne;					// 페이지 1
			public GameObject pageTwo;					// 페이지 2
			public GameObject pageThree;				// 페이지 3

			public UISprite inputEmailBoxOn;			// 이메일 입력창 on Sprite
			public UISprite inputCodeBoxOn;				// 코드 입력창 on Sprite
			public UISprite inputPwdBoxOn;				// 비밀번호 입력창 on Sprite
			public UISprite inputConfirmPwdBoxOn;		// 비밀번호 확인 입력창 on Sprite

			public UILabel inputEmailText;				// 이메일 입력창에 입력한 값
			public UILabel inputCodeText;				// 코드 입력창에 입력한 값
			public UILabel inputPasswordText;			// 비밀번호 입력창에 입력한 값
			public UILabel inputConfirmPasswordText;	// 비밀번호 확인 입력창에 입력한 값

			public UIInput inputEmail;					// 계정 인증 Input
			public UIInput inputCode;					// 계정 인증 코드 입력
			public UIInput inputPassword;				// 계정 패스워드
			public UIInput inputConfirmPassword;		// 계정 패스워드 확인

			public Color inputTextDefaultColor;			// 입력창의 기본 텍스트 색상

			private GameObject loadingBar;				// Loading Bar

			private Transform trUiRoot;					// UI Root
			private UICamera uiCamera;					// Popup 용 camera

			private void Start()
			{
				// Needs a GameObject named "UI Root" with a child "Camera" holding a UICamera for
				// popups and the loading bar.
				trUiRoot = GameObject.Find("UI Root").transform;
				uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();
			}

			#region UI Button
			/// <summary>
			/// 인증코드에서 왼쪽 버튼
			/// </summary>
			public void ButtonCodeCancel()
			{
				pageOne.SetActive(true);
				pageTwo.SetActive(false);
				viewDefault.SetActive(true);
				gameObject.SetActive(false);
			}

			/// <summary>
			/// 인증코드에서 오른쪽 버튼
			/// </summary>
			public void ButtonCodeOk()
			{
				CreateLoadingBar();
				// Moves on to the password page after a fixed 2-second delay with the loading bar
				// shown. The code is not checked here.
				Invoke("TestInputCodeComplete", 2.0f);
			}

			/// <summary>
			/// Email 입력 화면에서 Cancel 버튼 클릭
			/// </summary>
			public void ButtonEmailCancel()
			{
				viewDefault.SetActive(true);
				gameObject.SetActive(false);
			}

			/// <summary>
			/// Email 입력 화면에서 OK 버튼 클릭
			/// </summary>
			public void ButtonEmailOk()
			{
				// The e-mail is read from the label, not from the UIInput value; an invalid e-mail
				// gives no message.
				if(IsValidEmail(inputEmailText.text))
				{
					pageOne.SetActive(false);
					pageTwo.SetActive(true);
				}
			}

			/// <summary>
			/// 비밀번호에서 왼쪽 버튼
			/// </summary>
			public void ButtonPasswordCancel()
			{
				pageOne.SetActive(true);
				pageThree.SetActive(false);
				viewDefault.SetActive(true);
				gameObject.SetActive(false);
			}

			/// <summary>
			/// 비밀번호에서 오른쪽 버튼
			/// </summary>
			public void ButtonPasswordOk()
			{
				// Only passwords of 8 to 12 characters continue; other lengths are ignored
				// silently.
				if(inputPassword.value.Length > 7 && inputPassword.value.Length < 13)
				{
					if(inputPassword.value.Equals(inputConfirmPassword.value))
					{
						// 허용되지 않는 특수문자가 있는지 확인한다.
						if(CheckSpecialText(inputPassword.value) == false)
						{
							LanneBex.Manager.PopupManager.instance.CreatePopup(LanneBex.Manager.PopupMessage.Password_ResetCompleted,
							                                                   uiCamera, trUiRoot, PopupResetOk);
						}
						else
						{
							LanneBex.Manager.PopupManager.instance.CreatePopup(LanneBex.Manager.PopupMessage.InvalidPassword,
							                                                   uiCamera, trUiRoot);
						}
					}
					else
					{
						LanneBex.Manager.PopupManager.instance.CreatePopup(LanneBex.Manager.PopupMessage.CheckPasswordAgain,
						                                                   uiCamera, trUiRoot);
					}
				}
			}
			#endregion

			/// <summary>
			/// 특수 문자열을 체크한다.
			/// </summary>
			/// <returns>특수 문자열이 존재하면 true</returns>
			/// <param name="strIn">변경할대상</param>
			private bool CheckSpecialText(string strIn)
			{
				// True when any listed punctuation is present, which makes the password invalid.
				return Regex.IsMatch(strIn, @"[~!@\#$%^&*\()\-=+_|\\/.,:;?\""<>']");
			}

			/// <summary>
			/// Loading Bar를 생성시킨다.
			/// </summary>
			private void CreateLoadingBar()
			{
				// Only one bar exists at a time, so the event mask is changed only once.
				if(loadingBar != null)
					return;

				loadingBar = Instantiate(Resources.Load("Common/" + "LoadingBar_Normal")) as GameObject;

				LanneBex.Global.GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");

				loadingBar.transform.parent = trUiRoot;
				loadingBar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				loadingBar.transform.localPosition = new Vector3(0.0f, 0.0f, -700.0f);
			}

			/// <summary>
			/// Loading Bar를 소멸시킨다다.
			/// </summary>
			private void DestroyLoadingBar()
			{
				if(loadingBar == null)
					return;

				Destroy(loadingBar);
				loadingBar = null;

				// Restores the event mask only when a bar was actually removed.
				LanneBex.Global.GlobalInstance.Instance.RollBackEventMask(uiCamera);
			}

			/// <summary>
			/// 페이지의 입력값들을 초기화시킨다.
			/// </summary>
			public void InitInputText()
			{
				// The UIInput values are cleared as well, since the password checks read those
				// values.
				inputEmailText.text = "e-mail";
				inputCodeText.text = "Reset Code";
				inputPasswordText.GetComponent<TextLocalization>().ReSetText();
				inputConfirmPasswordText.GetComponent<TextLocalization>().ReSetText();

				inputEmailText.color = inputTextDefaultColor;
				inputCodeText.color = inputTextDefaultColor;
				inputPasswordText.color = inputTextDefaultColor;
				inputConfirmPasswordText.color = inputTextDefaultColor;

				inputEmail.value = string.Empty;
				inputCode.value = string.Empty;
				inputPassword.value = string.Empty;
				inputConfirmPassword.value = string.Empty;
			}

			/// <summary>
			/// 이메일 형식에 맞는지 체크한다.
			/// </summary>
			/// <returns>이메일 형식에 맞으면 true</returns>
			/// <param name="strIn">체크할대상</param>
			private bool IsValidEmail(string strIn)
			{
				// Same pattern as sign-up: the local part, then domain labels or a bracketed
				// numeric address, then a 2 to 4 letter or 1 to 3 digit ending.
				return Regex.IsMatch(strIn, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
			}

			/// <summary>
			/// '비밀번호 변경 완료' 화면의 ok를 눌렀을 때
			/// </summary>
			private void PopupResetOk()
			{
				pageThree.SetActive(false);
				pageOne.SetActive(true);
				viewDefault.SetActive(true);
				gameObject.SetActive(false);
			}

			/// <summary>
			/// 비밀번호 확인 InputField를 눌렀을 때 호출
			/// </summary>
			public void PressConfirmPassword()
			{
				inputConfirmPwdBoxOn.enabled = true;
			}

			/// <summary>
			/// 코드 InputField를 눌렀을 때 호출
			/// </summary>
			public void PressInputCode()
			{
				inputCodeBoxOn.enabled = true;
			}

			/// <summary>
			/// 이메일 InputField를 눌렀을 때 호출
			/// </summary>
			public void PressInputEmail()
			{
				inputEmailBoxOn.enabled = true;
			}

			/// <summary>
			/// 비밀번호 InputField를 눌렀을 때 호출
			/// </summary>
			public void PressPassword()
			{
				inputPwdBoxOn.enabled = true;
			}

			/// <summary>
			/// 비밀번호 확인 InputField에서 손을 떼었을 때 호출
			/// </summary>
			public void ReleaseConfirmPassword()
			{
				inputConfirmPwdBoxOn.enabled = false;
			}

			/// <summary>
			/// 코드 InputField에서 손을 떼었을 때 호출
			/// </summary>
			public void ReleaseInputCode()
			{
				inputCodeBoxOn.enabled = false;
			}

			/// <summary>
			/// 이메일 InputField에서 손을 떼었을 때 호출
			/// </summary>
			public void ReleaseInputEmail()
			{
				inputEmailBoxOn.enabled = false;
			}

			/// <summary>
			/// 비밀번호 InputField에서 손을 떼었을 때 호출
			/// </summary>
			public void ReleasePassword()
			{
				inputPwdBoxOn.enabled = false;
			}

			/// <summary>
			/// Network에서 처리하기 앞서 인증코드 입력 완료 화면으로 넘어간다.
			/// </summary>
			private void TestInputCodeComplete()
			{
				// 인증번호 받아진 것을 확인했으면 Bar를 없애고
				DestroyLoadingBar();

				// Runs from the Invoke in ButtonCodeOk. The loading bar is removed first so the
				// event mask is restored before page three appears.
				pageTwo.SetActive(false);
				pageThree.SetActive(true);
			}
		}
	}
}
