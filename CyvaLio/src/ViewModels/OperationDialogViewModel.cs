/*
 * Exposes the shared skin and operation-dialog parameter singletons to the dialog's bindings,
 * keeping no state of its own.
 */
using CyvaLio.Utility;
using PelneTia;

namespace CyvaLio.ViewModels
{
    internal class OperationDialogViewModel : ObservableObject
    {
        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        public OperationDialogParams Params
        {
            get { return OperationDialogParams.Instance; }
        }

        public OperationDialogViewModel()
        {
        }
    }
}
