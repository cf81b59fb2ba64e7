/*
 * Exposes the host's loaded plugins and fitness-device extensions by forwarding each property to a
 * shared singleton manager, so this class holds no state of its own.
 */
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Plugin.Routes;

namespace DravoVanSoftware.SportTracks.Plugin
{
  class PluginExtensions : IPluginExtensions
  {
    #region IPluginExtensions Members

    public System.Collections.Generic.ICollection<IPlugin> LoadedPlugins
    {
      get { return PluginManager.Instance.LoadedPlugins; }
    }

    /// <summary>
    /// Each read returns whatever list the importer manager holds at that moment; nothing is cached
    /// here.
    /// </summary>
    public IList<IExtendFitnessDevices> FitnessDeviceExtensions
    {
      get { return DataImporterManager.Instance.FitnessDeviceExtensions; }
    }
    #endregion
  }
}
