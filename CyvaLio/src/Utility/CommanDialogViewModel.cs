/*
 * Exposes the shared command dialog state and the current skin as two read-only properties so a
 * dialog view can bind to them.
 */
using System.Windows.Threading;
using PelneTia;
using UniversalConnect;

namespace CyvaLio.Utility
{
    public class CommanDialogViewModel : ObservableObject
    {
        public PelneTia.SkinData ActiveSkin { get { return PelneTia.SkinData.Instance; } }
       
        public CommandDialogParams Params
        {
            get
            {
                return CommandDialogParams.Instance;
            }
        }
    }
}
