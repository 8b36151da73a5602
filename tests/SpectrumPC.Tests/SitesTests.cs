/*
 * Tests site projects: creating and loading a site file, the create, close and open commands of
 * the project service and the events they publish, and the field checks of the New Site dialog's
 * view model. Each test works inside a fresh folder that Dispose deletes. SiteProject is driven
 * only through its commands, and a fresh EventAggregator whose subscribers record each loaded and
 * closed Site.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Practices.Prism.Events;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Sites.Services;
using MitaLor.SpectrumPC.Sites.Views;
using VALRADOR.Data;
using Xunit;

namespace SpectrumPC.Tests
{
  /// <summary>
  /// Site projects (003 Site, 010 SiteProject and the New Site dialog's rules).
  /// </summary>
  public class SitesTests : IDisposable
  {
    private readonly string dir = TestFiles.NewFolder();

    public void Dispose()
    {
      Directory.Delete(dir, true);
    }

    [Fact]
    public void Site_Create_RefusesAnExistingSite()
    {
      string folder = Path.Combine(dir, "Site1");
      Site.Create(folder);
      // A second Create on a folder that already holds a site throws.
      Assert.Throws<IOException>(() => Site.Create(folder));
    }

    /// <summary>
    /// Text that is not XML fails as XmlException, and a missing file as FileNotFoundException. A
    /// root other than Site, a Version other than 1 or an empty Name fail as InvalidDataException.
    /// </summary>
    [Theory]
    [InlineData("not xml", typeof(XmlException))]
    [InlineData("<Signals Product=\"SpectrumPC\" Version=\"1\"><Name>A</Name></Signals>", typeof(InvalidDataException))]
    [InlineData("<Site Product=\"SpectrumPC\" Version=\"2\"><Name>A</Name></Site>", typeof(InvalidDataException))]
    [InlineData("<Site Product=\"SpectrumPC\" Version=\"1\"><Name></Name></Site>", typeof(InvalidDataException))]
    [InlineData(null, typeof(FileNotFoundException))]
    public void Site_Load_RejectsFilesThatAreNoSite(string content, Type error)
    {
      string file = Path.Combine(dir, "bad.site");
      // Null content writes no file, which gives the missing-file case.
      if (content != null)
        File.WriteAllText(file, content);
      Assert.Throws(error, () => new Site(file));
    }

    /// <summary>
    /// New Site, Close Site and Open Site as the site controller runs them through the project service.
    /// </summary>
    [Fact]
    public void SiteProject_CreateCloseOpen_PublishSiteEvents()
    {
      EventAggregator events = new EventAggregator();
      Site loaded = null, closed = null;
      Action<Site> onLoaded = s => loaded = s;
      Action<Site> onClosed = s => closed = s;
      events.GetEvent<SiteLoadedEvent>().Subscribe(onLoaded);
      events.GetEvent<SiteClosedEvent>().Subscribe(onClosed);
      SiteProject project = new SiteProject(null, events);
      Assert.False(project.CloseSiteCommand.CanExecute(null));
      // Every command is re-queried on each load and close, so the menu follows.
      int saveChanged = 0, createChanged = 0, openChanged = 0;
      project.SaveSiteCommand.CanExecuteChanged += (s, e) => saveChanged++;
      project.CreateSiteCommand.CanExecuteChanged += (s, e) => createChanged++;
      project.OpenSiteCommand.CanExecuteChanged += (s, e) => openChanged++;

      // New Site: the folder is the chosen location plus the project name.
      project.CreateSiteCommand.Execute(Path.Combine(dir, "North"));
      Assert.Same(project.CurrentSite, loaded);
      // The site file takes the folder's last name, so it is North.site inside North.
      Assert.Equal(Path.Combine(dir, "North", "North.site"), loaded.FileName);
      Assert.True(project.CloseSiteCommand.CanExecute(null));
      // While a site is open, New Site is disabled, even for another folder.
      Assert.False(project.CreateSiteCommand.CanExecute(Path.Combine(dir, "South")));
      // Save was re-queried once, on the load.
      Assert.Equal(1, saveChanged);

      project.CloseSiteCommand.Execute(null);
      Assert.Same(loaded, closed);
      Assert.False(project.HasSite);
      Assert.False(project.CloseSiteCommand.CanExecute(null));
      // Create and Open were re-queried twice each, once on the load and once on the close.
      Assert.Equal(new[] { 2, 2 }, new[] { createChanged, openChanged });

      // Clearing loaded shows that the next checks come from a new SiteLoadedEvent.
      loaded = null;
      // Reopening by the closed site's file name reads the name North back from disk.
      project.OpenSiteCommand.Execute(closed.FileName);
      Assert.Equal("North", loaded.Name);
      Assert.Same(project.CurrentSite, loaded);
    }

    [Fact]
    public void SiteProject_Open_MissingFileThrowsAndKeepsNoSite()
    {
      SiteProject project = new SiteProject(null, new EventAggregator());
      Assert.Throws<FileNotFoundException>(() => project.OpenSiteCommand.Execute(Path.Combine(dir, "none.site")));
      // A failed open leaves the project without a site.
      Assert.False(project.HasSite);
    }

    /// <summary>
    /// An empty name marks ProjectName, and a location that does not exist marks LocationPath. A
    /// name with an existing folder marks nothing.
    /// </summary>
    [Theory]
    [InlineData("", true, "ProjectName")]
    [InlineData("Site1", false, "LocationPath")]
    [InlineData("Site1", true, null)]
    public void NewProjectViewModel_ValidatesNameAndLocation(string name, bool locationExists, string invalid)
    {
      NewProjectViewModel vm = new NewProjectViewModel();
      vm.ProjectName = name;
      vm.LocationPath = locationExists ? dir : Path.Combine(dir, "missing");

      // The indexer returns an empty string for a valid field and other text for an invalid one.
      // Error is empty only when both fields are valid.
      Assert.Equal(invalid == "ProjectName", vm["ProjectName"] != string.Empty);
      Assert.Equal(invalid == "LocationPath", vm["LocationPath"] != string.Empty);
      Assert.Equal(invalid == null, vm.Error == string.Empty);
    }
  }
}
