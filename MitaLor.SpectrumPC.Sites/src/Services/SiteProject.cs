/*
 * Holds at most one open site and offers commands to create, open, close and save it, for the UI
 * to bind to. Create and Open replace CurrentSite, refresh the enabled state of every command and
 * then publish SiteLoadedEvent. Close clears CurrentSite first, refreshes the commands and then
 * publishes SiteClosedEvent with the site that was open. Create and Open are enabled only while no
 * site is open, and Close and Save only while one is.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using VALRADOR.Data;
using MitaLor.SpectrumPC.Infrastructure.Events;
using Unity;
using Microsoft.Practices.Prism.Commands;

namespace MitaLor.SpectrumPC.Sites.Services
{
    public class SiteProject : ISiteProject
    {
        /// <summary>
        /// Other modules learn about site loads and closes through the events published here.
        /// </summary>
        IEventAggregator eventAggregator;

        public Site           CurrentSite                     { get; private set; }
        public bool           HasSite                         { get { return CurrentSite != null; } }
        public ICommand       CreateSiteCommand               { get; private set; }
        public ICommand       OpenSiteCommand                 { get; private set; }
        public ICommand       CloseSiteCommand                { get; private set; }
        public ICommand       SaveSiteCommand                 { get; private set; }
        public SiteProject(IUnityContainer container, IEventAggregator eventAggregator)
        {
            CurrentSite     = null;
            this.eventAggregator = eventAggregator;

            // Create takes the new site's folder (location and name), Open the .site file path,
            // as the command parameter.
            CreateSiteCommand   = new DelegateCommand<string>(Create, CanCreate );
            OpenSiteCommand     = new DelegateCommand<string>(Open, CanOpen );
            CloseSiteCommand    = new DelegateCommand(Close, CanClose);
            SaveSiteCommand     = new DelegateCommand(Save, CanSave);
        }
        public void Create(string projectFolder)
        {
            // CurrentSite is set before the commands are refreshed, so their CanExecute checks see
            // the new site.
            CurrentSite = Site.Create(projectFolder);
            CommandEnableChange();
            eventAggregator.GetEvent<SiteLoadedEvent>().Publish(CurrentSite);
        }
        public void Open(string filename)
        {
            // This check runs before any Site is built, so a missing path raises
            // FileNotFoundException and leaves the current state untouched.
            if (!File.Exists(filename))
                throw new FileNotFoundException();
            try
            {
                // If the Site constructor throws, the exception passes to the caller and
                // CurrentSite, the commands and subscribers are not touched.
                CurrentSite = new Site(filename);
            }
            catch { throw; }
            CommandEnableChange();
            eventAggregator.GetEvent<SiteLoadedEvent>().Publish(CurrentSite);
        }
        public void Close()
        {
            // The site is kept here so SiteClosedEvent subscribers still receive it after
            // CurrentSite is cleared; with no site open, null is published.
            Site closing_site = CurrentSite;
            CurrentSite = null;
            CommandEnableChange();
            eventAggregator.GetEvent<SiteClosedEvent>().Publish(closing_site);
        }
        public void Save()
        {
            // This needs an open site; through SaveSiteCommand it runs only while HasSite is true.
            CurrentSite.Save();
        }

        /// <summary>
        /// Each load or close changes what all four commands allow, so all of them are re-queried.
        /// </summary>
        private void CommandEnableChange()
        {
            ((DelegateCommand<string>)CreateSiteCommand).RaiseCanExecuteChanged();
            ((DelegateCommand<string>)OpenSiteCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)CloseSiteCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)SaveSiteCommand).RaiseCanExecuteChanged();
        }

        private bool CanCreate(string projectFolder)
        {
            return !HasSite;
        }
        private bool CanOpen(string filename)
        {
            // The path must also exist, so a null or missing path keeps Open disabled even when no
            // site is open.
            return !HasSite && File.Exists(filename);
        }
        private bool CanClose()
        {
            return HasSite;
        }
        private bool CanSave()
        {
            return HasSite;
        }

    }
}
