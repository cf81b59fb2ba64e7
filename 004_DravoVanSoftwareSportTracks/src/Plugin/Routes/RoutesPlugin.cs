/*
 * Keeps the routes plugin's state in one lazily created instance and connects the host's plugin
 * interface to it. The nested Plugin class is what the host talks to: it passes the application
 * object and the options calls on to that instance. ReadOptions and WriteOptions store the routes
 * view and route control preferences in the plugin's XML node. The detail width and the map and
 * route flags go in as attributes, and the list layout and route editing preferences go in as
 * child elements. Application must be set before ListOptions is first read, because the default
 * columns use the application's distance units.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.Plugin.Routes
{
    class RoutesPlugin
    {
        #region Singleton

        /// <summary>
        /// Created on the first read of Instance and kept from then on, because only the getter
        /// assigns it.
        /// </summary>
        private static RoutesPlugin instance = null;

        public static RoutesPlugin Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RoutesPlugin();
                }
                return instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to get the object.
        /// </summary>
        private RoutesPlugin()
        {
        }

        #endregion

        #region Inner Classes

        /// <summary>
        /// The SportTracks interface to this DLL
        /// </summary>
        class Plugin : IPlugin
        {
            /// <summary>
            /// Accessor for the application. We only use the one
            /// application object but need to set it for the plugin.
            /// </summary>
            public IApplication Application
            {
                // Write-only here: the host sets the application through this, and code reads it
                // back through RoutesPlugin.Application.
                set
                {
                    RoutesPlugin.Instance.Application = value;
                }
            }

            public Guid Id
            {
                get
                {
                    // A new Guid is built from the same constant on every call, so every read
                    // compares equal.
                    return new Guid("C4C639AE-B8A6-11DB-96ED-005056C00008");
                }
            }

            public string Name
            {
                get
                {
                    return "SportTracks Routes View Plugin";
                }
            }

            public string Version
            {
                get
                {
                    return GetType().Assembly.GetName().Version.ToString(3);
                }
            }

            public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
            {
                RoutesPlugin.Instance.ReadOptions(xmlDoc, nsmgr, pluginNode);
            }

            public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
            {
                RoutesPlugin.Instance.WriteOptions(xmlDoc, pluginNode);
            }
        }

        /// <summary>
        /// ReadOptions and WriteOptions share these attribute and element names. Renaming one
        /// changes the stored format, and values saved under the old name would no longer be read
        /// back.
        /// </summary>
        class xmlTags
        {
            public const string detailWidth = "detailWidth";
            public const string lastUsedMapId = "lastUsedMapId";
            public const string showMapTools = "showMapTools";
            public const string showLapMarkersOnRoute = "showLapMarkersOnRoute";
            public const string showElevationShadingOverlay = "showElevationShadingOverlay";

        // sub-nodes
            public const string ListOptions = "ListOptions";
            public const string RouteEditingPreferences = "RouteEditingPreferences";
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Stays null until the host sets it through Plugin.Application.
        /// </summary>
        private IApplication application;

        /// <summary>
        /// Accessor for the application. We only use the one
        /// application object instance but need to set it for the plugin.
        /// </summary>
        public IApplication Application
        {
            get
            {
                return application;
            }
            set
            {
                application = value;
            }
        }

        public Preferences.RoutesPreferences Preferences
        {
            get
            {
                return global::DravoVanSoftware.SportTracks.Plugin.Routes.Preferences.RoutesPreferences.Instance;
            }
        }

        private ListOptions listOptions;

        /// <summary>
        /// List layout of the older routes screen (UI/Views/Routes): the routes list's columns,
        /// widths, default columns, sort column and grouping. Not saved with the options.
        /// </summary>
        public ListOptions ListOptions
        {
            get
            {
                // Built once and then reused. The build reads Application.SystemPreferences, so
                // calling it while Application is still null throws.
                if (listOptions == null)
                {
                    listOptions = new ListOptions(Views.RoutesView.RoutesList.DefaultSortColumn, Views.RoutesView.RoutesList.DefaultGroupBy.ToString());
                    Views.RoutesView.RoutesList.AddDefaultColumns(listOptions.AllColumns, Application.SystemPreferences.DistanceUnits);
                    // AllColumns already holds every available column. Columns gets only the
                    // default ones, each with its default id and width.
                    foreach (Data.Preferences.ListColumnPreferences column in Views.RoutesView.RoutesList.DefaultColumnPreferences)
                    {
                        listOptions.Columns.Add(new ListItemOptions(column.Id, column.Width));
                    }
                }
                return listOptions;
            }
        }

        /// <summary>
        /// Width of the route detail pane, shared with the routes view's preferences.
        /// </summary>
        public int DetailWidth
        {
            get { return Preferences.RoutesView.DetailWidth; }
            set { Preferences.RoutesView.DetailWidth = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Child elements are looked up with the "ns" prefix, so nsmgr must map that prefix. If a
        /// child is missing, those preferences keep their current values.
        /// </summary>
        public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
        {
            XmlNode n;

            n = pluginNode.SelectSingleNode("ns:" + xmlTags.ListOptions, nsmgr);
            if (n != null)
            {
                Preferences.RoutesView.List.ReadXml(xmlDoc, nsmgr, (XmlElement)n);
            }

            // The current value is passed as the fallback, so a missing attribute leaves the
            // preference as it was.
            Preferences.RoutesView.DetailWidth = XmlUtils.ReadAttrib(pluginNode, xmlTags.detailWidth, Preferences.RoutesView.DetailWidth);
            // Unlike the other attributes, this one gets null as its fallback instead of the
            // current value. It pairs with WriteOptions, which leaves the attribute out when the
            // id is null.
            Preferences.RouteControl.LastUsedMapId = XmlUtils.ReadAttrib(pluginNode, xmlTags.lastUsedMapId, null);
            Preferences.RouteControl.ShowMapTools = XmlUtils.ReadAttrib(pluginNode, xmlTags.showMapTools, Preferences.RouteControl.ShowMapTools);
            Preferences.RouteControl.ShowLapMarkersOnRoute = XmlUtils.ReadAttrib(pluginNode, xmlTags.showLapMarkersOnRoute, Preferences.RouteControl.ShowLapMarkersOnRoute);
            Preferences.RouteControl.ShowElevationShadingOverlay = XmlUtils.ReadAttrib(pluginNode, xmlTags.showElevationShadingOverlay, Preferences.RouteControl.ShowElevationShadingOverlay);

            n = pluginNode.SelectSingleNode("ns:" + xmlTags.RouteEditingPreferences, nsmgr);
            if (n != null)
            {
                Preferences.RouteControl.EditingPreferences.ReadXml(xmlDoc, nsmgr, (XmlElement)n);
            }
        }

        /// <summary>
        /// New child elements are appended on every call, so pluginNode should not already hold
        /// them. Otherwise ReadOptions, which takes the first match, would read the older copy.
        /// </summary>
        public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
        {
            XmlElement e = xmlDoc.CreateElement(xmlTags.ListOptions);
            Preferences.RoutesView.List.WriteXml(xmlDoc, e);
            pluginNode.AppendChild(e);

            // XmlConvert writes text that does not depend on the locale, for example "300" for a
            // width of 300 and "true" for a flag.
            pluginNode.SetAttribute(xmlTags.detailWidth, XmlConvert.ToString(Preferences.RoutesView.DetailWidth));

            // A null id writes no attribute, so it reads back as absent.
            if (Preferences.RouteControl.LastUsedMapId != null)
            {
                pluginNode.SetAttribute(xmlTags.lastUsedMapId, Preferences.RouteControl.LastUsedMapId);
            }
            pluginNode.SetAttribute(xmlTags.showMapTools, XmlConvert.ToString(Preferences.RouteControl.ShowMapTools));
            pluginNode.SetAttribute(xmlTags.showLapMarkersOnRoute, XmlConvert.ToString(Preferences.RouteControl.ShowLapMarkersOnRoute));
            pluginNode.SetAttribute(xmlTags.showElevationShadingOverlay, XmlConvert.ToString(Preferences.RouteControl.ShowElevationShadingOverlay));

            e = xmlDoc.CreateElement(xmlTags.RouteEditingPreferences);
            Preferences.RouteControl.EditingPreferences.WriteXml(xmlDoc, e);
            pluginNode.AppendChild(e);
        }

        #endregion
    }
}
