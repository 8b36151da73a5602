using Unity;
using System.Windows;
using System.Windows.Controls;
using MitaLor.SpectrumPC.Sites;

namespace MitaLor.SpectrumPC.Sites.Views
{
    /// <summary>
    /// Interaction logic for NewProjectView.xaml
    /// </summary>
    public partial class NewProjectView : Window 
    {

        /// <summary>
        /// Unity sets this after the constructor, so bindings resolve only once the DataContext is
        /// assigned.
        /// </summary>
        [Dependency]
        public NewProjectViewModel ViewModel
        {
            set { this.DataContext = value; }
            // Returns null if the DataContext holds another type.
            get { return this.DataContext as NewProjectViewModel; }
        }

        

        
        public NewProjectView()
        {
            InitializeComponent();   
        }

        /// <summary>
        /// OK closes the dialog with a true result only when the name and location are valid.
        /// </summary>
        private void OnOk(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ViewModel.Error))
            {
                DialogResult = true;
            }
        }
    }
}
