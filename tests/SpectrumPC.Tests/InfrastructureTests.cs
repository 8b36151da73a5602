/*
 * Checks the span model behind graph zooming and panning, the static event logger and the File
 * menu plumbing. GraphSpan tests set limits and check that every set, zoom and pan call keeps the
 * span inside them and raises SpanChanged only on a real change. EventLogger tests write into a
 * per-instance folder that Dispose deletes after stopping the shared static logger. FileMenuTests
 * use the global ServiceLocator, so the class sits in the "ServiceLocator" collection, whose tests
 * xUnit runs one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.UnityExtensions;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Menu.MainMenu;
using Unity;
using Xunit;

namespace SpectrumPC.Tests
{
  /// <summary>
  /// GraphSpan (007): the span the graphs zoom and pan, kept inside its limits.
  /// </summary>
  public class GraphSpanTests
  {
    /// <summary>
    /// Limits are 0..100 with widths 1..200. A span that spills over an edge slides back with its
    /// width kept: centre 10 width 40 is -10..30 and becomes 0..40 around 20, and centre 95 width
    /// 20 becomes 80..100. A width past the 100 range gives the whole range around 50, and 0.5 is
    /// raised to 1 around 30.
    /// </summary>
    [Theory]
    [InlineData(10, 40, 20, 40)]    // slides back inside 0..100 without changing the width
    [InlineData(95, 20, 90, 20)]
    [InlineData(30, 150, 50, 100)]  // wider than the limits: the whole range, centred
    [InlineData(30, 300, 50, 100)]  // wider than MaxWidth too
    [InlineData(30, 0.5, 30, 1)]    // narrower than MinWidth
    public void SetCenterWidth_IsClampedToTheLimits(double center, double width, double expectedCenter, double expectedWidth)
    {
      GraphSpan span = new GraphSpan();
      // A maximum width of 200, wider than the 100-wide range, is accepted here.
      span.SetLimits(0, 100, 1, 200);
      span.SetCenterWidth(center, width);
      Assert.Equal(expectedCenter, span.Center, 9);
      Assert.Equal(expectedWidth, span.Width, 9);
      Assert.True(span.Start >= span.Min && span.Stop <= span.Max);
    }

    [Fact]
    public void SetCenterWidth_NegativeWidth_IsRejectedAndLeavesTheSpan()
    {
      GraphSpan span = new GraphSpan();
      span.SetCenterWidth(50, 10);
      Assert.Throws<ArgumentException>(() => span.SetCenterWidth(50, -10));
      // The rejected call must leave the earlier width of 10 in place.
      Assert.Equal(10, span.Width);
    }

    [Fact]
    public void InvalidArguments_Throw()
    {
      GraphSpan span = new GraphSpan();
      // Each of these is rejected: start 3 after stop 1, a NaN or infinite centre, a zoom factor
      // of 0.5, a minimum width of 200 that cannot fit in 0..100, and a reversed 100..0 range.
      Assert.Throws<ArgumentOutOfRangeException>(() => span.SetStartStop(3, 1));
      Assert.Throws<ArgumentException>(() => span.SetCenterWidth(double.NaN, 1));
      Assert.Throws<ArgumentException>(() => span.SetCenterWidth(double.PositiveInfinity, 1));
      Assert.Throws<ArgumentException>(() => span.ZoomIn(0, 0.5));
      Assert.Throws<ArgumentException>(() => span.SetLimits(0, 100, 200, 300));
      Assert.Throws<ArgumentException>(() => span.SetLimits(100, 0, 1, 2));
    }

    [Fact]
    public void ZoomAndPan_KeepTheSpanInsideTheLimits_AndRaiseSpanChanged()
    {
      GraphSpan span = new GraphSpan();
      span.SetLimits(0, 100, 0, 100);
      span.SetStartStop(0, 100);
      int changes = 0;
      // Subscribing after setup keeps the SetLimits and SetStartStop calls out of the count.
      span.SpanChanged += (s, e) => changes++;

      // The 100 width halves to 50, so 10 ± 25 is -15..35, shifted up by 15 to 0..50.
      span.ZoomIn(10);            // width 50 around 10, slid to 25
      Assert.Equal(0, span.Start);
      Assert.Equal(50, span.Stop);
      // 0..50 moved by 60 would be 60..110, so it is clamped to 50..100 with the width kept.
      span.MoveRight(60);         // stops at the upper limit
      Assert.Equal(100, span.Stop);
      // A factor of 4 asks for width 200, but the range is only 100.
      span.ZoomOut(75, 4);        // capped at the whole range
      Assert.Equal(0, span.Start);
      Assert.Equal(100, span.Stop);
      span.SetCenterWidth(50, 100); // the same span again: no event
      // Three changes: the zoom in, the move and the zoom out.
      Assert.Equal(3, changes);
    }
  }

  /// <summary>
  /// EventLogger (007) through TextLogger (003), as App.OnStartup and OnExit use it.
  /// </summary>
  public class EventLoggerTests : IDisposable
  {
    readonly string folder = TestFiles.NewFolder();

    public void Dispose()
    {
      // The logger is static, so it is stopped here as well, in case a test failed before its own
      // StopLogger.
      EventLogger.StopLogger();
      Directory.Delete(folder, true);
    }

    [Fact]
    public void StartLogger_CreatesTheFolderAndLog_AndWritesMessagesAtOrBelowTheLevel()
    {
      // An absolute manufacturer folder replaces LocalApplicationData in Path.Combine.
      EventLogger.StartLogger(2, folder, "Product", "log.txt");
      // With level 2, messages at levels 1 and 2 are written and level 3 is dropped. After
      // StopLogger, even a level 1 message writes nothing.
      EventLogger.LogMessage("level one", 1);
      EventLogger.LogMessage("level two", 2);
      EventLogger.LogMessage("level three", 3);
      EventLogger.StopLogger();
      EventLogger.LogMessage("after stop", 1);

      string log = Path.Combine(folder, "Product", "log.txt");
      Assert.Equal(log, EventLogger.LogFile);
      string[] lines = File.ReadAllLines(log);
      Assert.Equal(2, lines.Length);
      Assert.EndsWith("level one", lines[0]);
      Assert.EndsWith("level two", lines[1]);
    }

    [Fact]
    public void StartLogger_FolderCannotBeCreated_ThrowsIOExceptionNamingIt_AndStopLoggerDoesNotThrow()
    {
      // A plain file sits where a folder is needed, so the product folder beneath it cannot be
      // created.
      string blocker = Path.Combine(folder, "file");
      File.WriteAllText(blocker, "");

      IOException e = Assert.Throws<IOException>(() => EventLogger.StartLogger(1, blocker, "Product", "log.txt"));
      Assert.Contains("\"" + Path.Combine(blocker, "Product") + "\"", e.Message);
      // StopLogger must not throw after a failed start, nor when it is called twice.
      EventLogger.StopLogger();
      EventLogger.StopLogger();
    }

    [Fact]
    public void StartLogger_LogCannotBeOpened_TriesNumberedNames_ThenThrowsIOExceptionNamingTheFolder()
    {
      // A folder in the place of the log file: TextLogger cannot open it, so the next name is used.
      string product = Path.Combine(folder, "Product");
      Directory.CreateDirectory(Path.Combine(product, "log.txt"));
      EventLogger.StartLogger(1, folder, "Product", "log.txt");
      // The number goes before the extension.
      Assert.Equal(Path.Combine(product, "log1.txt"), EventLogger.LogFile);
      EventLogger.StopLogger();
      // log1.txt is deleted so that a folder of that name can replace it in the loop below.
      File.Delete(EventLogger.LogFile);
      // With log.txt and log1.txt through log1023.txt all folders, StartLogger must fail, so it
      // tries no numbered name past log1023.txt.
      for (int i = 1; i < 1024; i++) { Directory.CreateDirectory(Path.Combine(product, "log" + i + ".txt")); }

      IOException e = Assert.Throws<IOException>(() => EventLogger.StartLogger(1, folder, "Product", "log.txt"));
      Assert.StartsWith("Failed to create log file.", e.Message);
      Assert.Contains("\"" + Path.Combine(folder, "Product") + "\"", e.Message);
      EventLogger.StopLogger();
    }
  }

  /// <summary>
  /// The File menu (008) with the event aggregator and composite commands of the Prism stand-in, as
  /// FileCommands, the module controllers and PrintMenuCommand use them.
  /// </summary>
  [Collection("ServiceLocator")]
  public class FileMenuTests
  {
    [Fact]
    public void FileOpenEvent_ErrorsAddedBySubscribers_AreReadAfterPublish()
    {
      IEventAggregator ea = new EventAggregator();
      List<string> seen = new List<string>();
      // Every subscriber gets the same args object, so the errors they add stay on it for the
      // publisher.
      ea.GetEvent<FileOpenEvent>().Subscribe(args =>
      {
        seen.AddRange(args.FileNames);
        args.AddError(new FileNoticationMessage("a.peak", "bad peak"));
      });
      ea.GetEvent<FileOpenEvent>().Subscribe(args => args.AddError(new FileNoticationMessage("b.wfl", "bad wfl")));

      FileOpenEventArgs published = new FileOpenEventArgs(new string[] { "a.peak", "b.wfl" });
      // Publish runs both subscribers before it returns, in subscription order, as the order of
      // Errors shows.
      ea.GetEvent<FileOpenEvent>().Publish(published);

      Assert.Equal(new string[] { "a.peak", "b.wfl" }, seen);
      Assert.Equal(new string[] { "a.peak:bad peak", "b.wfl:bad wfl" }, published.Errors.Select(x => x.File + ":" + x.Error));
      // Args for no files start with an empty Errors list, not null.
      Assert.Empty(new FileOpenEventArgs(new string[0]).Errors);
    }

    [Fact]
    public void PrintCommand_RunsOnlyTheActiveViewsCommand()
    {
      IFileMenu menu = new FileMenu();
      int first = 0, second = 0;
      DelegateCommand firstPrint = new DelegateCommand(() => first++) { IsActive = true };
      DelegateCommand secondPrint = new DelegateCommand(() => second++) { IsActive = false };
      int changed = 0;
      EventHandler onChanged = (s, e) => changed++;
      menu.PrintCommand.RegisterCommand(firstPrint);
      menu.PrintCommand.RegisterCommand(secondPrint);
      menu.PrintCommand.CanExecuteChanged += onChanged;
      try
      {
        Assert.True(menu.PrintCommand.CanExecute(null));
        menu.PrintCommand.Execute(null);

        firstPrint.IsActive = false;
        secondPrint.IsActive = true;
        // Changing IsActive on a registered command raises CanExecuteChanged on the composite, so
        // a bound menu item can update.
        Assert.True(changed > 0);
        menu.PrintCommand.Execute(null);
        Assert.Equal(1, first);
        Assert.Equal(1, second);

        secondPrint.IsActive = false;
        // With no active command left, the composite cannot execute.
        Assert.False(menu.PrintCommand.CanExecute(null));
      }
      finally
      {
        // The handler and both commands are removed in finally, so nothing from this test stays on
        // PrintCommand even when an assertion fails.
        menu.PrintCommand.CanExecuteChanged -= onChanged;
        menu.PrintCommand.UnregisterCommand(firstPrint);
        menu.PrintCommand.UnregisterCommand(secondPrint);
      }
    }

    [Fact]
    public void QuickStart_PublishesTheGuideShippedBesideTheProgram()
    {
      UnityContainer container = new UnityContainer();
      IEventAggregator ea = new EventAggregator();
      container.RegisterInstance<IEventAggregator>(ea);
      // The test aggregator is reached only through this container, so the event caught below
      // shows that the command looks up its aggregator through the global ServiceLocator.
      ServiceLocator.SetLocatorProvider(() => new UnityServiceLocatorAdapter(container));
      List<string> opened = new List<string>();
      ea.GetEvent<FileOpenEvent>().Subscribe(args => opened.AddRange(args.FileNames));

      // FileCommands is internal to the Menu assembly; the Help menu binds QuickStartCommand.
      Type fileCommands = typeof(FileMenu).Assembly.GetType("MitaLor.SpectrumPC.Menu.MainMenu.FileCommands");
      // QuickStartCommand is a static property, so it is read with a null target.
      DelegateCommand quickStart = (DelegateCommand)fileCommands.GetProperty("QuickStartCommand").GetValue(null);
      quickStart.Execute();

      // The guide is published from the Menu assembly's folder (a shadow copy under the test
      // runner) and ships in the help folder of the build output.
      string menuFolder = Path.GetDirectoryName(typeof(FileMenu).Assembly.Location);
      Assert.Equal(new string[] { Path.Combine(menuFolder, "help", "quickstart guide.html") }, opened);
      // CodeBase is a file URI of the build output; LocalPath turns it into a folder path.
      string outputFolder = Path.GetDirectoryName(new Uri(typeof(FileMenu).Assembly.CodeBase).LocalPath);
      Assert.True(File.Exists(Path.Combine(outputFolder, "help", "quickstart guide.html")));
    }
  }
}
