/*
 * Loads signal lists from files written into a per-test folder, in a comma-separated format and in
 * an XML format, and checks values, file order, skipped bad entries and thrown errors. SignalFile
 * reports problems through a static log delegate. The constructor points that delegate at this
 * instance's list, and Dispose clears it before deleting the folder. Every load goes through Load,
 * which picks the reader by extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VALRADOR.Data;
using VALRADOR.Data.IO;
using Xunit;

namespace SpectrumPC.Tests
{
  /// <summary>
  /// Signal lists (009) as SignalListController loads them: SignalFile.LoadO2 for .signals and
  /// SignalFile.LoadXML for .sigx, with problems reported through the log delegate.
  /// </summary>
  public class SignalsTests : IDisposable
  {
    readonly string folder = TestFiles.NewFolder();
    readonly List<KeyValuePair<string, int>> logged = new List<KeyValuePair<string, int>>();

    public SignalsTests()
    {
      // The delegate is static, so it must capture this instance's list for each test to see only
      // its own messages.
      SignalFile.SetLogDel((msg, errLvl) => logged.Add(new KeyValuePair<string, int>(msg, errLvl)));
    }

    public void Dispose()
    {
      // Clearing it stops later loads from writing into this finished instance's list.
      SignalFile.SetLogDel(null);
      Directory.Delete(folder, true);
    }

    SignalCollection Load(string extension, string content)
    {
      string file = Path.Combine(folder, "list" + extension);
      File.WriteAllText(file, content);
      // Any extension other than .sigx goes to LoadO2.
      return extension == ".sigx" ? SignalFile.LoadXML(file) : SignalFile.LoadO2(file);
    }

    [Fact]
    public void LoadO2_ReadsSignalsInFileOrder()
    {
      // A header line, CRLF line ends, a blank line and spaces around 12500 are all accepted, and
      // only the two data rows become signals.
      SignalCollection signals = Load(".signals", "Frequency,Bandwidth,Amplitude\r\n100.5E6,25000,-71.5\r\n\r\n433920000, 12500 ,-90\r\n");

      Assert.Equal(2, signals.Count);
      Assert.Equal(100.5E6, signals[0].Frequency);
      Assert.Equal(25000, signals[0].Bandwidth);
      Assert.Equal(-71.5, signals[0].Amplitude);
      Assert.Equal(433920000, signals[1].Frequency);
      Assert.Equal(12500, signals[1].Bandwidth);
      Assert.Empty(logged);
    }

    [Fact]
    public void LoadXML_ReadsSignalsInFileOrder()
    {
      SignalCollection signals = Load(".sigx", "<Signals><Signal Frequency=\"100.5E6\" Bandwidth=\"25000\" Amplitude=\"-71.5\"/>" +
        "<Signal Frequency=\"433920000\" Bandwidth=\"12500\" Amplitude=\"-90\"/></Signals>");

      Assert.Equal(2, signals.Count);
      Assert.Equal(100.5E6, signals[0].Frequency);
      Assert.Equal(25000, signals[0].Bandwidth);
      Assert.Equal(-71.5, signals[0].Amplitude);
      Assert.Equal(433920000, signals[1].Frequency);
      Assert.Equal(-90, signals[1].Amplitude);
      Assert.Empty(logged);
    }

    /// <summary>
    /// Each case has two bad entries around the good 2E6 one: a non-number, a missing amplitude, or
    /// values such as 1e999 that lie outside the double range.
    /// </summary>
    [Theory]
    [InlineData(".signals", "Frequency,Bandwidth,Amplitude\n1E6,abc,-80\n2E6,1000,-70\n3E6,1000\n")]
    [InlineData(".signals", "Frequency,Bandwidth,Amplitude\n1e999,1,2\n2E6,1000,-70\n3E6,1000,-1e999\n")]
    [InlineData(".sigx", "<Signals><Signal Frequency=\"1E6\" Bandwidth=\"abc\" Amplitude=\"-80\"/><Signal Frequency=\"2E6\" Bandwidth=\"1000\" Amplitude=\"-70\"/><Signal Frequency=\"3E6\" Bandwidth=\"1000\"/></Signals>")]
    public void BadEntry_IsLoggedAsErrorAndSkipped(string extension, string content)
    {
      SignalCollection signals = Load(extension, content);

      // The controller shows its message box for a level at or under the debug level (default 0).
      Assert.Equal(2E6, Assert.Single(signals).Frequency);
      Assert.Equal(2, logged.Count);
      Assert.All(logged, x => Assert.Equal(0, x.Value));
    }

    /// <summary>
    /// An empty file, data with no header line, an XML root other than Signals and unfinished XML
    /// all end in FormatException, including the malformed XML.
    /// </summary>
    [Theory]
    [InlineData(".signals", "")]
    [InlineData(".signals", "1E6,1000,-80\n")]
    [InlineData(".sigx", "<Trace/>")]
    [InlineData(".sigx", "<Signals><Signal>")]
    public void UnreadableFile_Throws(string extension, string content)
    {
      Assert.Throws<FormatException>(() => Load(extension, content));
    }

    [Fact]
    public void MissingFile_Throws()
    {
      string file = Path.Combine(folder, "none");
      Assert.Throws<FileNotFoundException>(() => SignalFile.LoadO2(file + ".signals"));
      Assert.Throws<FileNotFoundException>(() => SignalFile.LoadXML(file + ".sigx"));
    }
  }
}
