//------------------------------------------------------------------------------
// Strongly-typed resource class: reads Resources.resx beside it.
//------------------------------------------------------------------------------

namespace DravoVanSoftware.SportTracks.Device.GarminAPI.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DravoVanSoftware.SportTracks.Device.GarminAPI.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string Communicator_Plugin_Initialize_NoInternet {
            get {
                return ResourceManager.GetString("Communicator_Plugin_Initialize_NoInternet", resourceCulture);
            }
        }
        
        internal static string DeviceConfigurationDlg_chkImportOnlyNew_Text {
            get {
                return ResourceManager.GetString("DeviceConfigurationDlg_chkImportOnlyNew_Text", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Device {
            get {
                object obj = ResourceManager.GetObject("Image_48_Device", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Edge200 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Edge200", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Edge305 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Edge305", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Edge500 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Edge500", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Edge510 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Edge510", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Edge705 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Edge705", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Edge800 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Edge800", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Edge810 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Edge810", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner201 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner201", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner205 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner205", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner210 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner210", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner301 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner301", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner305 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner305", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner310XT {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner310XT", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner405 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner405", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner410 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner410", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner50 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner50", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner60 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner60", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner610 {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner610", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Image_48_Forerunner910XT {
            get {
                object obj = ResourceManager.GetObject("Image_48_Forerunner910XT", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Label_Recovery_HeartRate {
            get {
                return ResourceManager.GetString("Label_Recovery_HeartRate", resourceCulture);
            }
        }
        
        internal static string Label_Recovery_HeartRate_Decrease {
            get {
                return ResourceManager.GetString("Label_Recovery_HeartRate_Decrease", resourceCulture);
            }
        }
        
        internal static string Label_Total_Training_Effect {
            get {
                return ResourceManager.GetString("Label_Total_Training_Effect", resourceCulture);
            }
        }
        
        internal static string No_Devices_Found {
            get {
                return ResourceManager.GetString("No_Devices_Found", resourceCulture);
            }
        }
    }
}
