using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

using LitJson;
using Facebook.Unity;

namespace Lorvovan
{
	namespace Login
	{
		/// <summary>
		/// Drives the sign-up flow: page one (start), page two (privacy terms), page three
		/// (country), page four (e-mail and password), plus Facebook and Google sign-up.
		/// </summary>
		public class MemberRegistration : MonoBehaviour
		{
			public GameObject viewDefault;						// 로그인 기본 Object

			public GameObject viewCountryList;					// 국가 선택 리스트

			public GameObject pageOne;							// 계정 만들기 1번 Page
			public GameObject pageTwo;							// 계정 만들기 2번 Page
			public GameObject pageThree;						// 계정 만들기 3번 Page
			public GameObject pageFour;							// 계정 만들기 4번 Page

			public Transform countryListGrid;					// 국가 리스트를 생성 시킬 Grid
			public Collider2D buttonAcceptCollider;				// Page 1의 '동의' 버튼 Collider
			public UIScrollBar privacyScroll;					// Page 2의 개인정보 보호 스크롤바
			public UIScrollBar countryListScroll;				// 국가 목록의 스크롤바

			public UISprite privacyCheckBoxOn;					// Page1의 체크 박스 On Sprite
			public UISprite buttonAcceptSprite;					// Page 1의 '동의' 버튼 Sprite
			public UISprite scrollForeground;					// Page2의 스크롤바 전경 Sprite
			public UISprite inputEmailBoxOn;					// 계정만들기 Email 입력창 On Sprite
			public UISprite inputPwdBoxOn;						// 계정만들기 비밀번호 입력창 On Sprite
			public UISprite inputConfirmPwdBoxOn;				// 계정만들기 비밀번호 확인 입력창 On Sprite
			public UISprite inputEmailNameOn;					// 계정만들기 Email 입력창 타이틀 텍스트 On
			public UISprite inputPwdNameOn;						// 계정만들기 비밀번호 입력창 타이틀 텍스트 On

			public UIButton uiButtonAccept;						// 다음 페이지 버튼

			public UILabel accountEmailText;					// 계정만들기에 입력한 Email Text
			public UILabel accountPwdText;						// 계정만들기에 입력한 비밀번호 Text
			public UILabel accountConfirmPwdText;				// 계정만들기에 입력한 비밀번호 확인 Text
			public UILabel countryText;							// 선택한 국가 Text

			public UIInput inputAccountEmail;					// Email 입력창
			public UIInput inputAccountPwd;						// 비밀번호 입력창
			public UIInput inputAccountConfirmPwd;				// 비밀번호 확인 입력창

			public TextAsset countryJson;							// json으로 변호나 국가 데이터 파일

			public Color inputTextDefaultColor;					// 입력창 기본 입력 텍스트 색상

			private GameObject loadingBar;						// Loading Bar
			private GameObject[] countryList;					// 국가 목록

			private Transform trUiRoot;							// UI Root
			private UICamera uiCamera;							// Popup Camera

			private string[] countryName;						// 국가 이름
			private string[] countryCode;						// 국가 코드

			private bool isPrivacyCheckBoxOn;					// Page 1의 체크박스 상태
			private bool isShowScrollBar;						// Page 2의 스크롤바를 숨겨야하는지 보여줘야하는지 체크
			private bool isSelectCountry;						// 국가 선택 여부

			private void Start()
			{
				// Needs a GameObject named "UI Root" with a child "Camera" holding a UICamera;
				// popups and the loading bar are parented under these.
				trUiRoot = GameObject.Find("UI Root").transform;
				uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();

				// The accept button starts untouchable until the privacy check box is turned on.
				buttonAcceptCollider.enabled = false;
				buttonAcceptSprite.color = new Color(1.0f, 1.0f, 1.0f);

				// The country list is built once here and the grid rows are reused each time the
				// country view opens.
				LoadCountryNameList();
			}

			#region UI Button
			/// <summary>
			/// Page 2의 '동의' 버튼
			/// </summary>
			public void ButtonAccept()
			{
				// 체크박스를 다시 Off 시킨다.
				isPrivacyCheckBoxOn = false;
				// Resets the privacy step so a later return to page two requires ticking the box
				// again.
				buttonAcceptCollider.enabled = false;
				buttonAcceptSprite.spriteName = "Textbox_01";
				uiButtonAccept.normalSprite = "Textbox_01";
				privacyCheckBoxOn.enabled = false;
				buttonAcceptSprite.color = new Color(1.0f, 1.0f, 1.0f);

				// Clearing this makes the country OK button ignore presses until a country is
				// picked again.
				isSelectCountry =  false;

				// 계정 만들기에서 입력한 값 초기화
				accountEmailText.text = "e-mail";
				countryText.GetComponent<LanneBex.Etc.TextLocalization>().ReSetText();
				accountPwdText.GetComponent<LanneBex.Etc.TextLocalization>().ReSetText();
				accountConfirmPwdText.GetComponent<LanneBex.Etc.TextLocalization>().ReSetText();
				accountEmailText.color = inputTextDefaultColor;
				accountPwdText.color = inputTextDefaultColor;
				accountConfirmPwdText.color = inputTextDefaultColor;

				// The UIInput values are cleared as well as the labels, because validation reads
				// the UIInput value for passwords.
				inputAccountEmail.value = string.Empty;
				inputAccountPwd.value = string.Empty;
				inputAccountConfirmPwd.value = string.Empty;

				// pageTwo를 숨기고 pageThree를 활성화 시킨다.
				pageTwo.SetActive(false);
				pageThree.SetActive(true);
			}

			/// <summary>
			/// 회원가입 Facebook 버튼
			/// </summary>
			public void ButtonFacebookSignUp()
			{
				// When already logged in, the profile is fetched directly; otherwise the login
				// result callback requests it.
				if (!FB.IsLoggedIn)
				{
					List<string> permissions = new List<string>();
					permissions.Add("public_profile");
					permissions.Add("email");
					permissions.Add("user_friends");

					FB.LogInWithReadPermissions(permissions, FBSignUpResult);
				}
				else
				{
					FB.API("/me?fields=name,email,locale", HttpMethod.GET,
					       FBApiResult);
				}
			}

			/// <summary>
			/// 회원가입 Google 버튼
			/// </summary>
			public void ButtonGoogleSignUp()
			{
				// Without a network the button does nothing and shows no message.
				if(Application.internetReachability == NetworkReachability.NotReachable)
					return;

				// If a Google login is already active, nothing happens and no profile is shown.
				if(LanneBex.Etc.NativeMainBridge.Instance.IsGoogleLogin() == false)
					LanneBex.Etc.NativeMainBridge.Instance.GoogleLogin(GoogleLoginAction);
			}

			/// <summary>
			/// 계정만들기에서 Cancel 버튼
			/// </summary>
			public void ButtonInputAccountCancel()
			{
				pageOne.SetActive(true);
				pageFour.SetActive(false);
				viewDefault.SetActive(true);	
				gameObject.SetActive(false);
			}

			/// <summary>
			/// 계정만들기에서 OK 버튼
			/// </summary>
			public void ButtonInputAccountOk()
			{
				// 계정만들기에서 입력한 값이 정상인지 우선 확인한다.
				// 이메일 형식, 비밀번호 자릿수, 비밀번호 확인이 옳바른지 검사한다.
				if(IsValidEmail(accountEmailText.text) && inputAccountPwd.value.Length > 7 && inputAccountPwd.value.Length < 13)
				{
					// Reached only when the e-mail matches and the password has 8 to 12
					// characters; otherwise the OK press shows nothing at all.
					if(inputAccountPwd.value.Equals(inputAccountConfirmPwd.value))
					{
						// 허용되지 않는 특수문자가 있는지 확인한다.
						if(CheckSpecialText(inputAccountPwd.value) == false)
						{
							LanneBex.Manager.PopupManager.instance.CreatePopup(LanneBex.Manager.PopupMessage.AccountRegisterComplete,
							                                                   uiCamera, trUiRoot, PopupAccountOk);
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

			/// <summary>
			/// 약관 동의 체크 박스
			/// </summary>
			public void ButtonPrivacyCheckBox()
			{
				// Each press flips the state; turning it on enables the accept collider and swaps
				// the button sprite.
				if(isPrivacyCheckBoxOn == false)				// 체크 박스가 꺼져있다면,
				{
					isPrivacyCheckBoxOn = true;
					buttonAcceptCollider.enabled = true;
					buttonAcceptSprite.spriteName = "Button_Accept_off";
					uiButtonAccept.normalSprite = "Button_Accept_off";
					privacyCheckBoxOn.enabled = true;
					buttonAcceptSprite.color = new Color(1.0f, 1.0f, 1.0f);
				}
				else													// 체크 박스가 켜져있다면,
				{
					isPrivacyCheckBoxOn = false;
					buttonAcceptCollider.enabled = false;
					buttonAcceptSprite.spriteName = "Textbox_01";
					uiButtonAccept.normalSprite = "Textbox_01";
					privacyCheckBoxOn.enabled = false;
					buttonAcceptSprite.color = new Color(1.0f, 1.0f, 1.0f);
				}
			}

			/// <summary>
			/// 약관 동의 거부
			/// </summary>
			public void ButtonReject()
			{
				isPrivacyCheckBoxOn = false;				// 체크 박스 Off
				buttonAcceptCollider.enabled = false;
				buttonAcceptSprite.spriteName = "Textbox_01";
				uiButtonAccept.normalSprite = "Textbox_01";
				privacyCheckBoxOn.enabled = false;
				buttonAcceptSprite.color = new Color(1.0f, 1.0f, 1.0f);
				privacyScroll.value = 0.0f;							// 스크롤바를 초기 위치로 변경

				pageOne.SetActive(true);
				pageTwo.SetActive(false);
			}

			/// <summary>
			/// 계정 만들기에서 국가 선택버튼
			/// </summary>
			public void ButtonSelectCountry()
			{
				viewCountryList.SetActive(true);
				// The scroll reset is delayed by 0.1 seconds so it runs after the list view has
				// been activated.
				Invoke("InitCountryListScroll", 0.1f);
			}

			/// <summary>
			/// 국가 선택에서 Cancel 버튼
			/// </summary>
			public void ButtonSelectCountryCancel()
			{
				viewDefault.SetActive(true);
				pageOne.SetActive(true);
				pageThree.SetActive(false);
				gameObject.SetActive(false);
			}

			/// <summary>
			/// 국가 선택에서 OK 버튼
			/// </summary>
			public void ButtonSelectCountryOk()
			{
				// Without a selected country the OK press is ignored.
				if(isSelectCountry)
				{
					pageThree.SetActive(false);
					pageFour.SetActive(true);
				}
			}

			/// <summary>
			/// 계정 만들기 취소 버튼
			/// </summary>
			public void ButtonSignUpCancel()
			{
				viewDefault.SetActive(true);
				gameObject.SetActive(false);
				privacyScroll.value = 0.0f;				// 스크롤바를 초기 위치로 변경
			}

			/// <summary>
			/// '회원가입'
			/// </summary>
			public void ButtonSingUp()
			{
				pageOne.SetActive(false);
				pageTwo.SetActive(true);
				privacyScroll.value = 0.0f;				// 스크롤바를 초기 위치로 변경
			}
			#endregion

			/// <summary>
			/// 특수 문자열을 체크한다.
			/// </summary>
			/// <returns>특수 문자열이 존재하면 true</returns>
			/// <param name="strIn">변경할대상</param>
			private bool CheckSpecialText(string strIn)
			{
				// True when the string holds any listed punctuation, so a password containing one
				// is refused. Letters, digits and spaces do not match.
				return Regex.IsMatch(strIn, @"[~!@\#$%^&*\()\-=+_|\\/.,:;?\""<>']");
			}

			/// <summary>
			/// 계정 만들기 > 국가 선택 목록을 생성시킨다.
			/// </summary>
			private void CreateCountryList()
			{
				// Each row holds two countries, so the row count is half the list rounded up. For
				// example, 7 countries give 4 rows and the last row holds one name.
				int _rowCount = countryName.Length / 2;
				bool _isOddCountryCount = false;

				if(countryName.Length % 2 != 0)
				{
					_rowCount += 1;
					_isOddCountryCount = true;
				}

				countryList = new GameObject[_rowCount];
				float _ypos = 0.0f;
				for(int i = 0; i < _rowCount; ++i)
				{
					// Needs a prefab at Resources/Login/Country List that carries a CountryList
					// component.
					countryList[i] = Instantiate(Resources.Load("Login/" + "Country List")) as GameObject;

					countryList[i].transform.parent = countryListGrid;
					countryList[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					countryList[i].transform.localPosition = new Vector3(0.0f, _ypos, 0.0f);

					countryList[i].GetComponent<CountryList>().selectCountryAction = SelectCountryAction;
					countryList[i].GetComponent<CountryList>().pressEventAction = ShowAndHideScrollBar;

					// Only the last row of an odd-length list gets a null second name, which keeps
					// i * 2 + 1 inside the array.
					if(i == _rowCount - 1 && _isOddCountryCount)
						countryList[i].GetComponent<CountryList>().SetName(countryName[i * 2], null);
					else
						countryList[i].GetComponent<CountryList>().SetName(countryName[i * 2], countryName[i * 2 + 1]);

					// Rows are stacked downward 120 units apart: 0, -120, -240 and so on.
					_ypos -= 120.0f;
				}
			}

			/// <summary>
			/// Loading Bar를 생성시킨다.
			/// </summary>
			private void CreateLoadingBar()
			{
				// Only one loading bar exists at a time, so the event mask is not changed twice.
				if(loadingBar != null)
					return;

				loadingBar = Instantiate(Resources.Load("Common/" + "LoadingBar_Normal")) as GameObject;

				LanneBex.Global.GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");

				loadingBar.transform.parent = trUiRoot;
				loadingBar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				// The negative z places the bar in front of the other UI under the root.
				loadingBar.transform.localPosition = new Vector3(0.0f, 0.0f, -700.0f);
			}

			/// <summary>
			/// 계정 만들기 > 국가 선택 목록을 소멸시킨다.
			/// </summary>
			public void DestroyCountryList()
			{
				// Safe to call more than once; after the first call the list is null and nothing
				// more happens.
				if(countryList != null)
				{
					int _length = countryList.Length;
					for(int i = 0 ; i < _length; ++i)
					{
						Destroy(countryList[i]);
						countryList[i] = null;
					}

					countryList = null;
				}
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

				// Restores the camera event mask changed in CreateLoadingBar, and only when a bar
				// was actually created.
				LanneBex.Global.GlobalInstance.Instance.RollBackEventMask(uiCamera);
			}

			/// <summary>
			/// Facebook API에서 값을 반환한다.
			/// </summary>
			private void FBApiResult(IResult result)
			{
				Debug.Log("2.FBApiResult");
				if (result == null)
				{
					return;
				}

				// Some platforms return the empty string instead of null.
				if (!string.IsNullOrEmpty(result.Error))
				{
					Debug.Log("3.FBApiResult");
					return;
				}
				else if (result.Cancelled)
				{
					Debug.Log("4.FBApiResult");
					return;
				}
				else if (!string.IsNullOrEmpty(result.RawResult))
				{
					Debug.Log("5.FBApiResult : " + result.RawResult);
				}
				else
				{
					Debug.Log("6.FBApiResult");
					return;
				}

				string _userName = "None";
				string _userId = "None";
				string _userLocale = "None";
				string _email = "None";
				
				// Keys are matched with Contains and checked in this order, so a key containing
				// both "email" and "name" counts as e-mail. A missing field keeps "None".
				foreach (KeyValuePair<string, object> _result in result.ResultDictionary)
				{
					if(_result.Key.Contains("email"))
						_email = _result.Value.ToString();
					else if(_result.Key.Contains("name"))
						_userName = _result.Value.ToString();
					else if(_result.Key.Contains("id"))
						_userId = _result.Value.ToString();
					else if(_result.Key.Contains("locale"))
						_userLocale = GetCountryName(_result.Value.ToString());
				}

				StringBuilder _stbInfo = new StringBuilder();
				_stbInfo.Append("ID : ");
				_stbInfo.Append(_userId);
				_stbInfo.Append("\n");
				_stbInfo.Append("Email : ");
				_stbInfo.Append(_email);
				_stbInfo.Append("\n");
				_stbInfo.Append("이름 : ");
				_stbInfo.Append(_userName);
				_stbInfo.Append("\n");
				_stbInfo.Append("국가 : ");
				_stbInfo.Append(_userLocale);

				LanneBex.Manager.PopupManager.instance.CreatePopup(_stbInfo.ToString(),
				                                                   LanneBex.Manager.PopupMessage.PopupMessage_NONE,
				                                                   uiCamera, trUiRoot);
			}

			/// <summary>
			/// Facebook 회원 가입에서 값을 반환한다.
			/// </summary>
			private void FBSignUpResult(IResult result)
			{
				if (result == null)
				{
					return;
				}

				// Some platforms return the empty string instead of null.
				if (!string.IsNullOrEmpty(result.Error))
				{
					Debug.Log("3.FBSignUpResult");
					return;
				}
				else if (result.Cancelled)
				{
					Debug.Log("4.FBSignUpResult");
					return;
				}
				else if (!string.IsNullOrEmpty(result.RawResult))
				{
					// A successful login is followed by the same profile request used when already
					// logged in.
					FB.API("/me?fields=name,email,locale", HttpMethod.GET, FBApiResult);
				}
				else
				{
					Debug.Log("6.FBSignUpResult");
					return;
				}
			}

			/// <summary>
			/// 해당 국가의 index를 반환한다.
			/// </summary>
			/// <returns>The country index.</returns>
			/// <param name="_code">국가 코드</param>
			public int GetCountryIndex(string _code)
			{
				// Returns 0 when nothing matches, so an unknown code cannot be told apart from the
				// first country.
				if(countryCode == null || countryCode.Length == 0)
					return 0;

				int index = 0;
				for(int i = 0; i < countryCode.Length; ++i)
				{
					// A match means the given string contains the bundled code, for example a
					// locale that contains a two-letter code. The first match in list order wins.
					if(_code.Contains(countryCode[i]))
					{
						index = i;
						break;
					}
				}

				return index;
			}

			/// <summary>
			/// 해당 국가의 이름을 반환한다.
			/// </summary>
			/// <returns>국가 이름</returns>
			/// <param name="_code">국가 코드</param>
			public string GetCountryName(string _code)
			{
				// Returns null when the list is not loaded, but an empty string when no code
				// matches.
				if(countryCode == null || countryCode.Length == 0)
					return null;

				string _name = string.Empty;
				for(int i = 0; i < countryCode.Length; ++i)
				{
					if(_code.Contains(countryCode[i]))
					{
						_name = countryName[i];
						break;
					}
				}

				return _name;
			}

			/// <summary>
			/// 구글 로그인 결과
			/// </summary>
			/// <param name="sAccount">결과값-ID, Email, 닉네임, 국가</param>
			private void GoogleLoginAction(string[] sAccount)
			{
				// The native bridge passes "none" in the first slot to mean no account. Otherwise
				// indexes 0 to 3 must all be present.
				if(sAccount[0].Equals("none"))
				{
					return;
				}
				
				StringBuilder _stbInfo = new StringBuilder();
				_stbInfo.Append("ID : ");
				_stbInfo.Append(sAccount[0]);
				_stbInfo.Append("\n");
				_stbInfo.Append("Email : ");
				_stbInfo.Append(sAccount[1]);
				_stbInfo.Append("\n");
				_stbInfo.Append("이름 : ");
				_stbInfo.Append(sAccount[2]);
				_stbInfo.Append("\n");
				_stbInfo.Append("국가 : ");
				_stbInfo.Append(sAccount[3]);

				LanneBex.Manager.PopupManager.instance.CreatePopup(_stbInfo.ToString(),
				                                                   LanneBex.Manager.PopupMessage.PopupMessage_NONE,
				                                                   uiCamera, trUiRoot);
			}

			/// <summary>
			/// 국가 선택 스크롤 위치를 초기화시킨다.
			/// </summary>
			private void InitCountryListScroll()
			{
				countryListScroll.value = 0.0f;
			}

			/// <summary>
			/// 이메일 형식에 맞는지 체크한다.
			/// </summary>
			/// <returns>이메일 형식에 맞으면 true</returns>
			/// <param name="strIn">체크할대상</param>
			private bool IsValidEmail(string strIn)
			{
				// Accepts a local part of word characters, hyphens and dots, then either dotted
				// domain labels or a bracketed numeric address, ending in 2 to 4 letters or 1 to 3
				// digits.
				return Regex.IsMatch(strIn, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
			}

			/// <summary>
			/// 국가 json파일을 읽어들인다.
			/// </summary>
			private void LoadCountryNameList()
			{
				// The JSON must have a "country" array whose entries each carry "name" and "code";
				// names and codes share the same index.
				JsonData _data = JsonMapper.ToObject(countryJson.text);
				JsonData _data2 = JsonMapper.ToObject(_data["country"].ToJson());

				countryName = new string[_data2.Count];
				countryCode = new string[_data2.Count];
				
				for(int i = 0; i < countryName.Length; ++i)
				{
					countryName[i] = _data2[i]["name"].ToString();
					countryCode[i] = _data2[i]["code"].ToString();
				}

				// 국가 목록을 만든다.
				CreateCountryList();
			}

			/// <summary>
			/// '계정 만들기' 결과 화면에서 Ok 버튼을 눌렀을 때
			/// </summary>
			private void PopupAccountOk()
			{
				pageOne.SetActive(true);
				pageFour.SetActive(false);
				viewDefault.SetActive(true);
				gameObject.SetActive(false);
			}

			/// <summary>
			/// 비밀번호 확인 InputField를 눌렀을 때 호출
			/// </summary>
			public void PressInputConfirmPassword()
			{
				inputConfirmPwdBoxOn.enabled = true;
				inputPwdNameOn.enabled = true;
			}

			/// <summary>
			/// 이메일 InputField를 눌렀을 때 호출
			/// </summary>
			public void PressInputEmail()
			{
				inputEmailBoxOn.enabled = true;
				inputEmailNameOn.enabled = true;
			}

			/// <summary>
			/// 비밀번호 InputField를 눌렀을 때 호출
			/// </summary>
			public void PressInputPassword()
			{
				inputPwdBoxOn.enabled = true;
				inputPwdNameOn.enabled = true;
			}

			/// <summary>
			/// 비밀번호 확인 InputField에서 손을 떼었을 때 호출
			/// </summary>
			public void ReleaseInputConfirmPassword()
			{
				inputConfirmPwdBoxOn.enabled = false;
				inputPwdNameOn.enabled = false;
			}


			/// <summary>
			/// 이메일 InputField에서 손을 떼었을 때 호출
			/// </summary>
			public void ReleaseInputEmail()
			{
				inputEmailBoxOn.enabled = false;
				inputEmailNameOn.enabled = false;
			}	

			/// <summary>
			/// 비밀번호 InputField에서 손을 떼었을 때 호출
			/// </summary>
			public void ReleaseInputPassword()
			{
				inputPwdBoxOn.enabled = false;
				inputPwdNameOn.enabled = false;
			}


			/// <summary>
			/// 국가 선택에서 국가 하나를 선택시 호출
			/// </summary>
			/// <param name="_name">국가 이름</param>
			private void SelectCountryAction(string _name)
			{
				isSelectCountry = true;
				// The label shows the chosen name, but no code is stored.
				countryText.text = _name;
				viewCountryList.SetActive(false);
			}

			/// <summary>
			/// 스크롤바를 숨기거나 출력시킨다.
			/// </summary>
			/// <param name="isShow">보여줄 것인지 숨길 것인지 체크</param>
			public void ShowAndHideScrollBar(bool isShow)
			{
				// A release hides the bar at once, while a press fades it in. A fade already
				// running is not stopped by a hide.
				isShowScrollBar = isShow;

				if(isShow)		// 스크롤바를 출력시킨다.
				{
					StartCoroutine(ShowScrollBar());
				}
				else			// 스크롤바를 숨긴다.
				{
					scrollForeground.alpha = 0.0f;
					scrollForeground.enabled = false;
				}
			}

			/// <summary>
			/// 스크롤바를 출력시킨다.
			/// </summary>
			/// <returns>코루틴</returns>
			private IEnumerator ShowScrollBar()
			{
				bool isEnd = false;
				float alpha = 0.0f;

				scrollForeground.enabled = true;
				scrollForeground.alpha = alpha;

				while(!isEnd)
				{
					// The alpha rises 0.05 per fixed step, so the fade takes about 20 steps to
					// reach full opacity.
					yield return new WaitForFixedUpdate();

					alpha += 0.05f;

					if(alpha >= 1.0f)
					{
						alpha = 1.0f;
						isEnd = true;
					}

					scrollForeground.alpha = alpha;
				}
			}
		}
	}
}
