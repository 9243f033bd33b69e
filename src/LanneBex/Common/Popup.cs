/*
 * A modal popup whose result is read by polling. SetPopup clears every flag, sets the text, size,
 * mask and buttons, then plays the open clip. Each button records which choice was pressed and
 * plays the close clip. EndHideAni, run when hiding ends, turns that pending choice into the flag
 * that IsOk, IsYes or IsNo reports.
 */
using UnityEngine;
using LanneBex.Manager;

namespace LanneBex.Common
{
	public class Popup : MonoBehaviour
	{
		public GameObject		m_ButtonYES;
		public GameObject		m_ButtonNO;

		public GameObject		maskBG;
		public UISprite			bg;
		public UILabel			messageLabel;
		public BoxCollider2D	bgCollider;

		private PopUpButton		popupButton;

		private bool			isOk;
		private bool			isYes;
		private bool			isNo;
		private bool			isChangeOk;
		private bool			isChangeYes;
		private bool			isChangeNo;

		public void SetButton( PopUpButton buttonType )
		{
			if( m_ButtonYES != null )
			{
				m_ButtonYES.SetActive( false );
				m_ButtonNO.SetActive( false );
			}

			// Only the YES/NO type shows the two buttons; any other type leaves both hidden.
			if( buttonType == PopUpButton.Button_YESNO )
			{
				m_ButtonYES.SetActive( true );
				m_ButtonNO.SetActive( true );
			}
		}

		public void SetPopup( string message, PopUpButton buttonType, bool isAuto, bool isMask )
		{
			isOk			= false;
			isYes 			= false;
			isNo 			= false;
			isChangeOk 		= false;
			isChangeYes 	= false;
			isChangeNo 		= false;

			messageLabel.text = message;

			if( isAuto == true )
			{
				bg.spriteName = "Popup_auto_bg";
			}

			if( buttonType == PopUpButton.Button_OK )
			{
				// OK popups size the background to the label plus padding: a 200x60 label gives a
				// 280x100 background and a collider of the same size.
				bg.width = messageLabel.width + 80;
				bg.height = messageLabel.height + 40;

				bgCollider.size = new Vector2( bg.width, bg.height );
			}

			// The mask is only hidden here; SetPopup never reactivates it.
			if( isMask == false )
			{
				maskBG.SetActive( false );
			}

			SetButton( buttonType );

			Animation ani = GetComponent<Animation>();
			ani.Play("Popup_open");
		}

		public void ButtonClose()
		{
			// Records an OK result, the same as ButtonOk.
			isChangeOk = true;

			Animation ani = GetComponent<Animation>();
			ani.Play("Popup_close");
		}

		public void ButtonOk()
		{
			isChangeOk = true;

			Animation ani = GetComponent<Animation>();
			ani.Play("Popup_close");
		}

		public void ButtonYes()
		{
			isChangeYes = true;

			Animation ani = GetComponent<Animation>();
			ani.Play("Popup_close");
		}

		public void ButtonNo()
		{
			isChangeNo = true;

			Animation ani = GetComponent<Animation>();
			ani.Play("Popup_close");
		}

		public void ClosePopup()
		{
			Animation ani = GetComponent<Animation>();
			ani.Play("Popup_close");
		}

		/// <summary>
		/// OK takes priority over Yes; when no button was pressed, as with ClosePopup, the result
		/// falls through to No.
		/// </summary>
		public void EndHideAni()
		{
			if( isChangeOk == true )
				isOk = true;
			else if( isChangeYes == true )
				isYes = true;
			else
				isNo = true;
		}

		public bool IsNo()
		{
			return isNo;
		}

		public bool IsOk()
		{
			return isOk;
		}

		public bool IsYes()
		{
			return isYes;
		}

	}
}
