using System.Windows.Controls;

namespace Brivevex.Control
{
    /// <summary>
    /// Interaction logic for NotFoundControl.xaml. Fills the block of a feature this player does
    /// not know.
    /// </summary>
    public partial class NotFoundControl : UserControl
    {
        public NotFoundControl()
        {
            InitializeComponent();
        }
    }
}
