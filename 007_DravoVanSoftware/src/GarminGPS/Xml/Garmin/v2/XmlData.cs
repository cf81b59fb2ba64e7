namespace GarminGPS.Xml.Garmin.v2 {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2")]
    public enum TriggerMethod_t {
        
        Manual,
        
        Distance,
        
        Location,
        
        Time,
        
        HeartRate,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2")]
    public enum SensorState_t {
        
        Present,
        
        Absent,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2")]
    public enum BuildType_t {
        
        Internal,
        
        Alpha,
        
        Beta,
        
        Release,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2")]
    public enum Intensity_t {
        
        Active,
        
        Resting,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2")]
    public enum Sport_t {
        
        Running,
        
        Biking,
        
        Other,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2")]
    public enum CoursePointType_t {
        
        Generic,
        
        Summit,
        
        Valley,
        
        Water,
        
        Food,
        
        Danger,
        
        Left,
        
        Right,
        
        Straight,
        
        [System.Xml.Serialization.XmlEnumAttribute("First Aid")]
        FirstAid,
        
        [System.Xml.Serialization.XmlEnumAttribute("4th Category")]
        Item4thCategory,
        
        [System.Xml.Serialization.XmlEnumAttribute("3rd Category")]
        Item3rdCategory,
        
        [System.Xml.Serialization.XmlEnumAttribute("2nd Category")]
        Item2ndCategory,
        
        [System.Xml.Serialization.XmlEnumAttribute("1st Category")]
        Item1stCategory,
        
        [System.Xml.Serialization.XmlEnumAttribute("Hors Category")]
        HorsCategory,
        
        Sprint,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2")]
    public enum SpeedType_t {
        
        Pace,
        
        Speed,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2")]
    public enum TrainingType_t {
        
        Workout,
        
        Course,
    }
}
