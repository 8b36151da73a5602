/*
 * Loads signal files named in file-open events and shows each loaded collection in its own view in
 * the main region. The constructor subscribes to FileOpenEvent and, when a file menu is present,
 * registers two extension filters with it. OnFileOpen splits the file names by extension, loads
 * the XML-extension files first and then the other format, and reports each failure back on the
 * event args. Each view is hooked on creation so that closing it unhooks it and removes it from
 * the region.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Unity;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Signals.Views;
using VALRADOR.Data;
using VALRADOR.Data.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace MitaLor.SpectrumPC.Signals.Controllers
{
    public class SignalListController : ISignalListController
    {
        private const string XmlExtension = ".sigx";
        private const string CsvExtension = ".signals";

        private IUnityContainer container;
        private IRegionManager regionManager;
        private IEventAggregator events;
        private IFileMenu fileMenu;

        /// <summary>
        /// The file menu is optional, so extension registration is skipped when it is null, but the
        /// open-event subscription always happens.
        /// </summary>
        public SignalListController(IUnityContainer container, IRegionManager regionManager, IEventAggregator eventAggregator, [OptionalDependency]IFileMenu fileMenu)
        {
            this.container = container;
            this.regionManager = regionManager;
            this.events = eventAggregator;
            this.fileMenu = fileMenu;

            //listen for Open File Events
            events.GetEvent<FileOpenEvent>().Subscribe(OnFileOpen);

            //register our file extension to be opened with our file menu
            if (fileMenu != null)
            {
                fileMenu.RegisterFileExtension(new FileExtensionFilter("OSCOR Signals", CsvExtension));
                fileMenu.RegisterFileExtension(new FileExtensionFilter("Signals", SignalsModule.SignalFileExtension));
            }
        }

        private void OnFileOpen(FileOpenEventArgs args)
        {
            // Extensions are compared ignoring case, so "a.SIGX" counts as XML. Names matching
            // neither constant are ignored. Both queries are deferred and run when their loops
            // start.
            var xmlFiles = args.FileNames
                .Where(x => XmlExtension.Equals(Path.GetExtension(x), StringComparison.OrdinalIgnoreCase));
            var csvFiles = args.FileNames
                .Where(x => CsvExtension.Equals(Path.GetExtension(x), StringComparison.OrdinalIgnoreCase));

            bool errEncountered = false;
            // Every library message is logged. The error flag is set only when
            // EventLogger.DebugLevel is at least the message level: with DebugLevel 2, a level-1
            // message sets it and a level-3 message does not.
            VALRADOR.Data.IO.SignalFile.SignalLogDel msgDel = (msg, errLvl) =>
            {
                if (EventLogger.DebugLevel >= errLvl)
                {
                    errEncountered = true;
                }
                EventLogger.LogMessage(msg, errLvl);
            };

            LinkedList<SignalCollection> sigLists = new LinkedList<SignalCollection>();
            foreach (var fileName in xmlFiles)
            {
                try
                {
                    // The log delegate is installed before each load so that messages raised while
                    // reading that file pass through msgDel.
                    VALRADOR.Data.IO.SignalFile.SetLogDel(msgDel);
                    sigLists.AddLast(VALRADOR.Data.IO.SignalFile.LoadXML(fileName));
                }
                catch (Exception ex)
                {
                    // Exceptions are logged directly at level 3 rather than through msgDel, so
                    // they do not set errEncountered; they are reported via args.AddError instead.
                    MitaLor.SpectrumPC.Infrastructure.Interfaces.EventLogger.LogMessage("Error reading file \"" + fileName + "\"" + Environment.NewLine + ex.ToString(), 3);
                    args.AddError(new MitaLor.SpectrumPC.Infrastructure.Events.FileNoticationMessage(fileName, "The file format may be invalid or corrupted"));
                }
            }
            foreach (var fileName in csvFiles)
            {
                try
                {
                    VALRADOR.Data.IO.SignalFile.SetLogDel(msgDel);
                    sigLists.AddLast(VALRADOR.Data.IO.SignalFile.LoadO2(fileName));
                }
                catch (Exception ex)
                {
                    MitaLor.SpectrumPC.Infrastructure.Interfaces.EventLogger.LogMessage("Error reading file \"" + fileName + "\"" + Environment.NewLine + ex.ToString(), 3);
                    args.AddError(new MitaLor.SpectrumPC.Infrastructure.Events.FileNoticationMessage(fileName, "The file format may be invalid or corrupted"));
                }
            }

            // The box appears at most once per event, after all files have been tried.
            if (errEncountered)
            {
                MessageBox.Show("An error was encountered while loading the signal list. Please send the following file to VALRADOR for assistance with this issue:" + Environment.NewLine + EventLogger.LogFile);
            }

            if (sigLists.Any())
            {
                // Views open in load order: all XML-extension files, then the others, whatever
                // their order in args.
                foreach (var list in sigLists)
                {
                    OpenSignalList(list);
                }
            }
        }

        public void OpenSignalList(SignalCollection list)
        {
            var resolveView = container.Resolve<SignalListView>();
            // Hooking Closed here is what lets the view be removed from the region later.
            resolveView.Closed += OnSignalListViewClosed;
            resolveView.ViewModel.Signals = list;
            regionManager.Regions["MainRegion"].Add(resolveView);
        }

        private void OnSignalListViewClosed(object sender, EventArgs e)
        {
            // The sender must be a SignalListView; unhooking releases the view's reference to this
            // controller.
            var view = sender as SignalListView;
            view.Closed -= OnSignalListViewClosed;
            regionManager.Regions["MainRegion"].Remove(view);
        }
    }
}
