/*
 * Keeps one lazily created plugin object that holds the host application reference assigned
 * through its Application property.
 */
using System.Xml;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals.Fitness;
using System.Xml.Serialization;
using DravoVanSoftware.Common.Data.Algorithm;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
    class GarminDevicePlugin
    {
        /// <summary>
        /// Shared by every caller of Instance and kept once the first read has created it.
        /// </summary>
        private static GarminDevicePlugin instance;
        /// <summary>
        /// Stays null until a caller assigns Application.
        /// </summary>
        private IApplication application = null;

        /// <summary>
        /// Private, so Instance is the only way to get an object.
        /// </summary>
        private GarminDevicePlugin() { }

        public static GarminDevicePlugin Instance
        {
            get
            {
                // The first read creates the object, and later reads return that same one.
                if (instance == null)
                {
                    instance = new GarminDevicePlugin();
                }
                return instance;
            }
        }

        public IApplication Application
        {
           get { return application; }
           // Stores any value given, including null, without checks.
           set { application = value; }
        }


        #region Options xml (de)serialization

        public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
        {
            ;
        }

        public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
        {
            ;
        }        

        class xmlTags
        {
            
        }


        #endregion
    }
}
