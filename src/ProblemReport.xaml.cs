/*
 * Modal dialog that shows an exception message read-only and lets the user type an email address,
 * which Email exposes after the dialog closes.
 */
using System.Windows;

namespace FFT
{
    /// <summary>
    /// Interaction logic for ProblemReport.xaml
    /// </summary>
    public partial class ProblemReport : Window
    {
        private string _email;
        public ProblemReport(string exceptionMessage)
        {
            InitializeComponent();
            this._email = "";
            this.errorMessage.Text = exceptionMessage;
            this.errorMessage.IsEnabled = false;
        }

        public string Email
        {
            get
            {
                return _email;
            }
        }

        private void OnSend ( object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog, and the email is captured in the same
            // handler before ShowDialog returns. Email stays empty after Cancel.
            DialogResult = true;
            _email = this.txtEmail.Text;
        }
        
        private void OnCancel (object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
