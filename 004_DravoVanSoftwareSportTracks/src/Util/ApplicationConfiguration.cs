/*
 * Holds application-wide settings: service URL formats, the support address, the activity category
 * tree, browser shortcuts, the KML export icon and footer, and the import folder. Each has a
 * built-in default that an XML file in the install folder can override. LoadConfiguration builds
 * the default instance, then ReadXml overlays the file's top-level settings on it. It then builds
 * one instance per Locale element, each starting as a copy of its language parent or of the
 * default and then overlaid with that locale's own elements. Instance picks among these by the
 * current thread's UI culture on every access. URL getters fill the stored format strings with
 * culture, version, OS and install values at call time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Xml;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Util
{
  class ApplicationConfiguration
  {
    /// <summary>
    /// Image reference with position and size. When read from a StartEndIcon element it is kept
    /// only if the URL is non-empty and width and height are both positive.
    /// </summary>
    public class IconInfo
    {
      public string Url;
      public Point Location;
      public Size Size;

      public IconInfo(string url, Point location, Size size)
      {
        Url = url;
        Location = location;
        Size = size;
      }
    }

    /// <summary>
    /// Link shown in the online view. Homepage and Required are taken from attributes and default
    /// to false when absent.
    /// </summary>
    public class ShortcutInfo
    {
      public string Name;
      public string Url;
      public bool Homepage;
      public bool Required;

      public ShortcutInfo(string name, string url, bool homepage, bool required)
      {
        Name = name;
        Url = url;
        Homepage = homepage;
        Required = required;
      }
    }

    /// <summary>
    /// Node of an activity category tree. A missing unit attribute leaves that unit null, and a
    /// missing stopped speed leaves NaN.
    /// </summary>
    public class ActivityCategoryInfo
    {
      public string Name;
      public Speed.Units? SpeedUnits;
      public float StoppedMetersPerSecond;
      public string CalorieCalculationId;
      public Length.Units? DistanceUnits;
      public Length.Units? ElevationUnits;
      public IList<ActivityCategoryInfo> SubCategories = new List<ActivityCategoryInfo>();

      /// <summary>
      /// Deep copy: the chained constructor copies every subcategory into a new instance, so
      /// changing the copy's tree never touches the source.
      /// </summary>
      public ActivityCategoryInfo(ActivityCategoryInfo info) : this(info.Name, info.SpeedUnits, info.StoppedMetersPerSecond, info.CalorieCalculationId, info.DistanceUnits, info.ElevationUnits, info.SubCategories) { }

      public ActivityCategoryInfo(string name, Speed.Units? speedUnits, float stoppedMetersPerSecond, string calorieCalculationId, Length.Units? distanceUnits, Length.Units? elevationUnits) : this(name, speedUnits, stoppedMetersPerSecond, calorieCalculationId, distanceUnits, elevationUnits, new List<ActivityCategoryInfo>()) { }

      /// <summary>
      /// Subcategories passed in are cloned recursively rather than kept by reference.
      /// </summary>
      public ActivityCategoryInfo(string name, Speed.Units? speedUnits, float stoppedMetersPerSecond, string calorieCalculationId, Length.Units? distanceUnits, Length.Units? elevationUnits, IList<ActivityCategoryInfo> subCategories)
      {
        Name = name;
        SpeedUnits = speedUnits;
        StoppedMetersPerSecond = stoppedMetersPerSecond;
        CalorieCalculationId = calorieCalculationId;
        DistanceUnits = distanceUnits;
        ElevationUnits = elevationUnits;
        foreach (ActivityCategoryInfo sub in subCategories)
        {
          SubCategories.Add(new ActivityCategoryInfo(sub));
        }
      }
    }

    #region Private members
    /// <summary>
    /// Locale overrides keyed by the culture attribute as written, such as a language code or a
    /// language-region name. Static, so every instance shares it; ReadXmlForCulture fills it.
    /// </summary>
    private static IDictionary<string, ApplicationConfiguration> localeConfigurations = new Dictionary<string, ApplicationConfiguration>();
    /// <summary>
    /// Settings used when no locale matches, and the parent copied for locales without a loaded
    /// language entry. Null until LoadConfiguration runs.
    /// </summary>
    private static ApplicationConfiguration defaultCulture;

    /// <summary>
    /// Format string; ApplicationVersionInfoUrl fills it with culture, version, OS, mode and
    /// install id, in that order.
    /// </summary>
    private string applicationVersionInfoUrl = "http://www.vendor.example/api/sporttracks/client/3/version-info-3.0.php?myversion={1}&locale={0}&os={2}&mode={3}&id={4}";
    private string pluginCatalogUrl = "http://www.vendor.example/sporttracks/plugins/?stv=3";
    private string pluginCatalogDetailQueryUrl = "http://www.vendor.example/api/sporttracks/client/plugin-catalog/plugin_info.php?stv=3&guid={1}";
    private string pluginCatalogMoreInfoUrl = "http://www.vendor.example/sporttracks/plugins/plugin_detail.php?stv=3&guid={1}";
    private string productOrderUrl = "http://www.vendor.example/sporttracks/buy/?product=ST31";
    /// <summary>
    /// ProductActivationUrl fills it with UI culture, version, OS, install id and invoice id, in
    /// that order.
    /// </summary>
    private string productActivationUrl = "http://www.vendor.example/sporttracks/client/request-activation.php?locale={0}&myversion={1}&os={2}&install={3}&invoice={4}";
    private string supportEmail = "support@vendor.example";

    /// <summary>
    /// Null unless the configuration file supplies a MyActivities element.
    /// </summary>
    private ActivityCategoryInfo myActivitiesCategory;

    /// <summary>
    /// The constructor seeds three defaults; the list is replaced wholesale when the file has a
    /// Shortcuts element.
    /// </summary>
    private IList<ShortcutInfo> browserShortcuts = new List<ShortcutInfo>();

    /// <summary>
    /// Set to null when the file's StartEndIcon element is incomplete; KmlConvertStartEndIcon then
    /// returns null.
    /// </summary>
    private IconInfo kmlConvertStartEndIcon = new IconInfo("http://www.vendor.example/sporttracks/images/SportTracksIcon48.png", new Point(0, 0), new Size(48, 48));
    private string kmlConvertDescriptionFooterHtml = "<p><a href='http://www.vendor.example/sporttracks/google-earth'><img src='http://www.vendor.example/sporttracks/images/SportTracksIcon32.png'><strong>Created by {1}</a>";

    private string defaultImportFolder = Environment.SpecialFolder.Personal.ToString();

    /// <summary>
    /// Element and attribute names looked up in the configuration file. Element lookups add the ns
    /// prefix to them.
    /// </summary>
    private class XmlTags
    {
      public const string Locales = "Locales";
      public const string Locale = "Locale";

      public const string culture = "culture";

      public const string ActivityCategories = "ActivityCategories";

      public const string MyActivities = "MyActivities";
      public const string Category = "Category";

      public const string ApplicationVersionInfoUrl = "ApplicationVersionInfoUrl";
      public const string PluginCatalogUrl = "PluginCatalogUrl";
      public const string PluginCatalogDetailQueryUrl = "PluginCatalogDetailQueryUrl";
      public const string PluginCatalogMoreInfoUrl = "PluginCatalogMoreInfoUrl";

      public const string ProductOrderUrl = "ProductOrderUrl";
      public const string ProductActivationUrl = "ProductActivationUrl";
      public const string SupportEmail = "SupportEmail";

      public const string OnlineView = "OnlineView";
      public const string Shortcuts = "Shortcuts";
      public const string Shortcut = "Shortcut";

      public const string KmlConvert = "KmlConvert";
      public const string StartEndIcon = "StartEndIcon";
      public const string DescriptionFooterHtml = "DescriptionFooterHtml";

      public const string ImportSettings = "ImportSettings";
      public const string DefaultImportFolder = "DefaultImportFolder";

      public const string speedUnitsType = "speedUnitsType";
      public const string stoppedSpeedMps = "stoppedSpeedMps";
      public const string calorieCalculationId = "calorieCalculationId";
      public const string distanceUnitsType = "distanceUnitsType";
      public const string elevationUnitsType = "elevationUnitsType";
      public const string name = "name";
      public const string url = "url";
      public const string homepage = "homepage";
      public const string required = "required";
      public const string xpos = "xpos";
      public const string ypos = "ypos";
      public const string width = "width";
      public const string height = "height";
    }
    #endregion

    /// <summary>
    /// Built-in defaults: field initializers supply everything except the shortcuts added here.
    /// </summary>
    private ApplicationConfiguration()
    {
      // Setup defaults
      browserShortcuts.Add(new ShortcutInfo("SportTracks Discussion Forums", "http://www.vendor.example/sporttracks/forums/", false, true));
      browserShortcuts.Add(new ShortcutInfo("SportTracks Plugins", "http://www.vendor.example/sporttracks/plugins/", false, true));
      browserShortcuts.Add(new ShortcutInfo("SportTracks Homepage", "http://www.vendor.example/sporttracks/online/", true, true));
    }

    /// <summary>
    /// Must run before Instance is read; until then defaultCulture is null and Instance throws. A
    /// failure while reading is logged and leaves defaultCulture as a fresh default instance.
    /// </summary>
    public static void LoadConfiguration()
    {
      // Read configuration
      defaultCulture = new ApplicationConfiguration();
      string configFilename = "app.config.xml";
      try
      {
        // A missing file is not an error: ReadXml returns early and the defaults stay.
        ReadXml(Path.Combine(RegistryHelper.InstallFolder, configFilename));
      }
      catch (Exception ex)
      {
        DravoVanSoftware.Common.Data.Logger.GetLogger(typeof(ApplicationConfiguration)).Error("Error loading configuration from " + configFilename, ex);

        // Use defaults
        defaultCulture = new ApplicationConfiguration();
      }
    }

    /// <summary>
    /// Property for returning the ApplicationConfiguration to use for a given culture
    /// </summary>
    public static ApplicationConfiguration Instance
    {
      get
      {
        // Resolved on every access, so changing the thread's UI culture changes which locale's
        // settings later calls see.
        return defaultCulture.ForCulture(Thread.CurrentThread.CurrentUICulture);
      }
    }


    /// <summary>
    /// Returns the web site to use to obtain version information
    /// </summary>
    public string ApplicationVersionInfoUrl(bool userRequest)
    {
      // Tells the version service whether the check was started by the user or automatically.
      string mode = "Auto";
      if (userRequest)
        mode = "UserRequest";

      // The assembly version is cut to three parts. The OS value joins platform and version, e.g.
      // Win32NT-6.1.7601. The culture here is the formatting culture, not the UI culture.
      return string.Format(applicationVersionInfoUrl, Thread.CurrentThread.CurrentCulture.ToString(), System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3), Environment.OSVersion.Platform.ToString() + "-" + Environment.OSVersion.Version.ToString(3), mode, Licensing.SoftwareInstallId);
    }

    /// <summary>
    /// Returns the web site to view the plugin catalog
    /// </summary>
    public string PluginCatalogUrl()
    {
      // string.Format ignores arguments that the format string has no placeholder for.
      return string.Format(pluginCatalogUrl, Thread.CurrentThread.CurrentCulture.ToString());
    }

    /// <summary>
    /// Returns the web site for plugin details info
    /// </summary>
    public string PluginDetailsUrl(Guid pluginId)
    {
      return string.Format(pluginCatalogDetailQueryUrl, Thread.CurrentThread.CurrentCulture.ToString(), pluginId.ToString());
    }

    /// <summary>
    /// Returns the web site to view more info about a plugin
    /// </summary>
    public string PluginMoreInfoUrl(Guid pluginId, string moreInfoUrl)
    {
      // moreInfoUrl is used only if the stored format string contains a {2} placeholder.
      return string.Format(pluginCatalogMoreInfoUrl, Thread.CurrentThread.CurrentCulture.ToString(), pluginId.ToString(), moreInfoUrl);
    }

    /// <summary>
    /// Returns the web site to order SportTracks
    /// </summary>
    public string ProductOrderUrl()
    {
      return productOrderUrl;
    }

    /// <summary>
    /// Returns the web site to activate SportTracks
    /// </summary>
    public string ProductActivationUrl(string invoiceId)
    {
      // Unlike the version URL, the locale argument here is the UI culture.
      string id = Licensing.SoftwareInstallId;
      return string.Format(productActivationUrl, Thread.CurrentThread.CurrentUICulture.ToString(), System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3), Environment.OSVersion.Platform.ToString() + "-" + Environment.OSVersion.Version.ToString(3), id, invoiceId);
    }

    /// <summary>
    /// Returns the support email address
    /// </summary>
    public string SupportEmail()
    {
      return supportEmail;
    }

    /// <summary>
    /// Returns the root activity category
    /// </summary>
    public ActivityCategoryInfo MyActivitiesCategory()
    {
      return myActivitiesCategory;
    }

    public IList<ShortcutInfo> BrowserShortcuts()
    {
      // Returns the live list, so callers that change it change this configuration.
      return browserShortcuts;
    }

    public IconInfo KmlConvertStartEndIcon()
    {
      IconInfo icon = kmlConvertStartEndIcon;
      if (icon != null)
      {
        // Builds a new IconInfo with the culture put into the URL's {0}, so the stored icon is
        // left unchanged.
        icon = new IconInfo(string.Format(icon.Url, Thread.CurrentThread.CurrentCulture.ToString()), icon.Location, icon.Size);
      }
      return icon;
    }

    public string KmlConvertDescriptionFooterHtml()
    {
      // {0} receives the culture and {1} the product name; the result is an HTML fragment.
      return string.Format(kmlConvertDescriptionFooterHtml, Thread.CurrentThread.CurrentCulture.ToString(), "SportTracks");
    }

    /// <summary>
    /// Returns the folder to use for importing data
    /// </summary>
    public string DefaultImportFolder()
    {
      return defaultImportFolder;
    }

    /// <summary>
    /// Returns the ApplicationConfiguration for a given culture
    /// </summary>
    private ApplicationConfiguration ForCulture(CultureInfo cultureInfo)
    {
      // The full name, such as de-AT, is tried first, but only for specific cultures; neutral
      // cultures go straight to the language code.
      string cultureName = cultureInfo.Name;
      if (!cultureInfo.IsNeutralCulture && localeConfigurations.ContainsKey(cultureName)) return localeConfigurations[cultureName];

      // Language fallback: for de-AT with no de-AT entry, a de entry is returned if present,
      // otherwise the default.
      cultureName = cultureInfo.TwoLetterISOLanguageName;
      if (localeConfigurations.ContainsKey(cultureName)) return localeConfigurations[cultureName];

      return defaultCulture;
    }

    /// <summary>
    /// Reads and parses an XML file for settings
    /// </summary>
    /// <param name="configFilename">XML file</param>
    private static void ReadXml(string configFilename)
    {
      // Make sure file exists
      if (!File.Exists(configFilename)) return;

      // Load file
      XmlDocument xmlDoc = new XmlDocument();
      // Stops the loader from fetching external resources, such as DTDs, that the file refers to.
      xmlDoc.XmlResolver = null;
      xmlDoc.Load(configFilename);
      XmlElement root = xmlDoc.DocumentElement;

      // Setup namespace manager
      XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
      // Every element lookup uses the ns prefix, so the file's elements must be in this namespace.
      // Otherwise they are not found and the defaults stay.
      nsmgr.AddNamespace("ns", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");

      // Read default configuration
      try
      {
        // If reading the top-level settings fails, any partial overlay is discarded by replacing
        // the default with a fresh instance. Locales are still read afterwards and copy whichever
        // default is then current.
        defaultCulture.ReadXmlConfiguration(xmlDoc, nsmgr, root);
      }
      catch (Exception ex)
      {
        DravoVanSoftware.Common.Data.Logger.GetLogger(typeof(ApplicationConfiguration)).Error("Error loading configuration from " + configFilename, ex);

        // Use defaults
        defaultCulture = new ApplicationConfiguration();
      }

      // Locales are processed in document order. This matters because a region locale can only
      // inherit from a language locale read before it.
      XmlNodeList locales = root.SelectNodes("ns:Locales/ns:Locale", nsmgr);
      if (locales != null)
      {
        foreach (XmlNode localeNode in locales)
        {
          ReadXmlForCulture(configFilename, xmlDoc, nsmgr, (XmlElement) localeNode);
        }
      }
    }

    private static void ReadXmlForCulture(string configFilename, XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement localeNode)
    {
      // An empty or missing culture is skipped, and a culture seen before keeps its first
      // definition.
      string culture = XmlUtils.ReadAttrib(localeNode, XmlTags.culture, "");
      if (culture != null && culture.Length > 0 && !localeConfigurations.ContainsKey(culture))
      {
        // Inherit from 2-letter language code, or default
        try
        {
          ApplicationConfiguration config = null;
          // For de-AT the parent key is de. If de is already loaded, de-AT starts as a copy of it;
          // otherwise it starts as a copy of the default.
          if (culture.Contains("-"))
          {
            string[] parts = culture.Split('-');
            if (parts.Length > 0 && localeConfigurations.ContainsKey(parts[0]))
              config = new ApplicationConfiguration(localeConfigurations[parts[0]]);
          }
          if (config == null)
          {
            config = new ApplicationConfiguration(defaultCulture);
          }

          // The copy is overlaid with the locale element's own children, so any setting the locale
          // omits is inherited.
          config.ReadXmlConfiguration(xmlDoc, nsmgr, localeNode);

          // Added only after a successful read. On failure the error is logged and ForCulture
          // falls back to the language or default entry.
          localeConfigurations.Add(culture, config);
        }
        catch (Exception ex)
        {
          DravoVanSoftware.Common.Data.Logger.GetLogger(typeof(ApplicationConfiguration)).Error("Error loading configuration from " + configFilename + " for culture '" + culture + "'", ex);
        }
      }
    }

    private ActivityCategoryInfo ReadActivityCategory(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement categoryNode)
    {
      // A missing element gives null, which the caller stores as the category.
      if (categoryNode == null)
        return null;

      string name = XmlUtils.ReadAttrib(categoryNode, XmlTags.name, "");
      Speed.Units? speedUnits = XmlUtils.ReadNullableEnumAttrib<Speed.Units>(categoryNode, XmlTags.speedUnitsType, null);
      // NaN marks an absent stopped-speed threshold.
      float stoppedSpeedMps = XmlUtils.ReadFloatAttrib(categoryNode, XmlTags.stoppedSpeedMps, float.NaN);
      string calorieCalculationId = XmlUtils.ReadAttrib(categoryNode, XmlTags.calorieCalculationId, "");
      Length.Units? distanceUnits = XmlUtils.ReadNullableEnumAttrib<Length.Units>(categoryNode, XmlTags.distanceUnitsType, null);
      Length.Units? elevationUnits = XmlUtils.ReadNullableEnumAttrib<Length.Units>(categoryNode, XmlTags.elevationUnitsType, null);

      ActivityCategoryInfo info = new ActivityCategoryInfo(name, speedUnits, stoppedSpeedMps, calorieCalculationId, distanceUnits, elevationUnits);

      try
      {
        // Recurses into nested Category elements. An exception stops collecting children but keeps
        // those already added.
        foreach (XmlNode childNode in categoryNode.SelectNodes("ns:Category", nsmgr))
        {
          ActivityCategoryInfo child = ReadActivityCategory(xmlDoc, nsmgr, (XmlElement) childNode);
          if (child != null)
            info.SubCategories.Add(child);
        }
      }
      catch
      {
      }

      return info;
    }

    private void ReadXmlConfiguration(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement root)
    {
      // Read configuration
      applicationVersionInfoUrl = XmlUtils.ReadChildNodeInnerText(root, "ns:" + XmlTags.ApplicationVersionInfoUrl, nsmgr, applicationVersionInfoUrl);

      pluginCatalogUrl = XmlUtils.ReadChildNodeInnerText(root, "ns:" + XmlTags.PluginCatalogUrl, nsmgr, pluginCatalogUrl);
      pluginCatalogDetailQueryUrl = XmlUtils.ReadChildNodeInnerText(root, "ns:" + XmlTags.PluginCatalogDetailQueryUrl, nsmgr, pluginCatalogDetailQueryUrl);
      pluginCatalogMoreInfoUrl = XmlUtils.ReadChildNodeInnerText(root, "ns:" + XmlTags.PluginCatalogMoreInfoUrl, nsmgr, pluginCatalogMoreInfoUrl);

      productOrderUrl = XmlUtils.ReadChildNodeInnerText(root, "ns:" + XmlTags.ProductOrderUrl, nsmgr, productOrderUrl);
      productActivationUrl = XmlUtils.ReadChildNodeInnerText(root, "ns:" + XmlTags.ProductActivationUrl, nsmgr, productActivationUrl);
      supportEmail = XmlUtils.ReadChildNodeInnerText(root, "ns:" + XmlTags.SupportEmail, nsmgr, supportEmail);

      // Each section has its own try block, so a malformed section is skipped without losing the
      // sections after it.
      try
      {
        XmlNode categoriesNode = root.SelectSingleNode("ns:ActivityCategories", nsmgr);
        if (categoriesNode != null)
        {
          XmlNode myActivitiesNode = categoriesNode.SelectSingleNode("ns:MyActivities", nsmgr);
          // If ActivityCategories exists but MyActivities does not, the cast yields null and the
          // category becomes null, dropping any inherited tree.
          myActivitiesCategory = ReadActivityCategory(xmlDoc, nsmgr, (XmlElement) myActivitiesNode);
        }
      }
      catch
      {
      }
      try
      {
        XmlNode onlineViewNode = root.SelectSingleNode("ns:OnlineView", nsmgr);
        if (onlineViewNode != null)
        {
          XmlNode shortcutsNode = onlineViewNode.SelectSingleNode("ns:Shortcuts", nsmgr);
          if (shortcutsNode != null)
          {
            // Cleared only when a Shortcuts element is present. An empty element removes all
            // shortcuts, while a missing one keeps the inherited shortcuts.
            browserShortcuts.Clear();
            foreach (XmlNode shortcutNode in shortcutsNode.SelectNodes("ns:Shortcut", nsmgr))
            {
              string name = XmlUtils.ReadAttrib((XmlElement) shortcutNode, XmlTags.name, "");
              string url = XmlUtils.ReadAttrib((XmlElement) shortcutNode, XmlTags.url, "");
              bool homepage = XmlUtils.ReadAttrib((XmlElement)shortcutNode, XmlTags.homepage, false);
              bool required = XmlUtils.ReadAttrib((XmlElement)shortcutNode, XmlTags.required, false);

              // Entries without a name or url are dropped.
              if (name.Length > 0 && url.Length > 0)
                browserShortcuts.Add(new ShortcutInfo(name, url, homepage, required));
            }
          }
        }
      }
      catch
      {
      }
      try
      {
        XmlNode kmlConvertNode = root.SelectSingleNode("ns:KmlConvert", nsmgr);
        if (kmlConvertNode != null)
        {
          XmlElement iconNode = (XmlElement) kmlConvertNode.SelectSingleNode("ns:StartEndIcon", nsmgr);
          if (iconNode != null)
          {
            string url = XmlUtils.ReadAttrib(iconNode, XmlTags.url, null);
            int xpos = XmlUtils.ReadAttrib(iconNode, XmlTags.xpos, 0);
            int ypos = XmlUtils.ReadAttrib(iconNode, XmlTags.ypos, 0);
            // Width and height default to -1, so a missing size fails the check below.
            int width = XmlUtils.ReadAttrib(iconNode, XmlTags.width, -1);
            int height = XmlUtils.ReadAttrib(iconNode, XmlTags.height, -1);

            // For example, a url with width 48 and height 0 sets the icon to null, removing the
            // inherited icon rather than keeping it.
            if (url != null && url.Length > 0 && width > 0 && height > 0)
              kmlConvertStartEndIcon = new IconInfo(url, new Point(xpos, ypos), new Size(width, height));
            else
              kmlConvertStartEndIcon = null;
          }

          kmlConvertDescriptionFooterHtml = XmlUtils.ReadChildNodeInnerText(kmlConvertNode, "ns:" + XmlTags.DescriptionFooterHtml, nsmgr, kmlConvertDescriptionFooterHtml);
        }
      }
      catch
      {
      }
      try
      {
        XmlNode importSettingsNode = root.SelectSingleNode("ns:ImportSettings", nsmgr);
        if (importSettingsNode != null)
        {
          // Read only when ImportSettings exists; otherwise the current folder stays.
          defaultImportFolder = XmlUtils.ReadChildNodeInnerText(importSettingsNode, "ns:" + XmlTags.DefaultImportFolder, nsmgr, defaultImportFolder);
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Seeds locale configurations. Strings and the icon are shared by reference and the category
    /// tree is deep-copied. The shortcut list is a new list holding the same ShortcutInfo objects,
    /// so clearing or adding to it leaves the parent's list intact.
    /// </summary>
    private ApplicationConfiguration(ApplicationConfiguration copy)
    {
      this.applicationVersionInfoUrl = copy.applicationVersionInfoUrl;
      this.pluginCatalogUrl = copy.pluginCatalogUrl;
      this.pluginCatalogDetailQueryUrl = copy.pluginCatalogDetailQueryUrl;
      this.pluginCatalogMoreInfoUrl = copy.pluginCatalogMoreInfoUrl;

      this.productOrderUrl = copy.productOrderUrl;
      this.productActivationUrl = copy.productActivationUrl;
      this.supportEmail = copy.supportEmail;

      if (copy.myActivitiesCategory != null)
        this.myActivitiesCategory = new ActivityCategoryInfo(copy.myActivitiesCategory);

      this.browserShortcuts = new List<ShortcutInfo>(copy.browserShortcuts);

      // ReadXmlConfiguration replaces this field rather than changing the shared IconInfo.
      this.kmlConvertStartEndIcon = copy.kmlConvertStartEndIcon;
      this.kmlConvertDescriptionFooterHtml = copy.kmlConvertDescriptionFooterHtml;

      this.defaultImportFolder = copy.defaultImportFolder;
    }
  }
}
