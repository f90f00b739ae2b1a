/*
 * A window whose bindings resolve against a fresh ConverterCalculatorUtilities object, and which
 * starts the connection manager's MB working timer on close when the app is Running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UniversalConnect.Memory;

namespace CyvaLio
{
    /// <summary>
    /// Interaction logic for ConverterCalculator.xaml
    /// </summary>
    public partial class ConverterCalculator : Window
    {
        public ConverterCalculator()
        {
            InitializeComponent();
            this.DataContext = new ConverterCalculatorUtilities();

            this.Closed += ConverterCalculator_Closed;
        }

        private void ConverterCalculator_Closed(object sender, EventArgs e)
        {
            // Closing in any state other than Running leaves the timer alone.
            if (Parameters.Instance.RunningKey == Parameters.RunningKeys.Running)
                ConnectionManager.Instance.MBWorkingTimerStart();
        }
    }
}
