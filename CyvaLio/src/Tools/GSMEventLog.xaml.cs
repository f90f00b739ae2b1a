using System.Windows;
using System.ComponentModel;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Interaction logic for GSMEventLog.xaml
    /// </summary>
    public partial class GSMEventLog : Window
    {
        public GSMEventLog()
        {
            InitializeComponent();
            UIElements.Instance.PropertyChanged += Instance_PropertyChanged;

            this.DataContext = new GSMEventLogViewModel();
            this.Closed += GSMEventLog_Closed;
        }

        private void GSMEventLog_Closed(object? sender, EventArgs e)
        {
            Connection.portHandler.Retry = CommResources.GSM_CommRetry;
            Connection.portHandler.ReadTimeout = CommResources.GSM_ReadTimeout;
        }

        private void Instance_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UIElements.SystemMessage))
            {
                if (UIElements.Instance.SystemMessage != null)
                {
                    if (SystemMessageSnackBar.MessageQueue is { } messageQueue)
                    {
                        //the message queue can be called from any thread
                        //we need a variable here because this is a threaded call and will throw an error if it is passed by ref
                        string test = UIElements.Instance.SystemMessage;
                        var task = Task.Factory.StartNew(() => messageQueue.Enqueue(test));
                    }
                }
            }
        }

        public CommonResources CommResources { get { return CommonResources.Instance; } }

        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }
    }
}
