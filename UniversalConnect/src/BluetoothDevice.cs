namespace UniversalConnect
{
    /// <summary>
    /// Hold on relevant information of a Bluetooth device in communication range.
    /// </summary>
    public class BluetoothDevice
    {
        private string _name;                           
        private string _address;                        
        private string _address_visible;                
        private string _rssi;                           
        private bool _last_paired;                       
        private uint _password;                       

        public enum DeviceTypes { Unknown, MC406, MUT7000 };

        private DeviceTypes _device;                    

        /// <summary>
        /// Name of the Bluetooth device.
        /// </summary>
        public string Name
        {
            get => _name; set => _name = value;
        }

        /// <summary>
        /// MAC address of the Bluetoth device.
        /// </summary>
        public string Address
        {
            get => _address; set => _address = value;
        }

        /// <summary>
        /// Readable MAC address of the Bluetooth device in the format of XX:XX:XX:XX:XX:XX.
        /// </summary>
        public string AddressVis
        {
            get => _address_visible; set => _address_visible = value;
        }

        /// <summary>
        /// RSSI signal quality information. ("Strong", "Good", "Weak", "Bad")
        /// </summary>
        public string RSSI
        {
            get => _rssi; set => _rssi = value;
        }

        /// <summary>
        /// Last paired device.
        /// </summary>
        public bool LastPaired
        {
            get => _last_paired; set => _last_paired = value;
        }

        /// <summary>
        /// Calibrator password for pairing with calibrator device
        /// </summary>
        public uint Password
        {
            get => _password; set => _password = value;
        }

        /// <summary>
        /// Device type identified by Bluetooth device name.
        /// </summary>
        public DeviceTypes Device
        {
            get => _device; set => _device = value;
        }
    }
}
