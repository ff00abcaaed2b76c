using System.Windows;

namespace FFT
{
    /// <summary>
    /// Shows a title and a long message that can be scrolled and selected, with an OK button.
    /// </summary>
    public partial class MsgBox : Window
    {
        public MsgBox(string title, string message)
        {
            InitializeComponent();
            this.Title = title;
            txtMessage.Text = message;
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
