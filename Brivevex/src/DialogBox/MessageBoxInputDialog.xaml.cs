/*
 * Modal text prompt: ResponseText reads and writes the text box directly, and a button click sets
 * DialogResult to true, which closes a dialog shown with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brivevex.DialogBox
{
    /// <summary>
    /// Interaction logic for MessageBoxInputDialog.xaml
    /// </summary>
    public partial class MessageBoxInputDialog : Window
    {
        public MessageBoxInputDialog()
        {
            InitializeComponent();           
        }

        public string ResponseText
        {
            get { return ResponseTextBox.Text; }
            set { ResponseTextBox.Text = value; }
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
