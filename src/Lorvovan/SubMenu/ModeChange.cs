/*
 * Lets the user pick a device mode from buttons and stores it when the view closes. Start shows
 * the Bluetooth or Wi-Fi panel according to PairingManager's pairing mode. Each button records a
 * ModeLorvovan value, plays the close animation and sends a BLE lookup. CloseView then writes the
 * recorded value to the saved drone setting and invokes m_CloseAction, but does neither when no
 * close action is set.
 */
using UnityEngine;
using Core.Lorvovan.Protocol;
using LanneBex.Manager;
using LanneBex.Security;

namespace Lorvovan.SubMenu
{
	public class ModeChange : MonoBehaviour
	{

		public System.Action m_CloseAction;
		public GameObject viewBluetooth;
		public GameObject viewWifi;
		public GameObject iconGuardOn;
		public GameObject iconNoGuardOn;
		public GameObject iconDriveOn;
		public GameObject iconFlightFPV;
		public GameObject iconDriveFPV;

		private ModeLorvovan prevDeviceMode;
		private ModeLorvovan currentDeviceMode;

		// Use this for initialization
		void Start()
		{
			// Only one panel is activated here; the other keeps whatever state it has in the
			// scene.
			if (PairingManager.instance.pairingMode == PairingManager.PairingMode.PairingBluetooth)
			{
				viewBluetooth.SetActive(true);
			}
			else
			{
				viewWifi.SetActive(true);
			}
		}

		/// <summary>
		/// The buttons only record the mode; it is saved later in CloseView. If CloseView runs
		/// before any button is pressed, the enum's zero value is saved.
		/// </summary>
		public void ButtonDrive()
		{
			currentDeviceMode = ModeLorvovan.Drive;
			GetComponent<Animation>().Play("SelectDevice_close");
			PairingManager.instance.SendBLELookup();
		}

		public void ButtonDriveFPV()
		{

			currentDeviceMode = ModeLorvovan.DriveFPV;

			GetComponent<Animation>().Play("SelectDevice_close");
			PairingManager.instance.SendBLELookup();
		}

		public void ButtonFlightFPV()
		{

			currentDeviceMode = ModeLorvovan.FlightFPV;

			GetComponent<Animation>().Play("SelectDevice_close");
			PairingManager.instance.SendBLELookup();
		}

		/// <summary>
		/// The Guard button maps to ModeLorvovan.Flight, not to a separately named guard mode.
		/// </summary>
		public void ButtonGuard()
		{
			currentDeviceMode = ModeLorvovan.Flight;
			GetComponent<Animation>().Play("SelectDevice_close");
			PairingManager.instance.SendBLELookup();
		}

		public void ButtonNoGuard()
		{
			currentDeviceMode = ModeLorvovan.FlightNoGuard;
			GetComponent<Animation>().Play("SelectDevice_close");
			PairingManager.instance.SendBLELookup();
		}

		public void CloseView()
		{
			if (m_CloseAction != null)
			{
				// The mode is stored as its uint enum value, so renumbering ModeLorvovan changes
				// how saved settings read back.
				SecurityPlayerPrefs.Instance.saveDroneSetting.deviceType.Value = (uint)currentDeviceMode;
				m_CloseAction();
			}
		}


	}
}
