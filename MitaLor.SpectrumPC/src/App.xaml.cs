using System;
using System.Windows;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		private int debugLevel = 0;

		static App() {
			// Runs once before any element exists. It makes every element's default Language the
			// user's culture, so binding formats for numbers and dates follow regional settings
			// instead of WPF's en-US default.
			FrameworkElement.LanguageProperty.OverrideMetadata(
				typeof(FrameworkElement),
				new FrameworkPropertyMetadata(
					System.Windows.Markup.XmlLanguage.GetLanguage(
					System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
		}

		protected override void OnStartup(System.Windows.StartupEventArgs e)
		{
			// process the command line args
			processCmdLineArgs(e.Args);

            // start the logger
            string loggerAppDatafolder = "MitaLor";
            string loggerLogSubfolder = MitaLor.SpectrumPC.Properties.Resources.ProductName;
            string loggerLogFileName = "log.txt";

            // If the logger can't start, the app exits with code 1 before any module loads.
            try
            {
                MitaLor.SpectrumPC.Infrastructure.Interfaces.EventLogger.StartLogger(debugLevel, loggerAppDatafolder, loggerLogSubfolder, loggerLogFileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Shutdown(1);
                return;
            }

			// With a debugger attached these handlers stay off, so the debugger breaks on the
			// exception itself.
			if (System.Diagnostics.Debugger.IsAttached == false)
			{
				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
				this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

				System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
				// This must be called before any Windows Forms control is created; otherwise it
				// throws.
				System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
			}


			// start the main application
			base.OnStartup(e);
			var bootstrapper = new SpectrumPCBootstrapper();
			bootstrapper.Run();
		}

		protected override void OnExit(System.Windows.ExitEventArgs e)
		{
			base.OnExit(e);

			// Removing handlers that were never added, as happens under a debugger, has no effect.
			AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
			this.DispatcherUnhandledException -= App_DispatcherUnhandledException;

			System.Windows.Forms.Application.ThreadException -= Application_ThreadException;

            // NOTE: The bootstrapper run function doesn't return while the program is open.
            //       When it does return the program is exiting so we're safe to shutdown the
            //       logger here.
            MitaLor.SpectrumPC.Infrastructure.Interfaces.EventLogger.StopLogger();
		}

		/// <summary>
		/// Handles the ThreadException-events of the application.
		/// All exceptions which are not handled otherwise will appear here.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event arguments</param>
		private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			string logMessage = Environment.NewLine + "----- Application Thread Unhandled Exception -----" + Environment.NewLine + e.Exception.ToString();
            EventLogger.LogMessage(logMessage, 1);
        }

		/// <summary>
		/// Handles the DispatcherUnhandledException-event of the application.
		/// All exceptions which are not handled otherwise will appear here.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event arguments</param>
		private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			string logMessage = Environment.NewLine + "----- Application Dispatcher Unhandled Exception -----" + Environment.NewLine + e.Exception.ToString();
            EventLogger.LogMessage(logMessage, 1);
        }

        /// <summary>
        /// Handles the UnhandledException-event of the application domain
        /// All exceptions which are not handled otherwise will appear here.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">Event arguments</param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			string logMessage = Environment.NewLine + "----- Application Domain Unhandled Exception -----" + Environment.NewLine + e.ExceptionObject.ToString();
            EventLogger.LogMessage(logMessage, 1);
        }

		private void processCmdLineArgs(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "/debug")
				{

					// Pre-increment consumes the value after "/debug" so the loop doesn't reread
					// it as a flag. If the value is missing or isn't numeric, the exception is
					// swallowed and the level keeps its earlier value. With repeated flags, the
					// last valid one wins. Example: "/debug -2" clamps to 0.
					try { debugLevel = int.Parse(args[++i]); }
					catch (Exception) { /* Nothing to do here. */ }
					if (debugLevel < 0) { debugLevel = 0; }
				}
			}
		}
	}//class
}//namespace
