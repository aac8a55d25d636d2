namespace GarneRel.RaldaRel.Common.Object
{
  using System;
  using System.Xml;
  using System.Collections.Generic;
  using System.IO;

  /// <summary>
  /// This class defines the properties for the Theme class.
  /// </summary>
  public class Theme
  {
    private string name;
    private string overviewImageUrl;

    public string Name
    {
      get { return name; }
    }

    public string OverviewImageUrl
    {
      get { return overviewImageUrl; }
    }

    /// <summary>
    /// Initializes a new Theme.
    /// </summary>
    /// <param name="name">Theme's name</param>
    public Theme(string name, string overviewImageUrl)
    {
      this.name = name;
      this.overviewImageUrl = overviewImageUrl;
    }

    /// <summary>
    /// Returns all themes from disk
    /// </summary>
    /// <returns></returns>
    public static List<Theme> GetAll()
    {
      List<Theme> ret = new List<Theme>();

      // Each subdirectory is one theme, and the directory name is the theme name. The returned
      // order is not guaranteed.
      string[] themes = Directory.GetDirectories(WebUtils.GetThemesTemplateRoot());
      for (int i = 0; i < themes.Length; i++)
      {
        string fullPath = themes[i];
        string name = System.IO.Path.GetFileName(fullPath);
        XmlDocument themeInfo = WebUtils.LoadThemeConfigXml(name);
        // The thumbnail comes from the first ColorTemplate. If that node or its attribute is
        // missing, a NullReferenceException stops the whole listing.
        ret.Add(new Theme(name, WebUtils.GetThemeThumbnailImageUrl(name,
          themeInfo.DocumentElement.SelectSingleNode("ColorTemplates/ColorTemplate[1]").Attributes["thumbnail"].Value)));
      }
      return ret;
    }
  }
}
