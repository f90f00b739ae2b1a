/*
 * Keeps the results grid on its newest row as content grows, but only if the view was already at
 * the bottom before the change; the window's data comes from a new AutosetParamViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelneTia;
using System.Linq;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Логика взаимодействия для AutosetParam.xaml
    /// </summary>
    public partial class AutosetParam : Window
    {

        public AutosetParam()
        {
            InitializeComponent();
            DataContext = new AutosetParamViewModel();
        }

        private void TestResultGrid_ScrollChanged(Object sender, ScrollChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;

            if (e.ExtentHeight < e.ViewportHeight)
                return;

            if (dataGrid.Items.Count <= 0)
                return;

            // A plain user scroll changes neither height, so it never triggers the jump.
            if ((e.ExtentHeightChange == 0.0) && (e.ViewportHeightChange == 0.0))
                return;

            double oldExecentHeight = e.ExtentHeight - e.ExtentHeightChange;
            double oldScrooPos = e.VerticalOffset - e.VerticalChange;
            double oldViewPortHeight = e.ViewportHeight - e.ViewportHeightChange;

            // The position is measured before the change, with 5 units of slack. For example, old
            // extent 500, offset 300 and viewport 196 give 501 >= 500, so the grid scrolls to its
            // last item.
            bool atEnd = ((oldScrooPos + oldViewPortHeight + 5) >= oldExecentHeight);

            if (atEnd)
            {
                dataGrid.ScrollIntoView(dataGrid.Items[dataGrid.Items.Count - 1]);
            }
        }
    }
}
