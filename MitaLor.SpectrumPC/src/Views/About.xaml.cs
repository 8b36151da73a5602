using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC.Views
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : System.Windows.Window,  IAboutDialog
    {
       

        public About()
        {
          
			InitializeComponent();

            try
            {
                // The relative path resolves against the current working directory. If the file is
                // missing or unreadable, the licence box stays empty. The file is closed either way.
                using (FileStream fileStream = File.Open("License.rtf", FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    System.Windows.Documents.FlowDocument document = new System.Windows.Documents.FlowDocument();


                    System.Windows.Documents.TextRange docRange = new System.Windows.Documents.TextRange(document.ContentStart, document.ContentEnd);
                    docRange.Load(fileStream, System.Windows.DataFormats.Rtf);
                    EULA.Document = document;
                }
            }
            catch
            {


            }
            txtVersion.Text = "Version: " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString(4);
                
        }

        #region IDialog methods

        /// <summary>
        /// These explicit IWindow members forward to the ordinary Window members.
        /// </summary>
        bool? IWindow.ShowDialog()
        {
            return this.ShowDialog();
        }

        void IWindow.Show()
        {
            this.Show();
        }

        Window IWindow.Owner
        {
            get { return this.Owner; }
            set { this.Owner = value; }
        }

        #endregion region IDialog methods
    }
}
