//------------------------------------------------------------------------------
// Strongly-typed resource class: reads Resources.resx beside it.
//------------------------------------------------------------------------------

namespace DravoVanSoftware.SportTracks.Device.GarminGPS.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DravoVanSoftware.SportTracks.Device.GarminGPS.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string Communicator_Plugin_Initialize_Error {
            get {
                return ResourceManager.GetString("Communicator_Plugin_Initialize_Error", resourceCulture);
            }
        }
        
        internal static string CourseExportConfiguration_lblRoute_Text {
            get {
                return ResourceManager.GetString("CourseExportConfiguration_lblRoute_Text", resourceCulture);
            }
        }
        
        internal static string CourseExportConfiguration_lblSpeed_Text {
            get {
                return ResourceManager.GetString("CourseExportConfiguration_lblSpeed_Text", resourceCulture);
            }
        }
        
        internal static string CourseExportConfiguration_Text {
            get {
                return ResourceManager.GetString("CourseExportConfiguration_Text", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Image_16_Device {
            get {
                object obj = ResourceManager.GetObject("Image_16_Device", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string No_Devices_Found {
            get {
                return ResourceManager.GetString("No_Devices_Found", resourceCulture);
            }
        }
        
        internal static string PromptForDevice_lblDevice_Text {
            get {
                return ResourceManager.GetString("PromptForDevice_lblDevice_Text", resourceCulture);
            }
        }
        
        internal static string PromptForDevice_Text {
            get {
                return ResourceManager.GetString("PromptForDevice_Text", resourceCulture);
            }
        }
    }
}
