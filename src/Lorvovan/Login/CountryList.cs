/*
 * Shows one row of up to two country names, left and right. It reports taps through callbacks that
 * the owner assigns: SelectCountry passes back the tapped side's label text, and PressEventAction
 * forwards the press state.
 */
using UnityEngine;

namespace Lorvovan.Login
{
	public class CountryList : MonoBehaviour
	{
		public System.Action<string> selectCountryAction;
		public System.Action<bool> pressEventAction;

		public GameObject leftList;
		public GameObject rightList;
		public UILabel nameLeftLabel;
		public UILabel nameRightLabel;

		MemberRegistration register;

		public void DestroyObject()
		{
			Destroy(gameObject);
		}

		public void DisableRightList()
		{
			rightList.SetActive(false);
		}

		public void PressEventAction(bool isPressed)
		{
			if (pressEventAction != null) pressEventAction(isPressed);
		}

		public void SetName(string sLeftName, string sRightName)
		{
			nameLeftLabel.text = sLeftName;
			nameRightLabel.text = sRightName;

			// A null right name hides the right entry, so a row can hold a single country.
			if (sRightName == null)
			{
				rightList.SetActive(false);
			}
		}

		public void SelectCountry(string objName)
		{
			string sSelectCountry = string.Empty;

			// Any object name other than "List Left" reads the right label.
			if (objName.Equals("List Left"))
			{
				sSelectCountry = nameLeftLabel.text;
			}
			else
			{
				sSelectCountry = nameRightLabel.text;
			}
			if (selectCountryAction != null) selectCountryAction(sSelectCountry);
		}
	}
}
