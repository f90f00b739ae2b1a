using System.Windows;
using UniversalConnect.Memory;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Finestra di dialogo richiesta da Update
    /// </summary>
    public partial class BluetoothUpdate : Window
    {
        /// <summary>
        /// Each window builds its own view model from the firmware image and memory image it is
        /// given, so the dialog has no state shared between uses.
        /// </summary>
        public BluetoothUpdate(FwImage _fwImage, MemImage _memImage)
        {
            InitializeComponent();
            DataContext = new BluetoothUpdateViewModel(_fwImage, _memImage);
        }
        
    }
}
