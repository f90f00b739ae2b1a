/*
 * Relays non-null SystemMessage changes from the shared UIElements instance to the window's
 * snackbar queue on a background task, after setting up the editor's view model.
 */
using PelneTia;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Interaction logic for GSMCommandEditor.xaml
    /// </summary>
    public partial class GSMCommandEditor : Window
    {
        public GSMCommandEditor()
        {
            InitializeComponent();
            UIElements.Instance.PropertyChanged += Instance_PropertyChanged;
            DataContext = new GSMCommandEditorViewModel();
        }

        private void Instance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only SystemMessage changes carrying text are shown; other property changes and
            // cleared messages are ignored.
            if((e.PropertyName == "SystemMessage") && (UIElements.Instance.SystemMessage != null))
            {
                var messageQueue = SystemMessageSnackBar.MessageQueue;

                // Without a queue on the snackbar, the message is dropped.
                if (messageQueue != null)
                {
                    string message;
                    // Copied into a local so the task enqueues this message, not a later one set
                    // before the task runs.
                    message = UIElements.Instance.SystemMessage;
                    //the message queue can be called from any thread

                    Task.Factory.StartNew(() =>
                    {
                        messageQueue.Enqueue(message);
                    });
                }
            }
        }

        private void DataGrid_SourceUpdated(object sender, DataTransferEventArgs e)
        {

        }
    }
}
