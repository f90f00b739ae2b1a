using System.IO;
using System.Windows;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Shows the release notes once: the ShowReleaseNotes setting is cleared when they are shown.
    /// </summary>
    public partial class ReleaseNotesShow : Window
    {
        /// <param name="_text">The notes, or with _isFile the path of the file that holds them.</param>
        public ReleaseNotesShow(string _title, string _text, bool _isFile)
        {
            InitializeComponent();
            TitleTxt.Text = _title;
            NotesTxt.Text = _isFile ? File.ReadAllText(_text) : _text;
            Properties.Settings.Default.ShowReleaseNotes = false;
            Properties.Settings.Default.Save();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
