/*
 * A signal indicator that plays the Bluetooth_Signal clip after appearing, shows an RSSI string,
 * and destroys its own GameObject on DisabledIcon.
 */
using UnityEngine;

namespace LanneBex.Common
{
	public class BluetoothSignal : MonoBehaviour
	{
		public	UILabel		m_RssiLabel;

		public void EndAppear()
		{
			GetComponent<Animation>().Play("Bluetooth_Signal");
		}

		public void DisabledIcon()
		{
			GameObject.Destroy( gameObject );
		}

		public void SetRssi( string rssi )
		{
			m_RssiLabel.text = rssi;
		}
	}
}
