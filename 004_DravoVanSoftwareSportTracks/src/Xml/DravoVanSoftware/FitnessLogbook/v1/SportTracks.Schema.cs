namespace DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v1 {
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.ComponentModel;
    using System;
    using System.Diagnostics;
    using System.Xml;
    using System.CodeDom.Compiler;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1", IsNullable=false)]
    public class pt {
        
        private decimal tmField;
        
        private decimal latField;

        private bool latFieldSpecified;
        
        private decimal lonField;

        private bool lonFieldSpecified;
        
        private decimal eleField;

        private bool eleFieldSpecified;
        
        private decimal distField;

        private bool distFieldSpecified;
        
        private decimal hrField;
        
        private bool hrFieldSpecified;
        
        private decimal cadenceField;
        
        private bool cadenceFieldSpecified;

        private decimal powerField;

        private bool powerFieldSpecified;
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal tm {
            get {
                return this.tmField;
            }
            set {
                this.tmField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal lat {
            get {
                return this.latField;
            }
            set {
                this.latField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool latSpecified {
            get {
                return this.latFieldSpecified;
            }
            set {
                this.latFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal lon {
            get {
                return this.lonField;
            }
            set {
                this.lonField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lonSpecified {
            get {
                return this.lonFieldSpecified;
            }
            set {
                this.lonFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal ele {
            get {
                return this.eleField;
            }
            set {
                this.eleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool eleSpecified {
            get {
                return this.eleFieldSpecified;
            }
            set {
                this.eleFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal dist {
            get {
                return this.distField;
            }
            set {
                this.distField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool distSpecified {
            get {
                return this.distFieldSpecified;
            }
            set {
                this.distFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal hr {
            get {
                return this.hrField;
            }
            set {
                this.hrField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool hrSpecified {
            get {
                return this.hrFieldSpecified;
            }
            set {
                this.hrFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal cadence {
            get {
                return this.cadenceField;
            }
            set {
                this.cadenceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cadenceSpecified {
            get {
                return this.cadenceFieldSpecified;
            }
            set {
                this.cadenceFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal power {
            get {
                return this.powerField;
            }
            set {
                this.powerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool powerSpecified {
            get {
                return this.powerFieldSpecified;
            }
            set {
                this.powerFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1", IsNullable=false)]
    public class Pause {
        
        private System.DateTime endTimeField;
        
        private System.DateTime startTimeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime EndTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime StartTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1", IsNullable=false)]
    public class Marker {
        
        private decimal distField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal dist {
            get {
                return this.distField;
            }
            set {
                this.distField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1", IsNullable=false)]
    public class Laps {
        
        private Lap[] lapField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Lap")]
        public Lap[] Lap {
            get {
                return this.lapField;
            }
            set {
                this.lapField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1", IsNullable=false)]
    public class EquipmentUsed {
        
        private EquipmentItem[] equipmentItemField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("EquipmentItem")]
        public EquipmentItem[] EquipmentItem {
            get {
                return this.equipmentItemField;
            }
            set {
                this.equipmentItemField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1", IsNullable=false)]
    public class DistanceMarkers {
        
        private Marker[] markerField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Marker")]
        public Marker[] Marker {
            get {
                return this.markerField;
            }
            set {
                this.markerField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.dravovansoftware.com/xmlschemas/FitnessLogbook/v1", IsNullable=false)]
    public class TrackClock {
        
        private Pause[] pauseField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Pause")]
        public Pause[] Pause {
            get {
                return this.pauseField;
            }
            set {
                this.pauseField = value;
            }
        }
    }
}
