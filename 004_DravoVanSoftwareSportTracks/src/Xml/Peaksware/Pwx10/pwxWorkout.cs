using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System;
namespace DravoVanSoftware.SportTracks.Xml.Peaksware.Pwx10 {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.peaksware.com/PWX/1/0")]
    public partial class minMaxAvg {
        
        private float maxField;
        
        private bool maxFieldSpecified;
        
        private float minField;
        
        private bool minFieldSpecified;

        private float avgField;

        private bool avgFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float max {
            get {
                return this.maxField;
            }
            set {
                this.maxField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maxSpecified {
            get {
                return this.maxFieldSpecified;
            }
            set {
                this.maxFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float min {
            get {
                return this.minField;
            }
            set {
                this.minField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool minSpecified {
            get {
                return this.minFieldSpecified;
            }
            set {
                this.minFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float avg {
            get {
                return this.avgField;
            }
            set {
                this.avgField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool avgSpecified {
            get {
                return this.avgFieldSpecified;
            }
            set {
                this.avgFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.peaksware.com/PWX/1/0")]
    public partial class summaryData {
        
        private double beginningField;
        
        private double durationField;
        
        private double durationstoppedField;
        
        private bool durationstoppedFieldSpecified;
        
        private int workField;
        
        private bool workFieldSpecified;
        
        private float tssField;
        
        private bool tssFieldSpecified;
        
        private int normalizedPowerField;
        
        private bool normalizedPowerFieldSpecified;
        
        private minMaxAvg hrField;
        
        private minMaxAvg spdField;
        
        private minMaxAvg pwrField;
        
        private minMaxAvg torqField;
        
        private minMaxAvg cadField;
        
        private float distField;
        
        private bool distFieldSpecified;
        
        private minMaxAvg altField;
        
        private minMaxAvg tempField;
        
        private int variabilityIndexField;
        
        private bool variabilityIndexFieldSpecified;
        
        private float climbingelevationField;
        
        private bool climbingelevationFieldSpecified;
        
        /// <remarks/>
        public double beginning {
            get {
                return this.beginningField;
            }
            set {
                this.beginningField = value;
            }
        }
        
        /// <remarks/>
        public double duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
            }
        }
        
        /// <remarks/>
        public double durationstopped {
            get {
                return this.durationstoppedField;
            }
            set {
                this.durationstoppedField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool durationstoppedSpecified {
            get {
                return this.durationstoppedFieldSpecified;
            }
            set {
                this.durationstoppedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int work {
            get {
                return this.workField;
            }
            set {
                this.workField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool workSpecified {
            get {
                return this.workFieldSpecified;
            }
            set {
                this.workFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float tss {
            get {
                return this.tssField;
            }
            set {
                this.tssField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tssSpecified {
            get {
                return this.tssFieldSpecified;
            }
            set {
                this.tssFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int normalizedPower {
            get {
                return this.normalizedPowerField;
            }
            set {
                this.normalizedPowerField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool normalizedPowerSpecified {
            get {
                return this.normalizedPowerFieldSpecified;
            }
            set {
                this.normalizedPowerFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public minMaxAvg hr {
            get {
                return this.hrField;
            }
            set {
                this.hrField = value;
            }
        }
        
        /// <remarks/>
        public minMaxAvg spd {
            get {
                return this.spdField;
            }
            set {
                this.spdField = value;
            }
        }
        
        /// <remarks/>
        public minMaxAvg pwr {
            get {
                return this.pwrField;
            }
            set {
                this.pwrField = value;
            }
        }
        
        /// <remarks/>
        public minMaxAvg torq {
            get {
                return this.torqField;
            }
            set {
                this.torqField = value;
            }
        }
        
        /// <remarks/>
        public minMaxAvg cad {
            get {
                return this.cadField;
            }
            set {
                this.cadField = value;
            }
        }
        
        /// <remarks/>
        public float dist {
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
        public minMaxAvg alt {
            get {
                return this.altField;
            }
            set {
                this.altField = value;
            }
        }
        
        /// <remarks/>
        public minMaxAvg temp {
            get {
                return this.tempField;
            }
            set {
                this.tempField = value;
            }
        }
        
        /// <remarks/>
        public int variabilityIndex {
            get {
                return this.variabilityIndexField;
            }
            set {
                this.variabilityIndexField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool variabilityIndexSpecified {
            get {
                return this.variabilityIndexFieldSpecified;
            }
            set {
                this.variabilityIndexFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float climbingelevation {
            get {
                return this.climbingelevationField;
            }
            set {
                this.climbingelevationField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool climbingelevationSpecified {
            get {
                return this.climbingelevationFieldSpecified;
            }
            set {
                this.climbingelevationFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.peaksware.com/PWX/1/0")]
    public partial class device {
        
        private string makeField;
        
        private string modelField;
        
        private float stopdetectionsettingField;
        
        private bool stopdetectionsettingFieldSpecified;
        
        private float elevationchangesettingField;
        
        private bool elevationchangesettingFieldSpecified;
        
        private deviceExtension extensionField;
        
        private string idField;
        
        /// <remarks/>
        public string make {
            get {
                return this.makeField;
            }
            set {
                this.makeField = value;
            }
        }
        
        /// <remarks/>
        public string model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
        
        /// <remarks/>
        public float stopdetectionsetting {
            get {
                return this.stopdetectionsettingField;
            }
            set {
                this.stopdetectionsettingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool stopdetectionsettingSpecified {
            get {
                return this.stopdetectionsettingFieldSpecified;
            }
            set {
                this.stopdetectionsettingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float elevationchangesetting {
            get {
                return this.elevationchangesettingField;
            }
            set {
                this.elevationchangesettingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool elevationchangesettingSpecified {
            get {
                return this.elevationchangesettingFieldSpecified;
            }
            set {
                this.elevationchangesettingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public deviceExtension extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.peaksware.com/PWX/1/0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class deviceExtension {
        
        private System.Xml.XmlElement[] anyField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.peaksware.com/PWX/1/0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class pwxWorkoutSegment {
        
        private string nameField;
        
        private summaryData summarydataField;
        
        private pwxWorkoutSegmentExtension extensionField;
        
        /// <remarks/>
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public summaryData summarydata {
            get {
                return this.summarydataField;
            }
            set {
                this.summarydataField = value;
            }
        }
        
        /// <remarks/>
        public pwxWorkoutSegmentExtension extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.peaksware.com/PWX/1/0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class pwxWorkoutSegmentExtension {
        
        private System.Xml.XmlElement[] anyField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.peaksware.com/PWX/1/0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class pwxWorkoutSample {
        
        private float timeoffsetField;
        
        private byte hrField;
        
        private bool hrFieldSpecified;
        
        private float spdField;
        
        private bool spdFieldSpecified;
        
        private short pwrField;
        
        private bool pwrFieldSpecified;
        
        private float torqField;
        
        private bool torqFieldSpecified;
        
        private byte cadField;
        
        private bool cadFieldSpecified;
        
        private float distField;
        
        private bool distFieldSpecified;
        
        private float latField;
        
        private bool latFieldSpecified;
        
        private float lonField;
        
        private bool lonFieldSpecified;
        
        private float altField;
        
        private bool altFieldSpecified;
        
        private float tempField;
        
        private bool tempFieldSpecified;
        
        private System.DateTime timeField;
        
        private bool timeFieldSpecified;
        
        private pwxWorkoutSampleExtension extensionField;
        
        /// <remarks/>
        public float timeoffset {
            get {
                return this.timeoffsetField;
            }
            set {
                this.timeoffsetField = value;
            }
        }
        
        /// <remarks/>
        public byte hr {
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
        public float spd {
            get {
                return this.spdField;
            }
            set {
                this.spdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool spdSpecified {
            get {
                return this.spdFieldSpecified;
            }
            set {
                this.spdFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public short pwr {
            get {
                return this.pwrField;
            }
            set {
                this.pwrField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pwrSpecified {
            get {
                return this.pwrFieldSpecified;
            }
            set {
                this.pwrFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float torq {
            get {
                return this.torqField;
            }
            set {
                this.torqField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool torqSpecified {
            get {
                return this.torqFieldSpecified;
            }
            set {
                this.torqFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public byte cad {
            get {
                return this.cadField;
            }
            set {
                this.cadField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cadSpecified {
            get {
                return this.cadFieldSpecified;
            }
            set {
                this.cadFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float dist {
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
        public float lat {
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
        public float lon {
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
        public float alt {
            get {
                return this.altField;
            }
            set {
                this.altField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool altSpecified {
            get {
                return this.altFieldSpecified;
            }
            set {
                this.altFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float temp {
            get {
                return this.tempField;
            }
            set {
                this.tempField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tempSpecified {
            get {
                return this.tempFieldSpecified;
            }
            set {
                this.tempFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool timeSpecified {
            get {
                return this.timeFieldSpecified;
            }
            set {
                this.timeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public pwxWorkoutSampleExtension extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.peaksware.com/PWX/1/0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class pwxWorkoutSampleExtension {
        
        private System.Xml.XmlElement[] anyField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.peaksware.com/PWX/1/0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class pwxWorkoutExtension {
        
        private System.Xml.XmlElement[] anyField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.peaksware.com/PWX/1/0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class pwxExtension {
        
        private System.Xml.XmlElement[] anyField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }
}
