/*
 * Finds, licenses and loads plugin assemblies, and carries each plugin's saved XML options from
 * one read to the next save. ReadXml calls LoadPlugins. When asked, LoadPlugins first applies
 * pending uninstalls and updates. It then registers plugins from the application's own assembly
 * and searches the installed plugins folder tree for DLLs. For each DLL, AddPlugins checks saved
 * load states and the unlicensed plugin limit, using a reflection-only load, before loading it and
 * constructing each IPlugin type into a dictionary keyed by Id. The singleton also holds the raw
 * option nodes and the counters behind the licensing limit, which WriteXml and
 * CanInstallMorePlugins read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Measurement;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.IO.Installer;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin
{
  class PluginManager
  {
    /// <summary>
    /// Created on the first read of Instance and returned by every later read.
    /// </summary>
    private static PluginManager instance;
    
    /// <summary>
    /// Keyed by IPlugin.Id as a string. Dictionary.Add throws on a duplicate Id, and AddPlugins
    /// catches and logs that, so a second plugin with an Id already present is not kept.
    /// </summary>
    private IDictionary<string, IPlugin> plugins = new Dictionary<string, IPlugin>();
    /// <summary>
    /// Deep copies of every element read by ReadXml, keyed by its pluginId attribute. WriteXml
    /// drops the entries for loaded plugins and re-emits the rest, so options of plugins not loaded
    /// this session survive a save.
    /// </summary>
    private IDictionary<string, XmlNode> pluginOptions = new Dictionary<string, XmlNode>();
    /// <summary>
    /// Rises once per IPlugin type loaded from an assembly that fails IsPriviledgedPlugin, not once
    /// per assembly.
    /// </summary>
    private int numUnpriviledgedPluginsLoaded = 0;
    /// <summary>
    /// Rises once per skipped unprivileged assembly that holds IPlugin types; LoadPlugins shows one
    /// message with the total.
    /// </summary>
    private int numUnlicensedPluginsNotLoaded = 0;

    private PluginManager()
    {
    }

    public static PluginManager Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new PluginManager();
        }
        return instance;
      }
    }

    public static string InstalledPluginsFolder
    {
      get
      {
        return Application.Instance.Configuration.CommonPluginsInstalledFolder;
      }
    }

    /// <summary>
    /// With a limit of 3, an unlicensed install with 3 unprivileged plugins loaded gets false; a
    /// licensed install always gets true.
    /// </summary>
    public bool CanInstallMorePlugins
    {
      get
      {
        return Application.Instance.IsLicensed ||
          numUnpriviledgedPluginsLoaded < Licensing.MaximumUnpriviledgedPluginCount;
      }
    }

    /// <summary>
    /// Lets GetTypes on a ReflectionOnlyLoadFrom assembly resolve its references by loading each
    /// one reflection-only, by display name.
    /// </summary>
    private static Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
    {
      return Assembly.ReflectionOnlyLoad(args.Name);
    }

    public void LoadPlugins(IApplication application, bool doUpdate)
    {
      // Support for recursive reflection only loads.
      // Is only used during the update process.
      AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);

      SystemPreferences prefs = (SystemPreferences)application.SystemPreferences;

      // Pre-process uninstall/update of plugins
      // Only if only one instance is running
      if (doUpdate)
      {
        bool hasError = false;
        IList<SystemPreferences.PluginOptionsInfo> uninstalledInstallerInfos = new List<SystemPreferences.PluginOptionsInfo>();
        foreach (SystemPreferences.PluginOptionsInfo optionsInfo in prefs.PluginOptions)
        {
          if (optionsInfo.LoadState == SystemPreferences.PluginOptionsInfo.PluginLoadState.Uninstalled)
          {
            try
            {
              // Only entries whose folder was removed are queued. On a false return the entry
              // stays Uninstalled, so the next run with doUpdate set tries it again; on an
              // exception it becomes Disabled instead.
              if (PluginInstallPackage.RemovePluginFolder(optionsInfo.Id))
              {
                uninstalledInstallerInfos.Add(optionsInfo);
              }
            }
            catch (Exception ex)
            {
              Logger.GetLogger(GetType()).Error(ex);
              hasError = true;
              optionsInfo.LoadState = SystemPreferences.PluginOptionsInfo.PluginLoadState.Disabled;
            }
          }
        }
        // Updates are installed after the removals; a failure only raises the shared error flag.
        if (!PluginInstallPackage.InstallUpdates())
        {
          hasError = true;
        }
        // Entries are removed after the loop, because removing them inside the foreach over the
        // same list would break its enumeration.
        foreach (SystemPreferences.PluginOptionsInfo optionsInfo in uninstalledInstallerInfos)
        {
          prefs.PluginOptions.Remove(optionsInfo);
        }
        if (hasError)
        {
          // One dialog covers every removal and update failure.
          MessageDialog.Show(Resources.PluginManager_Error_ManagePlugins_Text,
            string.Format(Resources.Application_Updater_Title, "SportTracks"),
            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      string location = RegistryHelper.InstallFolder;
      // With no install folder, no plugins load at all, including the application's own.
      if (location != null && location.Length > 0)
      {
        // The application's own assembly goes straight to the Assembly overload, so it skips the
        // load-state and limit checks, and IsPriviledgedPlugin keeps it out of the unprivileged
        // count.
        AddPlugins(application, application.GetType().Assembly,
          application.GetType().Assembly.Location);
        AddFoundPlugins(application, InstalledPluginsFolder, prefs.PluginOptions);

        // If we added any unlicensed plugins, show a message
        if (numUnlicensedPluginsNotLoaded != 0)
        {
          Licensing.ShowTrialError_TooManyPlugins(numUnlicensedPluginsNotLoaded);
        }
      }
    }

    public void UnloadPlugins()
    {
      // Only clears each plugin's back-reference; the dictionary keeps its entries, so
      // LoadedPlugins still returns them.
      foreach (IPlugin plugin in plugins.Values)
      {
        plugin.Application = null;
      }
    }

    public ICollection<IPlugin> LoadedPlugins
    {
      get { return plugins.Values; }
    }

    /// <summary>
    /// Matches interfaceType by full name for every type of every assembly, and constructs each
    /// match as T. Construction failures are logged and skipped, but exceptions from GetTypes are
    /// not caught here.
    /// </summary>
    public static IList<T> ConstructExtensionProviders<T>(IList<Assembly> pluginAssemblies, Type interfaceType)
    {
      IList<T> extensionProviders = new List<T>();

      foreach (Assembly pluginAssembly in pluginAssemblies)
      {
        Type[] assemblyTypes = pluginAssembly.GetTypes();

        foreach (Type assemblyType in assemblyTypes)
        {
          Type fieldDisplayInterface = assemblyType.GetInterface(interfaceType.FullName);
          if (fieldDisplayInterface != null)
          {
            try
            {
              extensionProviders.Add(ReflectionUtils.Construct<T>(assemblyType));
            }
            catch (Exception e)
            {
              Logger.GetLogger(typeof(PluginManager)).Error("An exception occurred constructing " + interfaceType.ToString() + " instance.", e);
            }
          }
        }
      }
      return extensionProviders;
    }

    /// <summary>
    /// Depth first: DLLs directly in the folder are added, then each subfolder is searched the same
    /// way; a missing folder adds nothing.
    /// </summary>
    private void AddFoundPlugins(IApplication application, string searchFolder, IList<SystemPreferences.PluginOptionsInfo> optionsInfos)
    {
      if (!Directory.Exists(searchFolder))
      {
        return;
      }

      string[] files = Directory.GetFiles(searchFolder, "*.dll");
      foreach (string file in files)
      {
        AddPlugins(application, file, optionsInfos);
      }

      string[] folders = Directory.GetDirectories(searchFolder);
      foreach (string folder in folders)
      {
        AddFoundPlugins(application, folder, optionsInfos);
      }
    }

    private void AddPlugins(IApplication application, string assemblyPath, IList<SystemPreferences.PluginOptionsInfo> optionsInfos)
    {
      // Saved options are matched by file name only, so DLLs with the same name in different
      // folders share one entry.
      string assemblyName = Path.GetFileName(assemblyPath);
      
      // Skip if plugin is not active
      foreach (SystemPreferences.PluginOptionsInfo optionsInfo in ((SystemPreferences)application.SystemPreferences).PluginOptions)
      {
        // Any load state other than the enum's default value makes the assembly skip loading
        // entirely.
        if (optionsInfo.LoadState != default(SystemPreferences.PluginOptionsInfo.PluginLoadState)
          && optionsInfo.AssemblyName == assemblyName)
        {
          return;
        }
      }

      // If unlicensed and the limit of unpriviledged plugins is reached...
      if (!Application.Instance.IsLicensed && numUnpriviledgedPluginsLoaded >= Licensing.MaximumUnpriviledgedPluginCount)
      {
        // Determine if this assembly provides any IPlugin
        bool priviledgedPlugin = false;
        try
        {
          Assembly frameworkAssembly = Assembly.ReflectionOnlyLoadFrom(assemblyPath);
          priviledgedPlugin = IsPriviledgedPlugin(frameworkAssembly);
          if (!priviledgedPlugin && GetPluginInterfaceImplementations(frameworkAssembly).Count > 0)
          {
            numUnlicensedPluginsNotLoaded++;

            // Remember we found this plugin
            SystemPreferences.PluginOptionsInfo pluginOptions = new SystemPreferences.PluginOptionsInfo();
            pluginOptions.LoadState = SystemPreferences.PluginOptionsInfo.PluginLoadState.Deactivated;
            pluginOptions.AssemblyName = assemblyName;
            FillOptionsInfoFromReflectionAssembly(frameworkAssembly, pluginOptions);

            optionsInfos.Add(pluginOptions);
          }
        }
        catch
        {
        }
        if (!priviledgedPlugin)
        {
          return;
        }
      }

      try
      {
        // A failure to load the file is ignored and adds nothing.
        Assembly assembly = Assembly.LoadFrom(assemblyPath);
        AddPlugins(application, assembly, assemblyPath);
      }
      catch (Exception)
      {
      }
    }

    private void AddPlugins(IApplication application, Assembly assembly, string assemblyPath)
    {
      try
      {
        // GetTypes throws ReflectionTypeLoadException when types need members the host lacks. The
        // outer catch logs that as an incompatible version, with each loader message on its own
        // line.
        foreach (Type assemblyType in GetPluginInterfaceImplementations(assembly))
        {
          try
          {
            IPlugin plugin = ReflectionUtils.Construct<IPlugin>(assemblyType);
            string pluginId = plugin.Id.ToString();
            // The Application reference is set before Add, so a plugin rejected for a duplicate Id
            // still has it set.
            plugin.Application = application;
            plugins.Add(pluginId, plugin);

            if (!IsPriviledgedPlugin(assembly))
            {
              numUnpriviledgedPluginsLoaded++;
            }
          }
          catch (Exception e)
          {
            Logger.GetLogger(GetType()).Error("Could not load plugin " + assemblyPath +
              ". An exception occurred during initialization.", e);
          }
        }
      }
      catch (ReflectionTypeLoadException e)
      {
        string message = "Could not load plugin " + assemblyPath +
          ". The plugin version is incompatible with this version of SportTracks.";
        if (e.LoaderExceptions.Length > 0)
        {
          message += " Details:";
          foreach (Exception exception in e.LoaderExceptions)
          {
            message += Environment.NewLine + exception.Message;
          }
        }
        Logger.GetLogger(GetType()).Error(message, e);
      }
      catch (Exception)
      {
      }
    }

    private static IList<Type> GetPluginInterfaceImplementations(Assembly assembly)
    {
      IList<Type> types = new List<Type>();
      Type iPluginInterface = typeof(IPlugin);
      foreach (Type assemblyType in assembly.GetTypes())
      {
        // Matching by full name, not Type identity, also finds IPlugin implementations in
        // reflection-only assemblies, whose interface Type differs from typeof(IPlugin).
        Type pluginInterface = assemblyType.GetInterface(iPluginInterface.FullName);
        if (pluginInterface != null)
        {
          types.Add(assemblyType);
        }
      }
      return types;
    }

    public static bool IsPriviledgedPlugin(Assembly assembly)
    {
      if (assembly == Application.Instance.GetType().Assembly)
      {
        return true;
      }
      try
      {
        IList<CustomAttributeData> attrs = CustomAttributeData.GetCustomAttributes(assembly);
        foreach (CustomAttributeData attr in attrs)
        {
          if (attr.Constructor.DeclaringType.FullName == typeof(AssemblyPriviledgedPluginKey).FullName)
          {
            if (attr.ConstructorArguments.Count > 0)
            {
              string encrypted = (string)attr.ConstructorArguments[0].Value;
              string decrypted =
                PublicKeyCrypto.Decrypt(encrypted, PublicKeyCrypto.DefaultPublicKey, PublicKeyCrypto.DefaultModulo);
              string[] splits = decrypted.Split('\\');
              if( (splits.Length == 3) &&
                (splits[0] == assembly.GetName().Name) &&
                (splits[1] == assembly.GetName().Version.ToString(2)) &&
                (splits[2] == "dravovansoftware"))
              {
                  return true;
              }
            }
          }
        }
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Uses CustomAttributeData because the assembly is reflection-only and its attributes cannot
    /// be instantiated.
    /// </summary>
    private void FillOptionsInfoFromReflectionAssembly(Assembly assembly, SystemPreferences.PluginOptionsInfo optionsInfo)
    {
      // Defaults: empty Id, full display name and empty version. A string argument of
      // AssemblyTitle or AssemblyFileVersion replaces the name or the version.
      optionsInfo.Id = Guid.Empty;
      optionsInfo.Name = assembly.FullName;
      optionsInfo.Version = "";
      IList<CustomAttributeData> attrs = CustomAttributeData.GetCustomAttributes(assembly);
      foreach (CustomAttributeData attr in attrs)
      {
        Type declaringType = attr.Constructor.DeclaringType;
        if (declaringType.FullName == typeof(AssemblyTitleAttribute).FullName)
        {
          if (attr.ConstructorArguments.Count > 0)
          {
            CustomAttributeTypedArgument arg = attr.ConstructorArguments[0];
            if (arg.ArgumentType == typeof(System.String))
            {
              optionsInfo.Name = (string)attr.ConstructorArguments[0].Value;
            }
          }
        }
        else if (declaringType.FullName == typeof(AssemblyFileVersionAttribute).FullName)
        {
          if (attr.ConstructorArguments.Count > 0)
          {
            CustomAttributeTypedArgument arg = attr.ConstructorArguments[0];
            if (arg.ArgumentType == typeof(System.String))
            {
              optionsInfo.Version = (string)attr.ConstructorArguments[0].Value;
            }
          }
        }
      }
    }

    private class xmlTags
    {
      public const string rootElement = "Plugins";
      public const string pluginId = "pluginId";
      public const string Plugin = "Plugin";
    }

    public bool ReadXml(IApplication appilcation, XmlDocument xmlDoc, XmlNamespaceManager nsmgr, System.Xml.XmlElement node)
    {
      // Load and initialize the available plugins
      LoadPlugins(appilcation, Application.Instance.InstanceCount <= 1);

      // Load options from the activated plugins
      XmlNode pluginLoadNode = node.SelectSingleNode("ns:Plugins", nsmgr);
      if (pluginLoadNode != null)
      {
        foreach (XmlElement xmlElement in pluginLoadNode.ChildNodes)
        {
          try
          {
            string pluginId = xmlElement.GetAttribute(xmlTags.pluginId);
            // A repeated pluginId makes Add throw before ReadOptions, so that element is dropped
            // by the empty catch.
            pluginOptions.Add(pluginId, xmlElement.CloneNode(true));
            if (plugins.ContainsKey(pluginId))
            {
              plugins[pluginId].ReadOptions(xmlDoc, nsmgr, xmlElement);
            }
          }
          catch (Exception) { }
        }
      }
      // Reports success whatever failed above.
      return true;
    }

    public XmlElement WriteXml(XmlDocument xmlDoc)
    {
      // Each loaded plugin gets a fresh element with its pluginId attribute and writes its own
      // options into it.
      XmlElement rootElement = xmlDoc.CreateElement(xmlTags.rootElement);
      foreach (IPlugin plugin in plugins.Values)
      {
        string pluginId = plugin.Id.ToString();
        XmlElement pluginNode = xmlDoc.CreateElement(xmlTags.Plugin);
        rootElement.AppendChild(pluginNode);
        pluginNode.SetAttribute("ns:pluginId", pluginId);
        plugin.WriteOptions(xmlDoc, pluginNode);
        // The stale copy from ReadXml is removed from the shared map, so after one call the map
        // holds only plugins that are not loaded.
        if (pluginOptions.ContainsKey(pluginId))
        {
          pluginOptions.Remove(pluginId);
        }
      }
      foreach (KeyValuePair<string, XmlNode> kvp in pluginOptions)
      {
        // Kept nodes are imported because they may belong to the document read earlier, not to
        // xmlDoc.
        rootElement.AppendChild(xmlDoc.ImportNode(kvp.Value, true));
      }
      return rootElement;
    }
    
  }
}
