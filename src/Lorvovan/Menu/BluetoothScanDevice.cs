using UnityEngine;
using System;

namespace Lorvovan.Menu
{
    /// <summary>
    /// One row of the pairing screen's scan list (prefab Resources "Pairing/BluetoothScanList"):
    /// a drone's name and signal, a check mark for the selection and a box for the owned drone.
    /// A click on the row hands its address to selectDeviceAction.
    /// </summary>
    public class BluetoothScanDevice : MonoBehaviour
    {
        public Action<string> selectDeviceAction;

        public UILabel nameLabel;
        public UILabel rssiLabel;
        public GameObject check;
        public GameObject boxOn;

        private string address = string.Empty;
        private string deviceName = string.Empty;

        public string GetAddress()
        {
            return address;
        }

        public string GetName()
        {
            return deviceName;
        }

        public void SetName(string name, string address)
        {
            this.address = address;
            SetName(name);
        }

        public void SetName(string name)
        {
            deviceName = name;
            nameLabel.text = name;
        }

        public void SetRssi(int rssi)
        {
            rssiLabel.text = rssi.ToString();
        }

        public void EnableCheck()
        {
            check.SetActive(true);
        }

        public void DisableCheck()
        {
            check.SetActive(false);
        }

        public void EnableBoxOn()
        {
            boxOn.SetActive(true);
        }

        public void DisableBoxOn()
        {
            boxOn.SetActive(false);
        }

        /// <summary>
        /// Hides the row; it stands for no drone until SetName gives it one again.
        /// </summary>
        public void Disable()
        {
            address = string.Empty;
            deviceName = string.Empty;
            gameObject.SetActive(false);
        }

        // NGUI sends OnClick to the clicked row.
        void OnClick()
        {
            if (selectDeviceAction != null)
                selectDeviceAction(address);
        }
    }
}
