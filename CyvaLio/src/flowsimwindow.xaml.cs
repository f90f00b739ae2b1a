/*
 * Hosts the flow-simulation window. The constructor switches the shared connection to one-shot
 * mode and binds a new FlowSimViewModel. When the window closes, it checks the cached test status.
 * If flow simulation is still active, it asks the user whether to end it. Yes sends a 4–20 mA
 * test-mode command set to no_test, and polling restarts in that command's completion handler. No,
 * or no active simulation, calls Connection.Start straight away.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UniversalConnect.Memory;
using WPFLocalizeExtension.Engine;

namespace CyvaLio
{
    /// <summary>
    /// Логика взаимодействия для FlowSimWindow.xaml
    /// </summary>
    public partial class FlowSymWindow : Window
    {
        public FlowSymWindow()
        {
            InitializeComponent();

            // One-shot mode stays in force until the close handler or the command completion calls
            // Connection.Start.
            Connection.OneshotMode();

            this.DataContext = new FlowSimViewModel();

            this.Closed += FlowSymWindow_Closed;
        }

        private void FlowSymWindow_Closed(object sender, EventArgs e)
        {

            // TestStatus is the cached device state. Only flow_simulation triggers the prompt, and
            // any other value restarts the connection at once.
            if ((CommonResources.Instance.TestStatus == UniversalConnect.StdCommands.GetTestMode420mAStatus.test_mode.flow_simulation))
            {
                string titleMesBoxStr = LocalizeDictionary.Instance.GetLocalizedObject("flowSimulationTitle", null, LocalizeDictionary.Instance.Culture).ToString();

                string Str = LocalizeDictionary.Instance.GetLocalizedObject("flowSimulationOnClosing", null, LocalizeDictionary.Instance.Culture).ToString();

                if (MessageBox.Show(Str, titleMesBoxStr, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // On Yes, polling is not restarted here. It restarts in the completion
                    // handler once the device answers the command.
                    DisableTest420mA();
                }
                else
                {
                    Connection.Start();
                }

            }
            else
            {
                Connection.Start();
            }
        }

        private void DisableTest420mA()
        {
            // The command is built from the shared port handler and the running key from
            // DeviceParameters.
            UniversalConnect.StdCommands.TestMode420mA cmd =
                new UniversalConnect.StdCommands.TestMode420mA(Connection.portHandler, DeviceParameters.RunningKey);
            cmd.Mode = UniversalConnect.StdCommands.TestMode420mA.test_mode.no_test;
            // Completed is subscribed before send so the outcome is not missed.
            cmd.Completed += DisableTest420mA;
            cmd.send();
        }

        private void DisableTest420mA(object sender, UniversalConnect.CommandCompletedEventArgs e)
        {
            // A null sender returns without calling Connection.Start.
            if (sender == null) return;

            string updateStr = LocalizeDictionary.Instance.GetLocalizedObject("updateValueMsg", null, LocalizeDictionary.Instance.Culture).ToString();
            string updateOkStr = LocalizeDictionary.Instance.GetLocalizedObject("updateValueOk", null, LocalizeDictionary.Instance.Culture).ToString();
            string updateFailStr = LocalizeDictionary.Instance.GetLocalizedObject("updateValueFail", null, LocalizeDictionary.Instance.Culture).ToString();
            // Success needs both no error and a CommandSuccess outcome. The cast assumes Result is
            // a CommandResult.
            if (e.Error == null && ((UniversalConnect.CommandResult)e.Result).Outcome == UniversalConnect.CommandResultOutcomes.CommandSuccess)
            {
                // Clearing the cached status records that the device has left flow simulation.
                CommonResources.Instance.TestStatus = UniversalConnect.StdCommands.GetTestMode420mAStatus.test_mode.no_test;
                Connection.Start();
                this.Close();
            }
            else
            {
                // On failure the status stays flow_simulation, but polling still resumes before
                // the error message is shown.
                Connection.Start();
                MessageBox.Show(updateFailStr, updateStr, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //Для доступа из WPF
        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }
        /// <summary>
        /// Both properties expose singletons so that XAML bindings can reach them.
        /// </summary>
        public UniversalConnect.Memory.Parameters DeviceParameters { get { return UniversalConnect.Memory.Parameters.Instance; } }
    }
}
