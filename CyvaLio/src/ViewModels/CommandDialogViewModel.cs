/*
 * Exposes the shared skin and command-dialog parameter singletons to the dialog's bindings,
 * keeping no state of its own.
 */
using PelneTia;
using CyvaLio.ViewModels;
using CyvaLio.Utility;

namespace CyvaLio.ViewModels
{
    public class CommandDialogViewModel : ObservableObject
    {
        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        public CommandDialogParams Params
        {
            get { return CommandDialogParams.Instance; }
        }

        public CommandDialogViewModel()
        {
        }
    }
}
