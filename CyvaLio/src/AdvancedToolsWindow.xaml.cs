/*
 * Code-behind for the advanced tools window. It gives each new window a fresh
 * AdvancedToolsWindowViewModel as its data context, and when the window is closing it clears the
 * shared AdvancedToollsIsOpen flag in CommonResources.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WPFLocalizeExtension.Engine;
using System.Resources;

using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using DevParams = UniversalConnect.Memory.Parameters;
using CyvaLio.Utility;

namespace CyvaLio
{
    /// <summary>
    /// Interaction logic for AdvancedToolsWindow.xaml
    /// </summary>
    public partial class AdvancedToolsWindow : Window
    {
        public AdvancedToolsWindow()
        {
            InitializeComponent();

            DataContext = new AdvancedToolsWindowViewModel();
            Closing += new System.ComponentModel.CancelEventHandler(AdvancedToolsWindow_Closing);
        }

        void AdvancedToolsWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The flag lives in the CommonResources singleton, so resetting it here is what lets
            // the rest of the program see the window as closed again.
            CommonResources.Instance.AdvancedToollsIsOpen = false;
        }

        
    }
    
}
