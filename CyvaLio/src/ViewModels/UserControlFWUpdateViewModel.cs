using System;
using System.Windows;
using System.Windows.Input;
using CyvaLio.Utility;
using UniversalConnect.Memory;
using UniversalConnect.Memory.HexFiles;

namespace CyvaLio.ViewModels
{
    /// <summary>
    /// Firmware update page: reads a hex file and sends it to the converter, or to its
    /// Bluetooth/RS485 board, through the BluetoothUpdate window.
    /// </summary>
    public class UserControlFWUpdateViewModel : ObservableObject
    {
        private MemImage _memImage;
        private FwImage _fwImage;
        private string _fileName;
        private ICommand _openFileCmd;
        private ICommand _updateCmd;

        public CommonResources CommResources => CommonResources.Instance;
        public UIElements UserInterface => UIElements.Instance;
        public Parameters DeviceParameters => Parameters.Instance;
        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;

        /// <summary>
        /// The board the file is for; a file read for the other board is dropped.
        /// </summary>
        public bool BtBoardUpdate
        {
            get { return CommResources.BtBoardUpdate; }
            set
            {
                if (value != CommResources.BtBoardUpdate)
                {
                    CommResources.BtBoardUpdate = value;
                    _fwImage = null;
                    FileName = null;
                    OnPropertyChanged(nameof(BtBoardUpdate));
                    OnPropertyChanged(nameof(FwInfo));
                }
            }
        }

        public string FileName
        {
            get { return _fileName; }
            set { if (value != _fileName) { _fileName = value; OnPropertyChanged(nameof(FileName)); } }
        }

        /// <summary>
        /// Version, date, board id, hardware mask and CRC of the file read; null before one is read.
        /// </summary>
        public FirmwareInfo FwInfo => _fwImage?.firmwareInfo;

        /// <summary>
        /// The layout and CRC of the image follow the board to update: the Bluetooth/RS485 board, or
        /// the converter family (in bootloader mode the family the bootloader reported).
        /// </summary>
        private Parameters.ConverterModels Model
        {
            get
            {
                if (BtBoardUpdate) return Parameters.ConverterModels.BT_RS485;
                Parameters.RunningKeys key = CommResources.BootloadEnable ? CommResources.BootloadRunningKey : DeviceParameters.RunningKey;
                switch (key)
                {
                    case Parameters.RunningKeys.MC7000: return Parameters.ConverterModels.MC7000;
                    case Parameters.RunningKeys.MC808: return Parameters.ConverterModels.MC808;
                    default: return Parameters.ConverterModels.MC406;
                }
            }
        }

        public ICommand OpenFileCmd => _openFileCmd ??= new RelayCommand(param => OpenFile());

        public ICommand UpdateCmd => _updateCmd ??= new RelayCommand(param => StartUpdate());

        private void OpenFile()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = CommResources.FirmwareFolder;
            dlg.DefaultExt = ".hex";
            dlg.Filter = "Intel HEX file (*.hex)|*.hex|All files (*.*)|*.*";
            if (dlg.ShowDialog() == true)
                LoadHexFile(dlg.FileName);
        }

        /// <summary>
        /// Reads the hex file as a firmware image for Model. A file whose layout is not that
        /// board's is refused, and no image stays loaded.
        /// </summary>
        public bool LoadHexFile(string _file)
        {
            _fwImage = null;
            FileName = null;
            try
            {
                MemImage mem = new IntelHexFileReader().buildMemoryMap(_file);
                FwImage fw = new FwImage(mem, false, Model);
                if (fw.valid)
                {
                    _memImage = mem;
                    _fwImage = fw;
                    FileName = _file;
                }
            }
            catch (Exception)
            {
            }
            OnPropertyChanged(nameof(FwInfo));
            if (_fwImage == null)
                UserInterface.ShowSystemMSG("Not a " + Model + " firmware file");
            return _fwImage != null;
        }

        /// <summary>
        /// Opens the update window, which sends the image and writes the update register. The
        /// converter firmware is not updated where UIElements disallows it (MC406 over Bluetooth).
        /// Where the window sends at once (not over a Bluetooth link it restarts), polling stops first.
        /// </summary>
        private async void StartUpdate()
        {
            if (_fwImage == null)
                return;
            if (!BtBoardUpdate && !UserInterface.FWUpdateEnabled)
            {
                UserInterface.ShowSystemMSG("Firmware update not available on this connection");
                return;
            }
            if (BtBoardUpdate)
                CommResources.OldFWBt = DeviceMeasures.BluetoothRS485_FW_Version.ValAsString + "." + DeviceMeasures.BluetoothRS485_FW_Revision.ValAsString;
            if (CommResources.ConnectionType != CommonResources.ConnType.Bluetooth || CommResources.BootloadEnable)
                await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);
            new BluetoothUpdate(_fwImage, _memImage) { Owner = Application.Current.MainWindow }.Show();
        }
    }
}
