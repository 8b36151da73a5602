using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace VALRADOR.Data.IO
{
  /// <summary>
  /// Loads signal lists. Numbers use the invariant culture: frequency and bandwidth in Hz,
  /// amplitude in dBm.
  /// .signals (<see cref="LoadO2"/>): text, the first line "Frequency,Bandwidth,Amplitude", then one
  /// signal per line as three comma-separated numbers; empty lines are ignored.
  /// .sigx (<see cref="LoadXML"/>): a root element Signals holding one element
  /// &lt;Signal Frequency="..." Bandwidth="..." Amplitude="..."/&gt; per signal.
  /// An entry that cannot be read is reported through the log delegate at level 0 and skipped; a
  /// file that cannot be read at all throws.
  /// </summary>
  public static class SignalFile
  {
    #region Fields

    /// <summary>
    /// Level of a skipped entry: an error, logged at every debug level.
    /// </summary>
    const int EntryErrorLevel = 0;

    const string O2Header = "Frequency,Bandwidth,Amplitude";

    static SignalLogDel logDel;

    #endregion

    /// <summary>
    /// Receives the problems found while loading.
    /// </summary>
    /// <param name="msg">The message.</param>
    /// <param name="errLvl">Its level; 0 is an error, higher levels are less important.</param>
    public delegate void SignalLogDel(string msg, int errLvl);

    #region Public Methods

    /// <summary>
    /// Sets the delegate that receives the problems of the following loads.
    /// </summary>
    public static void SetLogDel(SignalLogDel del)
    {
      logDel = del;
    }

    /// <summary>
    /// Loads an XML signal list (.sigx).
    /// </summary>
    /// <param name="fileName">The full filename path.</param>
    /// <exception cref="System.IO.FileNotFoundException">The file does not exist.</exception>
    /// <exception cref="System.FormatException">The file is not an XML signal list.</exception>
    public static SignalCollection LoadXML(string fileName)
    {
      if (!File.Exists(fileName)) { throw new FileNotFoundException(null, fileName); }

      XmlDocument document = new XmlDocument();
      try
      {
        document.Load(fileName);
      }
      catch (XmlException e)
      {
        throw new FormatException(e.Message, e);
      }
      if (document.DocumentElement.Name != "Signals") { throw new FormatException(); }

      SignalCollection signals = new SignalCollection();
      int number = 0;
      foreach (XmlElement element in document.DocumentElement.GetElementsByTagName("Signal"))
      {
        number++;
        try
        {
          signals.Add(new Signal
          {
            Frequency = ParseDouble(element.GetAttribute("Frequency")),
            Bandwidth = ParseDouble(element.GetAttribute("Bandwidth")),
            Amplitude = ParseDouble(element.GetAttribute("Amplitude"))
          });
        }
        catch (FormatException)
        {
          Log("Signal " + number + " in \"" + fileName + "\" skipped: " + element.OuterXml, EntryErrorLevel);
        }
      }
      return signals;
    }

    /// <summary>
    /// Loads a signal list in the older text format (.signals).
    /// </summary>
    /// <param name="fileName">The full filename path.</param>
    /// <exception cref="System.IO.FileNotFoundException">The file does not exist.</exception>
    /// <exception cref="System.FormatException">The file does not start with the header line.</exception>
    public static SignalCollection LoadO2(string fileName)
    {
      if (!File.Exists(fileName)) { throw new FileNotFoundException(null, fileName); }

      string[] lines = File.ReadAllLines(fileName);
      if (lines.Length == 0 || lines[0].Trim() != O2Header) { throw new FormatException(); }

      SignalCollection signals = new SignalCollection();
      for (int i = 1; i < lines.Length; i++)
      {
        if (lines[i].Trim().Length == 0) continue;

        string[] values = lines[i].Split(',');
        try
        {
          if (values.Length != 3) { throw new FormatException(); }
          signals.Add(new Signal
          {
            Frequency = ParseDouble(values[0]),
            Bandwidth = ParseDouble(values[1]),
            Amplitude = ParseDouble(values[2])
          });
        }
        catch (FormatException)
        {
          Log("Line " + (i + 1) + " of \"" + fileName + "\" skipped: " + lines[i], EntryErrorLevel);
        }
      }
      return signals;
    }

    #endregion

    #region Private Methods

    static double ParseDouble(string value)
    {
      try
      {
        return Double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
      }
      catch (OverflowException e)
      {
        // An out-of-range number makes the entry unreadable, like any other bad number.
        throw new FormatException(e.Message, e);
      }
    }

    static void Log(string msg, int errLvl)
    {
      if (logDel != null) logDel(msg, errLvl);
    }

    #endregion
  }
}
