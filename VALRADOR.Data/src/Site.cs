using System.IO;
using System.Xml;

namespace VALRADOR.Data
{
  /// <summary>
  /// A site project. Each site lives in a folder named after it, which holds the project file
  /// "&lt;Name&gt;.site".
  /// </summary>
  /// <remarks>
  /// The .site file is UTF-8 XML:
  /// <code>
  /// &lt;?xml version="1.0" encoding="utf-8"?&gt;
  /// &lt;Site Product="SpectrumPC" Version="1"&gt;
  ///   &lt;Name&gt;Site1&lt;/Name&gt;
  /// &lt;/Site&gt;
  /// </code>
  /// The root element must be "Site" with the Product and Version shown; "Name" must be present
  /// and not empty.
  /// </remarks>
  public class Site
  {
    #region Fields

    /// <summary>
    /// File extension of a site project file, with the leading dot.
    /// </summary>
    public const string Extension = ".site";

    private const string ProductString = "SpectrumPC";
    private const string VersionString = "1";

    #endregion

    #region Properties

    /// <summary>
    /// Name of the site, also the name of its folder and project file.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Full path of the site's .site file.
    /// </summary>
    public string FileName { get; private set; }

    #endregion Properties

    #region ctor

    /// <summary>
    /// Loads a site from an existing .site file.
    /// </summary>
    /// <exception cref="FileNotFoundException">The file does not exist.</exception>
    /// <exception cref="XmlException">The file is not XML.</exception>
    /// <exception cref="InvalidDataException">The file is XML but not a site project.</exception>
    public Site(string fileName)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(fileName);

      XmlElement root = doc.DocumentElement;
      if (root.Name != "Site" || root.GetAttribute("Product") != ProductString)
        throw new InvalidDataException(fileName + " is not a site project file");
      if (root.GetAttribute("Version") != VersionString)
        throw new InvalidDataException(fileName + " has an unsupported site version");

      XmlNode name = root.SelectSingleNode("Name");
      if (name == null || string.IsNullOrEmpty(name.InnerText))
        throw new InvalidDataException(fileName + " names no site");

      Name = name.InnerText;
      FileName = Path.GetFullPath(fileName);
    }

    private Site(string name, string fileName)
    {
      Name = name;
      FileName = fileName;
    }

    #endregion ctor

    #region Methods

    /// <summary>
    /// Creates a new site in the folder <paramref name="projectFolder"/>, whose last part is the
    /// site's name, and writes its .site file there. The folder is created if needed.
    /// </summary>
    /// <exception cref="IOException">The folder already holds this site's project file.</exception>
    public static Site Create(string projectFolder)
    {
      string folder = Path.GetFullPath(projectFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
      string name = Path.GetFileName(folder);
      string fileName = Path.Combine(folder, name + Extension);

      if (File.Exists(fileName))
        throw new IOException("The site " + fileName + " already exists");

      Directory.CreateDirectory(folder);
      Site site = new Site(name, fileName);
      site.Save();
      return site;
    }

    /// <summary>
    /// Writes the site to its .site file, replacing the file's contents.
    /// </summary>
    public void Save()
    {
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;

      using (XmlWriter writer = XmlWriter.Create(FileName, settings))
      {
        writer.WriteStartDocument();
        writer.WriteStartElement("Site");
        writer.WriteAttributeString("Product", ProductString);
        writer.WriteAttributeString("Version", VersionString);
        writer.WriteElementString("Name", Name);
        writer.WriteEndElement();
        writer.WriteEndDocument();
      }
    }

    #endregion Methods
  }
}
