/*
 * Drives one channel entry in the login UI. It toggles a highlight bar, sets the name label and
 * picks a state icon from the connected-user count.
 */
using UnityEngine;

namespace Lorvovan.Login
{
	public class ChannelList : MonoBehaviour
	{
		public GameObject m_BarOn;
		public GameObject m_LedOn;
		public UILabel m_NameLabel;
		public UISprite m_StateIconSpr;

		public void EnableHighlightBar()
		{
			m_BarOn.SetActive(true);
		}

		public void DisableHighlightBar()
		{
			m_BarOn.SetActive(false);
		}

		/// <summary>
		/// Counts up to 100 give icon 1, 101–200 icon 2, 201–300 icon 3, 301–400 icon 4 and higher
		/// counts icon 5, so 250 gives Connecteduser_3. The LED is switched on only below 201 and
		/// is never switched off here.
		/// </summary>
		public void SetUserIcon(int count)
		{
			if(count < 101)
			{
				m_LedOn.SetActive(true);
				m_StateIconSpr.spriteName = "Connecteduser_1";
			}
			else if(count < 201)
			{
				m_LedOn.SetActive(true);
				m_StateIconSpr.spriteName = "Connecteduser_2";
			}
			else if(count < 301)
			{
				m_StateIconSpr.spriteName = "Connecteduser_3";
			}
			else if(count < 401)
			{
				m_StateIconSpr.spriteName = "Connecteduser_4";
			}
			else
			{
				m_StateIconSpr.spriteName = "Connecteduser_5";
			}
		}

		public void SetName(string sName)
		{
			m_NameLabel.text = sName;
		}
	}
}
