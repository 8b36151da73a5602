/*
 * Connects the site module to the shell. It registers _Tools and _File menu items whose commands
 * show the site's docking windows, or create, open and close a site through the project service.
 * It also listens for site loaded and closed events. The three views are resolved once in the
 * constructor and kept in fields, so each load adds the same instances to the main region and each
 * close removes them. On both events the commands re-query their enabled state before the views
 * change, so menu items follow the service's HasSite flag. The commands exist only if a menu
 * service is registered in the container.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Unity;
using VALRADOR.Data;
using MitaLor.SpectrumPC.Infrastructure.Events;
using VALRADOR.Windows.MVVM;
using MitaLor.SpectrumPC.Sites.Services;
using MitaLor.SpectrumPC.Sites.Views;

namespace MitaLor.SpectrumPC.Sites.Controllers
{
    internal class SiteController : ISiteController
    {
        IUnityContainer Container;
        IRegionManager regionManager;
        IEventAggregator eventAggregator;
        ISiteProject siteProject;
        IDialogService dialogService;

        #region Commands

        ICommand ShowSiteExplorerCommand;
        ICommand ShowLocationsCommand;
        ICommand ShowSweepsCommand;

        ICommand NewProjectCommand;
        ICommand OpenProjectCommand;
        ICommand CloseProjectCommand;

        #endregion Commands

        SiteExplorerView explorer;
        LocationsView locations;
        SweepsView sweeps;

        #region ctor

        public SiteController(IUnityContainer container, IRegionManager regionManager, IEventAggregator eventAggregator, 
            ISiteProject siteProject, IDialogService dialogService)
        {
            this.Container = container;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.siteProject = siteProject;
            this.dialogService = dialogService;
            eventAggregator.GetEvent<SiteLoadedEvent>().Subscribe(OnSiteLoaded);
            eventAggregator.GetEvent<SiteClosedEvent>().Subscribe(OnSiteClosed);
            // Runs before the views are resolved, which works because each show command's lambda
            // reads its view field only when executed, not when it is built.
            RegisterMenuCommands();

            //create the views once so we only load the menus once
            explorer = Container.Resolve<SiteExplorerView>();
            locations = Container.Resolve<LocationsView>();
            sweeps = Container.Resolve<SweepsView>();
        }

        #endregion ctor

        #region Menu


        void RegisterMenuCommands()
        {
            //Geting the menuservice so we can register our menu commands
            if(Container.IsRegistered<IMenuService>())
            {
                IMenuService menuService = Container.Resolve<IMenuService>();

                // Show commands activate the docking window of a view built in the constructor and
                // are enabled only while a site is loaded, which is also when the views are in the
                // region.
                ShowSiteExplorerCommand = new DelegateCommand(() => explorer.DockingWindow.Activate(), () => siteProject.HasSite);
                ShowLocationsCommand = new DelegateCommand(() => locations.DockingWindow.Activate(), () => siteProject.HasSite);
                ShowSweepsCommand = new DelegateCommand(() => sweeps.DockingWindow.Activate(), () => siteProject.HasSite);
                // New and Open are enabled only while no site is loaded, as the project service allows.
                NewProjectCommand = new DelegateCommand(NewProject, () => !siteProject.HasSite);
                OpenProjectCommand = new DelegateCommand(OpenProject, () => !siteProject.HasSite);
                // Close follows the service's own CloseSiteCommand through CanCloseProject rather
                // than HasSite.
                CloseProjectCommand = new DelegateCommand(CloseProject, CanCloseProject);

                // Two groups keep the project items under _File apart from the view items under
                // _Tools.
                MenuGroupDescription projectGroup = new MenuGroupDescription()
                                                        {
                                                            Name = "Site Projects",
                                                            SortIndex = 5
                                                        };

                MenuGroupDescription siteGroup = new MenuGroupDescription()
                                                     {
                                                         Name = "Site",
                                                         SortIndex = 10
                                                     };

                //View Menus
                menuService.RegisterMenu(new MenuItemNode("_Tools"){ Group = siteGroup, Text = "Site Explorer", ImageSource = null, Command = ShowSiteExplorerCommand});
                menuService.RegisterMenu(new MenuItemNode("_Tools") { Group = siteGroup, Text = "Locations", ImageSource = null, Command = ShowLocationsCommand });
                menuService.RegisterMenu(new MenuItemNode("_Tools") { Group = siteGroup, Text = "Sweeps", ImageSource = null, Command = ShowSweepsCommand });

                //Project menus
                menuService.RegisterMenu(new MenuItemNode("_File") { Group = projectGroup, Text = "New Site", ImageSource = null, Command = NewProjectCommand, SortIndex = 10 });
                menuService.RegisterMenu(new MenuItemNode("_File") { Group = projectGroup, Text = "Open Site", ImageSource = null, Command = OpenProjectCommand, SortIndex = 20});
                menuService.RegisterMenu(new MenuItemNode("_File") { Group = projectGroup, Text = "Recent Projects", ImageSource = null, Command = null});
                menuService.RegisterMenu(new MenuItemNode("_File") { Group = projectGroup, Text = "Close Site", ImageSource = null, Command = CloseProjectCommand});
            }
        }

        /// <summary>
        /// Refreshes command states first and then adds the views; the site argument is unused,
        /// since the data comes from siteProject.CurrentSite.
        /// </summary>
        private void OnSiteLoaded(Site site)
        {
            CommandEnableChange();
            LoadViews();
        }

        /// <summary>
        /// Same order as on load: command states are refreshed, then the views leave the region.
        /// </summary>
        private void OnSiteClosed(Site site)
        {
            CommandEnableChange();
            RemoveViews();
        }

        private void LoadViews()
        {
            // The region is looked up by name on each call, so "MainRegion" must be registered
            // before the first site loads.
            var region = regionManager.Regions["MainRegion"];   

            // Reassigned on every load, so reopening a site rebinds the reused explorer view to
            // the new site.
            explorer.DataContext = siteProject.CurrentSite;
            region.Add(explorer);
            region.Add(locations);
            region.Add(sweeps);

            submitErrorInteractionRequest = new InteractionRequest<Notification>();
            submitErrorInteractionRequest.Raise(new Notification {Content = "test1", Title = "Error submitting the questionnaire"},
                se =>
                    {
                    });
        }

        private void RemoveViews()
        {
            // Removes the same instances LoadViews added; the fields keep them alive for the next
            // load.
            var region = regionManager.Regions["MainRegion"];
            region.Remove(explorer);
            region.Remove(locations);
            region.Remove(sweeps);
        }

        /// <summary>
        /// WPF re-queries CanExecute only when this is raised. Each load or close therefore
        /// refreshes whether the site menu items are enabled.
        /// </summary>
        private void CommandEnableChange()
        {
            // Without a menu service no commands were made (see RegisterMenuCommands).
            if (CloseProjectCommand == null) { return; }
            ((DelegateCommand)CloseProjectCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)NewProjectCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)OpenProjectCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ShowSiteExplorerCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ShowLocationsCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)ShowSweepsCommand).RaiseCanExecuteChanged();
        }

        #endregion Menu


        #region Project Commands

        /// <summary>
        /// Proposes a folder and an unused name, shows the dialog, and on OK asks the service to
        /// create the site at location plus name; a failure is shown as a warning instead of
        /// propagating.
        /// </summary>
        private void NewProject()
        {
            //we want to create a default path and description for the user to modify
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\SpectrumPC";
            // The dialog accepts only an existing location, so the default one is made here.
            System.IO.Directory.CreateDirectory(path);

            //defaultName
            int siteNumber = 0;
            while (System.IO.Directory.Exists(path + "\\Site" + ++siteNumber)) ;
            // The pre-increment means the first candidate is Site1. If Site1 and Site2 already
            // exist under the default folder, the loop stops at 3 and the name is Site3.
            string defaultName = "Site" + siteNumber;

            var newProject = Container.Resolve<NewProjectView>();
            // Defaults are set before ShowDialog so the dialog opens pre-filled and its validation
            // sees them at once.
            newProject.ViewModel.LocationPath = path;
            newProject.ViewModel.ProjectName = defaultName;

            // ShowDialog returns a nullable bool; GetValueOrDefault treats a null result the same
            // as false.
            var result = newProject.ShowDialog();
            //if cancel dont create the site
            if (result.GetValueOrDefault())
            {
                //create site in its own folder under the chosen location
                try
                {
                    // The values are read back from the view model because the user may have
                    // edited them; with the defaults this gives the SpectrumPC folder combined
                    // with Site3.
                    siteProject.CreateSiteCommand.Execute(System.IO.Path.Combine(newProject.ViewModel.LocationPath, newProject.ViewModel.ProjectName));
                }
                catch (Exception ex)
                {
                    // Only the message is shown, the site is not created, and the method returns
                    // normally.
                    dialogService.ShowException(ex.Message, DialogImage.Warning);
                }
            }
        }

        private void OpenProject()
        {
            // The filter uses the description|pattern form, with the extension taken from Site.
            string file = dialogService.OpenFileDialog("Site Projects|*" + Site.Extension);
            // A cancelled dialog returns no file and nothing is opened.
            if (!string.IsNullOrEmpty(file))
            {
                try
                {
                    siteProject.OpenSiteCommand.Execute(file);
                }
                catch (Exception ex)
                {
                    // Open failures are reported the same way as create failures.
                    dialogService.ShowException(ex.Message, DialogImage.Warning);
                }
            }
        }

        /// <summary>
        /// Close Site is enabled exactly when the service's command allows it, but WPF reads this
        /// again only after CommandEnableChange raises the event.
        /// </summary>
        private bool CanCloseProject()
        {
            return siteProject.CloseSiteCommand.CanExecute(null);
        }

        private void CloseProject()
        {
            // The views are not removed here; that happens only in OnSiteClosed.
            siteProject.CloseSiteCommand.Execute(null);
        }

        #endregion Project Commands

        InteractionRequest<Notification> submitErrorInteractionRequest; 
    }
}
