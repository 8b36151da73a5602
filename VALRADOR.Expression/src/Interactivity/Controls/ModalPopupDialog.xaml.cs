/*
 * Window that ModalPopupAction fills with an interaction view and data context, then shows
 * modally.
 */
using System.Windows;
using System.Windows.Controls;


namespace VALRADOR.Expression.Interactivity.Controls
{
    /// <summary>
    /// Interaction logic for ModalPopupDialog.xaml
    /// </summary>
    public partial class ModalPopupDialog : Window
    {
        public ModalPopupDialog()
        {
            InitializeComponent();
        }
    }
}
