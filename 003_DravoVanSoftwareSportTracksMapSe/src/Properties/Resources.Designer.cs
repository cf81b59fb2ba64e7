//------------------------------------------------------------------------------
// Strongly-typed resource class of the plug-in: reads Resources.resx beside it.
//------------------------------------------------------------------------------

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DravoVanSoftware.SportTracks.MapServer.Terraserver.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AerialMapProvider_Name {
            get {
                return ResourceManager.GetString("AerialMapProvider_Name", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Image_USGSLogo {
            get {
                object obj = ResourceManager.GetObject("Image_USGSLogo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string MapOptionsPage_chkAerial_Text {
            get {
                return ResourceManager.GetString("MapOptionsPage_chkAerial_Text", resourceCulture);
            }
        }
        
        internal static string MapOptionsPage_chkTopo_Text {
            get {
                return ResourceManager.GetString("MapOptionsPage_chkTopo_Text", resourceCulture);
            }
        }
        
        internal static string MapOptionsPage_chkUrban_Text {
            get {
                return ResourceManager.GetString("MapOptionsPage_chkUrban_Text", resourceCulture);
            }
        }
        
        internal static string MapOptionsPage_lblDescription_Text {
            get {
                return ResourceManager.GetString("MapOptionsPage_lblDescription_Text", resourceCulture);
            }
        }
        
        internal static string MapOptionsPage_PageName {
            get {
                return ResourceManager.GetString("MapOptionsPage_PageName", resourceCulture);
            }
        }
        
        internal static string TopoMapProvider_Name {
            get {
                return ResourceManager.GetString("TopoMapProvider_Name", resourceCulture);
            }
        }
        
        internal static string UrbanMapProvider_Name {
            get {
                return ResourceManager.GetString("UrbanMapProvider_Name", resourceCulture);
            }
        }
    }
}
