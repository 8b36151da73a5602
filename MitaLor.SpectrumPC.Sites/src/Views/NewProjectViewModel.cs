/*
 * View model behind the new-project dialog. It holds the proposed location and name, validates
 * both through IDataErrorInfo, and lets the user replace the location with a folder picked in a
 * dialog. Each property raises change notification only when its value really changes, so bindings
 * re-run validation on actual edits.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using CommonServiceLocator;
using VALRADOR.Windows.MVVM;

namespace MitaLor.SpectrumPC.Sites.Views
{
    public class NewProjectViewModel : NotificationObject, IDataErrorInfo
    {
        string locationPath;
        public string LocationPath
        {
            get { return locationPath; }
            set { if (value != locationPath) { locationPath = value; RaisePropertyChanged(() => LocationPath); } }
        }

        string projectName;
        public string ProjectName
        {
            get { return projectName; }
            set { if (value != projectName) { projectName = value; RaisePropertyChanged(() => ProjectName); } }
        }

        DelegateCommand browseCommand;
        public DelegateCommand BrowseCommand
        {
            get { return browseCommand; }
        }

        public NewProjectViewModel()
        {
            // No CanExecute is given, so Browse is always enabled.
            browseCommand = new DelegateCommand(BrowseLocation);
        }

        /// <summary>
        /// Joins the messages for both properties, name first; the result is empty only when both
        /// are valid.
        /// </summary>
        public string Error
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(this["ProjectName"]);
                sb.Append(this["LocationPath"]);
                return sb.ToString();
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Any other column name falls through to an empty string, so it counts as valid.
                if (columnName == "ProjectName")
                {
                    if (string.IsNullOrEmpty(projectName))
                        return "You must specify a project name";
                }
                else if (columnName == "LocationPath")
                {
                    if (string.IsNullOrEmpty(locationPath))
                        return "You must specify a location";
                    else if (!Directory.Exists(locationPath))
                        return "The location does not exist";
                }

                return string.Empty;
            }
        }

        private void BrowseLocation()
        {
            // Resolved from the global service locator instead of being injected, so a dialog
            // service must be registered there before Browse runs.
            IDialogService dialogService = ServiceLocator.Current.GetInstance<IDialogService>();
            string folder = dialogService.ShowFolderDialog(
                "Choose a project location",
                Environment.GetFolderPath(Environment.SpecialFolder.Personal));

            // A null or empty result leaves LocationPath unchanged.
            if (!string.IsNullOrEmpty(folder))
            {
                LocationPath = folder;
            }
        }
    }
}
