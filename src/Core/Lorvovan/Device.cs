/*
 * Keeps a list of discovered devices, each with a name, an address and a signal strength held as
 * strings. Devices.add creates the list on first use and ignores an address that is already
 * present. update writes the signal strength onto the entry with the matching address, so a device
 * must be added before its strength can be stored.
 */
using System.Collections.Generic;

namespace Core.Lorvovan
{
    public class Device
    {
        public string name;
        public string address;
        public string rssi;

        public Device()
        {
        }

        /// <summary>
        /// Returns a new Device holding the same three strings; strings are immutable, so neither
        /// object can change the other's values.
        /// </summary>
        public object Clone()
        {
            return new Device
            {
                address = this.address,
                name = this.name,
                rssi = this.rssi
            };
        }
    }
    public class Devices
    {
        public List<Device> listDevices;

        public Devices()
        {
        }

        public void add(string deviceName, string deviceAddress)
        {
            if (listDevices == null)
            {
                listDevices = new List<Device>();
            }

            foreach (Device device in listDevices)
            {
                // The address is the identity: a second add with the same address keeps the first
                // name.
                if (device.address == deviceAddress)
                {
                    return;
                }
            }

            Device newDevice = new Device();

            newDevice.name = deviceName;
            newDevice.address = deviceAddress;
            listDevices.Add(newDevice);
        }

        public void update(string deviceAddress, string rssi)
        {
            if (listDevices == null)
            {
                // Before any add there is no list, and the update is dropped.
                return;
            }

            foreach (Device device in listDevices)
            {
                // Unknown addresses are ignored, and only the first match is updated.
                if (device.address == deviceAddress)
                {
                    device.rssi = rssi;
                    return;
                }
            }
        }
    }
}
