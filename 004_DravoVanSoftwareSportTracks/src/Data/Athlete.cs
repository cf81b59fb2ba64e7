/*
 * Holds one athlete's profile (name, sex, birth date, height) and a dated history of body, health
 * and diary values, each in its own date-keyed sorted dictionary where a key exists only while
 * that date has a meaningful value. ReadXml and WriteXml convert this state to and from an XML
 * element. Per-date entry objects and LastAthleteInfoEntry read and write the same dictionaries,
 * largely through the trial-checked accessors. Most history changes pass through SetValue,
 * ClearValue or the custom-data helpers. These recompute the trial cutoff date (the newest entry
 * date minus a set number of months) and raise PropertyChanged through OnPropertyChanged. When the
 * application is unlicensed, dates before that cutoff are hidden from reads, left out of totals
 * and rejected on writes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using System.Xml;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// Implements IAthleteInfoEntries itself, so InfoEntries hands back this same object rather
    /// than a separate collection.
    /// </summary>
    class Athlete : IAthlete, INotifyPropertyChanged, IExtensionData, IAthleteInfoEntries
    {
        // We always store in metric units, so define the data storage units here.

        public const DravoVanSoftware.Common.Data.Measurement.Length.Units HeightValueUnits = Length.Units.Centimeter;
        public const Weight.Units WeightValueUnits = Weight.Units.Kilogram;

        /// <summary>
        /// Attribute and element names shared by ReadXml and WriteXml; renaming one changes the
        /// file format both methods depend on.
        /// </summary>
        private class xmlTags
        {
            public const string referenceId = "referenceId";
            public const string name = "name";
            public const string sex = "sex";
            public const string dateOfBirth = "dateOfBirth";
            public const string heightCentimeters = "heightCentimeters";
            public const string date = "date";
            public const string weight = "weight";
            public const string bodyFatPct = "bodyFatPct";
            public const string bmi = "bmi";
            public const string skinFold = "skinFold";
            public const string minHR = "minHR";
            public const string maxHR = "maxHR";
            public const string systolicBP = "systolicBP";
            public const string diastolicBP = "diastolicBP";
            public const string calories = "calories";
            public const string mood = "mood";
            public const string sleepHours = "sleepHours";
            public const string sleepQuality = "sleepQuality";
            public const string injured = "injured";
            public const string injuredText = "injuredText";
            public const string sick = "sick";
            public const string sickText = "sickText";
            public const string missed = "missed";
            public const string missedText = "missedText";
            public const string diaryText = "diaryText";
            /// <summary>
            /// Attribute on each CustomData Value element that holds the field definition's Id as a
            /// string; ReadXml matches it against Id.ToString() of the known definitions.
            /// </summary>
            public const string customDataField = "f";

            public const string Metadata = "Metadata";

            /// <summary>
            /// History holds one Entry element per date; Photo, ExtensionData and CustomData are
            /// optional children of an Entry, and ExtensionData can also appear directly under the
            /// athlete node.
            /// </summary>
            public const string History = "History";
            public const string Entry = "Entry";
            public const string Photo = "Photo";
            public const string ExtensionData = "ExtensionData";
            public const string CustomData = "CustomData";
            public const string Value = "Value";
        }

        /// <summary>
        /// Fills this athlete from an athlete element, with nsmgr mapping the ns prefix used in
        /// every XPath query. Profile attributes are read first, then each History/Entry, then
        /// athlete-level extension data, and the metadata last. It returns true whenever it
        /// finishes. Parse errors in sex or birth date are absorbed, but others, such as a bad
        /// entry date, propagate to the caller.
        /// </summary>
        public bool ReadXml(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            try
            {
                // While loadingHistory is set, SetValue and ClearValue skip recalculating the
                // trial cutoff and OnPropertyChanged does not stamp the metadata as modified.
                // Every entry is therefore stored under the same rules, and the cutoff is computed
                // once in the finally block.
                loadingHistory = true;

                // Replaces the GUID set by the constructor with the stored value; GetAttribute
                // yields an empty string when the attribute is absent.
                referenceId = node.GetAttribute(xmlTags.referenceId);

                name = node.GetAttribute(xmlTags.name);

                string attrValue = node.GetAttribute(xmlTags.sex);
                // Sex is parsed only when the attribute has text. The current value is passed as
                // the fallback and any exception is swallowed, so a bad value leaves the sex as it
                // was (Undefined for a new athlete).
                if (attrValue != null && attrValue.Length > 0)
                {
                    try
                    {
                        sex = XmlUtils.ReadEnumAttrib<AthleteSex>(node, xmlTags.sex, sex);
                    }
                    catch { }
                }

                attrValue = node.GetAttribute(xmlTags.dateOfBirth);
                if (attrValue != null && attrValue.Length > 0)
                {
                    try
                    {
                        // The time part is dropped with .Date; a malformed value resets the birth
                        // date to DateTime.MinValue, which WriteXml treats as unset and omits.
                        dateOfBirth = XmlConvert.ToDateTime(attrValue, XmlDateTimeSerializationMode.Unspecified).Date;
                    }
                    catch
                    {
                        dateOfBirth = DateTime.MinValue;
                    }
                }

                // The current height is passed as the fallback, so a missing attribute keeps
                // whatever value the athlete already has.
                heightCentimeters = XmlUtils.ReadFloatAttrib(node, xmlTags.heightCentimeters, heightCentimeters);

                XmlNodeList historyNodeList = node.SelectNodes(@"ns:History/ns:Entry", nsmgr);

                // Each entry's date is parsed without time-zone conversion and becomes the key in
                // every dictionary touched below. A missing or malformed date attribute makes
                // XmlConvert throw, ending the load after the finally block runs.
                foreach (XmlElement entryNode in historyNodeList)
                {
                    DateTime date = XmlConvert.ToDateTime(entryNode.GetAttribute(xmlTags.date), XmlDateTimeSerializationMode.Unspecified);

                    // Absent attributes are read as the same empty values WriteXml skips (NaN, 0,
                    // false, empty text), and the InternalSet methods turn those into removals.
                    // Only values actually present in the file create dictionary keys.
                    InternalSetFloatValue(weight, date, XmlUtils.ReadFloatAttrib(entryNode, xmlTags.weight, float.NaN));
                    InternalSetFloatValue(bodyFatPct, date, XmlUtils.ReadFloatAttrib(entryNode, xmlTags.bodyFatPct, float.NaN));
                    InternalSetFloatValue(bmi, date, XmlUtils.ReadFloatAttrib(entryNode, xmlTags.bmi, float.NaN));
                    InternalSetFloatValue(skinfold, date, XmlUtils.ReadFloatAttrib(entryNode, xmlTags.skinFold, float.NaN));
                    InternalSetFloatValue(minHR, date, XmlUtils.ReadFloatAttrib(entryNode, xmlTags.minHR, float.NaN));
                    InternalSetFloatValue(maxHR, date, XmlUtils.ReadFloatAttrib(entryNode, xmlTags.maxHR, float.NaN));
                    InternalSetFloatValue(systolicBP, date, XmlUtils.ReadFloatAttrib(entryNode, xmlTags.systolicBP, float.NaN));
                    InternalSetFloatValue(diastolicBP, date, XmlUtils.ReadFloatAttrib(entryNode, xmlTags.diastolicBP, float.NaN));
                    InternalSetFloatValue(calories, date, XmlUtils.ReadFloatAttrib(entryNode, xmlTags.calories, float.NaN));
                    InternalSetIntValue(mood, date, XmlUtils.ReadAttrib(entryNode, xmlTags.mood, 0));
                    InternalSetFloatValue(sleepHours, date, XmlUtils.ReadFloatAttrib(entryNode, xmlTags.sleepHours, float.NaN));
                    InternalSetIntValue(sleepQuality, date, XmlUtils.ReadAttrib(entryNode, xmlTags.sleepQuality, 0));
                    InternalSetBoolValue(injured, date, XmlUtils.ReadAttrib(entryNode, xmlTags.injured, false));
                    InternalSetStringValue(injuredText, date, entryNode.GetAttribute(xmlTags.injuredText));
                    InternalSetBoolValue(sick, date, XmlUtils.ReadAttrib(entryNode, xmlTags.sick, false));
                    InternalSetStringValue(sickText, date, entryNode.GetAttribute(xmlTags.sickText));
                    InternalSetBoolValue(missed, date, XmlUtils.ReadAttrib(entryNode, xmlTags.missed, false));
                    InternalSetStringValue(missedText, date, entryNode.GetAttribute(xmlTags.missedText));
                    InternalSetStringValue(diaryText, date, entryNode.GetAttribute(xmlTags.diaryText));

                    // Only the first Photo child is read; a null result from CachedImage.ReadXml
                    // leaves the date without a photo.
                    XmlNode photoNode = entryNode.SelectSingleNode(@"ns:Photo", nsmgr);
                    if (photoNode != null)
                    {
                        CachedImage webImage = CachedImage.ReadXml(xmlDoc, nsmgr, (XmlElement)photoNode);
                        if (webImage != null)
                        {
                            SetWebImageValue(photos, date, webImage);
                        }
                    }

                    // Entry extension data is attached only when its ReadXml reports success;
                    // InternalSetEntryExtensionData also subscribes this athlete to its
                    // DataChanged event.
                    XmlNode extDataNode = entryNode.SelectSingleNode(@"ns:ExtensionData", nsmgr);
                    if (extDataNode != null)
                    {
                        ExtensionData extensionData = new ExtensionData();
                        if (extensionData.ReadXml(xmlDoc, nsmgr, (XmlElement)extDataNode))
                        {
                            InternalSetEntryExtensionData(date, extensionData);
                        }
                    }

                    XmlNodeList valNodeList = entryNode.SelectNodes(@"ns:CustomData/ns:Value", nsmgr);
                    if (valNodeList != null)
                    {
                        // Field definitions for athlete info entries come from the logbook and are
                        // indexed by their Id string, so each Value element's f attribute can be
                        // matched; this index is rebuilt inside the entry loop.
                        IList<ICustomDataFieldDefinition> fieldDefinitions = CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IAthleteInfoEntry));
                        IDictionary<string, ICustomDataFieldDefinition> fieldDefinitionsByStringId = new Dictionary<string, ICustomDataFieldDefinition>();
                        foreach (ICustomDataFieldDefinition fieldDefinition in fieldDefinitions)
                        {
                            fieldDefinitionsByStringId.Add(fieldDefinition.Id.ToString(), fieldDefinition);
                        }

                        foreach (XmlElement valNode in valNodeList)
                        {
                            string customId = valNode.GetAttribute(xmlTags.customDataField);
                            // Values whose field id matches no current definition are skipped, as
                            // are values the field's data type loads as null, so custom data for
                            // unknown fields is not kept after loading.
                            if (fieldDefinitionsByStringId.ContainsKey(customId))
                            {
                                ICustomDataFieldDefinition fieldDefinition = fieldDefinitionsByStringId[customId];
                                object value = fieldDefinition.DataType.LoadValue(valNode);
                                if (value != null)
                                {
                                    // Passing customDataPropertyChangeSubject makes the
                                    // collection's change notifications reach this athlete as an
                                    // InfoEntries change.
                                    InternalSetCustomDataValue(customDataPropertyChangeSubject, date, fieldDefinition, value);
                                }
                            }
                        }
                    }

                }

                // Athlete-level extension data replaces the empty instance created by the
                // constructor; SetExtensionData moves the DataChanged subscription to the new
                // object.
                XmlNode athleteExtDataNode = node.SelectSingleNode(@"ns:ExtensionData", nsmgr);
                if (athleteExtDataNode != null)
                {
                    ExtensionData athleteExtensionData = new ExtensionData();
                    if (athleteExtensionData.ReadXml(xmlDoc, nsmgr, (XmlElement)athleteExtDataNode))
                    {
                        SetExtensionData(athleteExtensionData);
                    }
                }
            }
            finally
            {
                // Runs even when loading throws, so the flag cannot stay set; the cutoff is then
                // computed once from the full set of loaded dates.
                loadingHistory = false;
                RecalculateTrialHistoryCutoffDate();
            }

            // The metadata read from the Metadata child replaces the current object only after
            // history loading has finished.
            metadata = ItemMetadata.ReadXml(xmlDoc, nsmgr, (XmlElement)node.SelectSingleNode(@"ns:Metadata", nsmgr));

            return true;
        }

        /// <summary>
        /// Writes this athlete into an existing element. The reference id and a Metadata child are
        /// always written, profile attributes only when set, then a History element with one Entry
        /// per known date, and athlete-level ExtensionData only when it is not empty. Unset values
        /// are omitted rather than written as defaults, matching how ReadXml restores them as
        /// empty.
        /// </summary>
        public void WriteXml(XmlDocument xmlDoc, XmlElement node)
        {
            node.SetAttribute(xmlTags.referenceId, referenceId);
            XmlElement metadataNode = xmlDoc.CreateElement(xmlTags.Metadata);
            node.AppendChild(metadataNode);
            ItemMetadata.WriteXml(metadata, xmlDoc, metadataNode);

            // Each profile attribute is written only when it differs from its unset value: empty
            // name, Undefined sex, MinValue birth date, NaN height.
            if (name.Length > 0) node.SetAttribute(xmlTags.name, name);

            if (sex != AthleteSex.Undefined) node.SetAttribute(xmlTags.sex, sex.ToString());

            if (dateOfBirth != DateTime.MinValue) node.SetAttribute(xmlTags.dateOfBirth, XmlConvert.ToString(dateOfBirth.Date, XmlDateTimeSerializationMode.Unspecified));

            if (!float.IsNaN(heightCentimeters)) node.SetAttribute(xmlTags.heightCentimeters, XmlConvert.ToString(heightCentimeters));

            XmlElement historyNode = xmlDoc.CreateElement(xmlTags.History);
            node.AppendChild(historyNode);

            // Uses AllEntryDates rather than EntryDates, so dates hidden by the trial cutoff are
            // still saved; entries come out in that list's order, which is not sorted overall.
            IList<DateTime> dates = AllEntryDates;

            foreach (DateTime date in dates)
            {
                XmlElement entryNode = xmlDoc.CreateElement(xmlTags.Entry);
                historyNode.AppendChild(entryNode);

                entryNode.SetAttribute(xmlTags.date, XmlConvert.ToString(date, XmlDateTimeSerializationMode.Unspecified));

                // The SetAttributeFrom helpers skip NaN, 0, false and empty text, so an Entry
                // holds only the fields recorded on that date.
                SetAttributeFromFloat(entryNode, xmlTags.weight, InternalGetValue(weight, date, float.NaN));
                SetAttributeFromFloat(entryNode, xmlTags.bodyFatPct, InternalGetValue(bodyFatPct, date, float.NaN));
                SetAttributeFromFloat(entryNode, xmlTags.bmi, InternalGetValue(bmi, date, float.NaN));
                SetAttributeFromFloat(entryNode, xmlTags.skinFold, InternalGetValue(skinfold, date, float.NaN));
                SetAttributeFromFloat(entryNode, xmlTags.minHR, InternalGetValue(minHR, date, float.NaN));
                SetAttributeFromFloat(entryNode, xmlTags.maxHR, InternalGetValue(maxHR, date, float.NaN));
                SetAttributeFromFloat(entryNode, xmlTags.systolicBP, InternalGetValue(systolicBP, date, float.NaN));
                SetAttributeFromFloat(entryNode, xmlTags.diastolicBP, InternalGetValue(diastolicBP, date, float.NaN));
                SetAttributeFromFloat(entryNode, xmlTags.calories, InternalGetValue(calories, date, float.NaN));
                SetAttributeFromInt(entryNode, xmlTags.mood, InternalGetValue(mood, date, 0));
                SetAttributeFromFloat(entryNode, xmlTags.sleepHours, InternalGetValue(sleepHours, date, float.NaN));
                SetAttributeFromInt(entryNode, xmlTags.sleepQuality, InternalGetValue(sleepQuality, date, 0));
                SetAttributeFromBool(entryNode, xmlTags.injured, InternalGetValue(injured, date, false));
                SetAttributeFromString(entryNode, xmlTags.injuredText, InternalGetValue(injuredText, date, ""));
                SetAttributeFromBool(entryNode, xmlTags.sick, InternalGetValue(sick, date, false));
                SetAttributeFromString(entryNode, xmlTags.sickText, InternalGetValue(sickText, date, ""));
                SetAttributeFromBool(entryNode, xmlTags.missed, InternalGetValue(missed, date, false));
                SetAttributeFromString(entryNode, xmlTags.missedText, InternalGetValue(missedText, date, ""));
                SetAttributeFromString(entryNode, xmlTags.diaryText, InternalGetValue(diaryText, date, ""));

                // InternalGetValue returns the stored CachedImage, or null when the date has no
                // photo.
                CachedImage currentPhoto = InternalGetValue(photos, date, null);
                if (currentPhoto != null)
                {
                    XmlElement photoEntryNode = xmlDoc.CreateElement(xmlTags.Photo);
                    CachedImage.WriteXml(currentPhoto, xmlDoc, photoEntryNode);
                    entryNode.AppendChild(photoEntryNode);
                }

                // Extension and custom data are written only when the date has a non-empty
                // collection, since an emptied collection can still be keyed by that date.
                if (historyExtensionData.ContainsKey(date))
                {
                    ExtensionData entryExtensionData = historyExtensionData[date];
                    if (!entryExtensionData.Empty)
                    {
                        XmlElement extDataNode = xmlDoc.CreateElement(xmlTags.ExtensionData);
                        entryNode.AppendChild(extDataNode);
                        entryExtensionData.WriteXml(xmlDoc, extDataNode);
                    }
                }

                if (historyCustomData.ContainsKey(date))
                {
                    CustomDataFieldCollection customData = historyCustomData[date];
                    if (!customData.Empty)
                    {
                        XmlElement customDataNode = xmlDoc.CreateElement(xmlTags.CustomData);
                        entryNode.AppendChild(customDataNode);

                        // Each custom value becomes a Value element whose f attribute is the field
                        // definition's Id string, with the data type writing the value itself;
                        // ReadXml reverses this by matching that string.
                        foreach (KeyValuePair<ICustomDataFieldDefinition, object> pair in customData.Data)
                        {
                            XmlElement valNode = xmlDoc.CreateElement(xmlTags.Value);
                            customDataNode.AppendChild(valNode);
                            valNode.SetAttribute(xmlTags.customDataField, pair.Key.Id.ToString());
                            pair.Key.DataType.StoreValue(valNode, pair.Value);
                        }
                    }
                }
            }

            if (!extensionData.Empty)
            {
                XmlElement extDataNode = xmlDoc.CreateElement(xmlTags.ExtensionData);
                node.AppendChild(extDataNode);
                extensionData.WriteXml(xmlDoc, extDataNode);
            }

        }

        #region IExtensionData Members

        /// <summary>
        /// Athlete-level extension data is delegated to the ExtensionData held in extensionData,
        /// which the constructor installs and ReadXml may replace.
        /// </summary>
        public byte[] GetExtensionData(Guid id)
        {
            return extensionData.GetExtensionData(id);
        }

        public string GetExtensionText(Guid id)
        {
            return extensionData.GetExtensionText(id);
        }

        public void SetExtensionData(Guid id, byte[] data)
        {
            extensionData.SetExtensionData(id, data);
        }

        public void SetExtensionText(Guid id, string text)
        {
            extensionData.SetExtensionText(id, text);
        }

        #endregion

        #region INotifyPropertyChanged
        /// <summary>
        /// Explicit backing delegate for PropertyChanged, so OnPropertyChanged can test for
        /// subscribers and invoke it directly.
        /// </summary>
        private PropertyChangedEventHandler notifyPropChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { notifyPropChanged += value; }
            remove { notifyPropChanged -= value; }
        }
        #endregion

        #region IAthlete Members

        public string ReferenceId
        {
            get { return referenceId; }
        }

        public IItemMetadata Metadata
        {
            get { return metadata; }
        }

        /// <summary>
        /// The profile setters assign without comparing to the old value, so setting the same value
        /// again still raises PropertyChanged and updates the Modified time.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged(PropertyName.Name);
            }
        }

        public AthleteSex Sex
        {
            get
            {
                return sex;
            }
            set
            {
                sex = value;
                OnPropertyChanged(PropertyName.Sex);
            }
        }

        public DateTime DateOfBirth
        {
            get
            {
                return dateOfBirth;
            }
            set
            {
                dateOfBirth = value;
                OnPropertyChanged(PropertyName.DateOfBirth);
            }
        }

        public float HeightCentimeters
        {
            get
            {
                return heightCentimeters;
            }
            set
            {
                heightCentimeters = value;
                OnPropertyChanged(PropertyName.HeightCentimeters);
            }
        }

        /// <summary>
        /// Returns the most recent weight recorded on or before today, or 0 rather than NaN when
        /// there is none. AllEntryDates is unordered, so each date newer than the best so far is
        /// checked through EntryForDate, and dates whose entry reports NaN weight are passed over.
        /// Example: 70 on one day, 72 on a later past day and 75 dated tomorrow give 72.
        /// </summary>
        public float WeightKilograms
        {
            get 
            {
                IList<DateTime> dates = AllEntryDates;
                float currentWeight = 0;
                DateTime currentWeightDate = DateTime.MinValue;
                foreach (DateTime date in dates)
                {
                    if (date <= DateTime.Today && date > currentWeightDate)
                    {
                        float entryWeight = EntryForDate(date).WeightKilograms;
                        if (!float.IsNaN(entryWeight))
                        {
                            currentWeight = entryWeight;
                            currentWeightDate = date;
                        }
                    }
                }
                return currentWeight;
            }
        }

        public IAthleteInfoEntries InfoEntries
        {
            get { return this; }
        }

        #endregion

        #region IAthleteInfoEntries Members

        /// <summary>
        /// When unlicensed and a cutoff exists, only dates on or after the cutoff are returned, in
        /// AllEntryDates order; otherwise the full list is returned. A new list is built on every
        /// access.
        /// </summary>
        public IList<DateTime> EntryDates
        {
            get
            {
                IList<DateTime> dates = AllEntryDates;
                if (dates.Count > 0 && !Application.Instance.IsLicensed && EffectiveTrialCutoffDate != DateTime.MinValue)
                {
                    IList<DateTime> revisedDates = new List<DateTime>();
                    foreach (DateTime dt in dates)
                    {
                        if (dt >= EffectiveTrialCutoffDate)
                        {
                            revisedDates.Add(dt);
                        }
                    }
                    dates = revisedDates;
                }
                return dates;
            }
        }

        /// <summary>
        /// Builds a new entry view on every call; these per-date views are not cached.
        /// </summary>
        public IAthleteInfoEntry EntryForDate(DateTime date)
        {
            return new AthleteInfoEntry(this, date);
        }


        /// <summary>
        /// Get the data "last" known as of a specified date.  The data will be the most recently logged event prior to the specified date.
        /// </summary>
        public IAthleteInfoEntry LastEntryAsOfDate(DateTime date)
        {
            // Entries are cached per exact DateTime value, time of day included, and never
            // removed, so the cache grows with each distinct date asked for. The cache does not go
            // stale: a LastAthleteInfoEntry holds only the athlete and date and reads the
            // dictionaries on every property access.
            if (!cachedLastEntryAsOf.ContainsKey(date))
            {
                cachedLastEntryAsOf.Add(date, new LastAthleteInfoEntry(this, date));
            }
            return cachedLastEntryAsOf[date];
        }

        #endregion

        #region Athlete Specific Functions
        /// <summary>
        /// Values of 0 or less mean no mood and give an empty string; values above 3 are clamped to
        /// 3, so mood 5 looks up the resource named Data_Athlete_Mood_3_Text.
        /// </summary>
        public static string MoodText(int mood)
        {
            if (mood <= 0) return "";

            mood = Math.Min(mood, 3);
            return Resources.ResourceManager.GetString("Data_Athlete_Mood_" + mood + "_Text");
        }

        /// <summary>
        /// Same scheme as MoodText: 0 or less gives an empty string, and values above 3 use the
        /// level-3 resource text.
        /// </summary>
        public static string SleepQualityText(int quality)
        {
            if (quality <= 0) return "";

            quality = Math.Min(quality, 3);
            return Resources.ResourceManager.GetString("Data_Athlete_SleepQuality_" + quality + "_Text");
        }

        /// <summary>
        /// Sums calorie values dated from start to end inclusive and not before the trial cutoff;
        /// when licensed the cutoff is MinValue and lets every date through. Returns NaN when
        /// nothing matches, which includes any IAthlete that is not an Athlete, since only this
        /// class's dictionaries are read. The other static summaries below use the same date
        /// filter.
        /// </summary>
        public static float TotalCalories(IAthlete athlete, DateTime start, DateTime end)
        {
            IList<float> caloriesList = new List<float>();

            if (athlete is Athlete)
            {
                foreach (KeyValuePair<DateTime, float> kvp in ((Athlete)athlete).calories)
                {
                    if (kvp.Key >= start && kvp.Key >= ((Athlete)athlete).EffectiveTrialCutoffDate && kvp.Key <= end)
                    {
                        caloriesList.Add(kvp.Value);
                    }
                }
            }

            if (caloriesList.Count == 0) return float.NaN;

            float total = 0;

            foreach (float calories in caloriesList)
                total += calories;

            return total;
        }

        /// <summary>
        /// Averages matching mood values and rounds to a whole number. Math.Round's default mode
        /// rounds halves to even, so moods 2 and 3 (average 2.5) give 2, while 3 and 4 (average
        /// 3.5) give 4. Returns 0, the no-mood value, when nothing matches.
        /// </summary>
        public static int AverageMood(IAthlete athlete, DateTime start, DateTime end)
        {
            IList<int> moodList = new List<int>();

            if (athlete is Athlete)
            {
                foreach (KeyValuePair<DateTime, int> kvp in ((Athlete)athlete).mood)
                {
                    if (kvp.Key >= start && kvp.Key >= ((Athlete)athlete).EffectiveTrialCutoffDate && kvp.Key <= end)
                    {
                        moodList.Add(kvp.Value);
                    }
                }
            }

            if (moodList.Count == 0) return 0;

            float total = 0;

            foreach (int mood in moodList)
                total += mood;

            return (int)Math.Round(total / moodList.Count, 0);
        }

        /// <summary>
        /// Averages matching sleep hours, rounded to one decimal place: 7, 8 and 8 hours average
        /// 7.67 and return 7.7. Returns NaN when nothing matches.
        /// </summary>
        public static float AverageSleepHours(IAthlete athlete, DateTime start, DateTime end)
        {
            IList<float> sleepHourList = new List<float>();

            if (athlete is Athlete)
            {
                foreach (KeyValuePair<DateTime, float> kvp in ((Athlete)athlete).sleepHours)
                {
                    if (kvp.Key >= start && kvp.Key >= ((Athlete)athlete).EffectiveTrialCutoffDate && kvp.Key <= end)
                    {
                        sleepHourList.Add(kvp.Value);
                    }
                }
            }


            if (sleepHourList.Count == 0) return float.NaN;

            float total = 0;

            foreach (float sleepHour in sleepHourList)
                total += sleepHour;

            return (float)Math.Round(total / sleepHourList.Count, 1);
        }

        /// <summary>
        /// Uses the same whole-number, halves-to-even rounding as AverageMood, and returns 0 when
        /// nothing matches.
        /// </summary>
        public static int AverageSleepQuality(IAthlete athlete, DateTime start, DateTime end)
        {
            IList<int> sleepQualityList = new List<int>();

            if (athlete is Athlete)
            {
                foreach (KeyValuePair<DateTime, int> kvp in ((Athlete)athlete).sleepQuality)
                {
                    if (kvp.Key >= start && kvp.Key >= ((Athlete)athlete).EffectiveTrialCutoffDate && kvp.Key <= end)
                    {
                        sleepQualityList.Add(kvp.Value);
                    }
                }
            }

            if (sleepQualityList.Count == 0) return 0;

            float total = 0;

            foreach (int sleepQuality in sleepQualityList)
                total += sleepQuality;

            return (int)Math.Round(total / sleepQualityList.Count, 0);
        }

        /// <summary>
        /// Counts matching dates whose flag is true; because InternalSetBoolValue removes false
        /// values, each such key is a day marked injured.
        /// </summary>
        public static int TotalInjuredDays(IAthlete athlete, DateTime start, DateTime end)
        {
            int days = 0;

            if (athlete is Athlete)
            {
                foreach (KeyValuePair<DateTime, bool> kvp in ((Athlete)athlete).injured)
                {
                    if (kvp.Key >= start && kvp.Key >= ((Athlete)athlete).EffectiveTrialCutoffDate && kvp.Key <= end && kvp.Value)
                    {
                        ++days;
                    }
                }
            }

            return days;
        }

        /// <summary>
        /// Same counting as TotalInjuredDays, applied to the sick flags.
        /// </summary>
        public static int TotalSickDays(IAthlete athlete, DateTime start, DateTime end)
        {
            int days = 0;

            if (athlete is Athlete)
            {
                foreach (KeyValuePair<DateTime, bool> kvp in ((Athlete)athlete).sick)
                {
                    if (kvp.Key >= start && kvp.Key >= ((Athlete)athlete).EffectiveTrialCutoffDate && kvp.Key <= end && kvp.Value)
                    {
                        ++days;
                    }
                }
            }

            return days;
        }

        /// <summary>
        /// Same counting as TotalInjuredDays, applied to the missed-workout flags.
        /// </summary>
        public static int TotalMissedDays(IAthlete athlete, DateTime start, DateTime end)
        {
            int days = 0;

            if (athlete is Athlete)
            {
                foreach (KeyValuePair<DateTime, bool> kvp in ((Athlete)athlete).missed)
                {
                    if (kvp.Key >= start && kvp.Key >= ((Athlete)athlete).EffectiveTrialCutoffDate && kvp.Key <= end && kvp.Value)
                    {
                        ++days;
                    }
                }
            }

            return days;
        }

        /// <summary>
        /// Counts matching dates whose diary text is non-empty; the setters here never store blank
        /// text, so this counts the diary entries in range.
        /// </summary>
        public static int TotalDiaryEntries(IAthlete athlete, DateTime start, DateTime end)
        {
            int days = 0;

            if (athlete is Athlete)
            {
                foreach (KeyValuePair<DateTime, string> kvp in ((Athlete)athlete).diaryText)
                {
                    if (kvp.Key >= start && kvp.Key >= ((Athlete)athlete).EffectiveTrialCutoffDate && kvp.Key <= end && kvp.Value.Length > 0)
                    {
                        ++days;
                    }
                }
            }

            return days;
        }

        /// <summary>
        /// Works for any IAthlete through its public InfoEntries, so dates hidden by the trial
        /// cutoff are not considered. EntryDates is not sorted, so each date later than the current
        /// best is examined and the latest one with a photo wins. Returns null when no entry on or
        /// before the given date has a photo.
        /// </summary>
        public static IAthleteInfoEntry MostRecentEntryWithPhotoOnOrBefore(IAthlete athlete, DateTime date)
        {
            IAthleteInfoEntry photoEntry = null;

            foreach (DateTime entryDate in athlete.InfoEntries.EntryDates)
            {
                if (entryDate <= date)
                {
                    if (photoEntry == null || entryDate > photoEntry.Date)
                    {
                        IAthleteInfoEntry entry = athlete.InfoEntries.EntryForDate(entryDate);
                        if (entry.Photo != null)
                        {
                            photoEntry = entry;
                        }
                    }
                }
            }

            return photoEntry;
        }

        #endregion

        #region Trial Scoping
        /// <summary>
        /// Returns MinValue when licensed, which no stored date is less than, so every trial
        /// comparison passes. Otherwise it returns the value last computed by
        /// RecalculateTrialHistoryCutoffDate. Licensing is checked on each access, so a change
        /// takes effect without recalculating.
        /// </summary>
        public DateTime EffectiveTrialCutoffDate
        {
            get
            {
                if (Application.Instance.IsLicensed) return DateTime.MinValue;
                return trialCutoffDate;
            }
        }

        /// <summary>
        /// Reports the earliest and latest stored dates before the cutoff. Returns null when
        /// licensed, when there are no entries, when no cutoff is set, or when no date is that old.
        /// The range only bounds the hidden dates; not every date inside it has data.
        /// </summary>
        public IValueRange<DateTime> EntryDatesExcludedDuringTrial
        {
            get
            {
                if (Application.Instance.IsLicensed)
                    return null;

                IList<DateTime> entryDates = AllEntryDates;

                if (entryDates.Count == 0) return null;

                DateTime excludedDate = EffectiveTrialCutoffDate;
                if (excludedDate == DateTime.MinValue) return null;

                DateTime earliestExcludedDate = DateTime.MaxValue;
                DateTime latestExcludedDate = DateTime.MinValue;

                foreach (DateTime date in entryDates)
                {
                    if (date < excludedDate)
                    {
                        if (date < earliestExcludedDate) earliestExcludedDate = date;
                        if (date > latestExcludedDate) latestExcludedDate = date;
                    }
                }

                if (earliestExcludedDate == DateTime.MaxValue || latestExcludedDate == DateTime.MinValue) return null;

                return new ValueRange<DateTime>(earliestExcludedDate, latestExcludedDate);
            }
        }

        /// <summary>
        /// Sets the cutoff to the newest entry date minus Licensing.MaximumAthleteHistoryMonths
        /// months, so the hidden window moves forward as newer entries are added. Example: with a
        /// limit of N months, only dates within N months back from the newest entry stay visible,
        /// and AddMonths clamps the day to the target month's length. Resetting to MinValue first
        /// means licensed use or an empty history leaves no cutoff.
        /// </summary>
        private void RecalculateTrialHistoryCutoffDate()
        {
            trialCutoffDate = DateTime.MinValue;

            if (Application.Instance.IsLicensed) return;

            DateTime maxDate = DateTime.MinValue;
            foreach (DateTime date in AllEntryDates)
            {
                if (date > maxDate)
                {
                    maxDate = date;
                }
            }

            trialCutoffDate = maxDate != DateTime.MinValue ? maxDate.AddMonths(-Licensing.MaximumAthleteHistoryMonths) : DateTime.MinValue;
        }
        #endregion

        #region Private members
        /// <summary>
        /// A view of the athlete as of a date. Getters return the value stored at the latest date
        /// on or before that date, while setters write a value at exactly that date. The view keeps
        /// no values of its own.
        /// </summary>
        private class LastAthleteInfoEntry : IAthleteInfoEntry, IExtensionData, ICustomDataValueCollection
        {
            private Athlete athlete;

            private DateTime date;

            public LastAthleteInfoEntry(Athlete athlete, DateTime date)
            {
                this.athlete = athlete;
                this.date = date;
            }

            #region IAthleteInfoEntry Members
            /// <summary>
            /// Retrieve the currently set date entry
            /// </summary>
            public DateTime Date
            {
                get { return date; }
            }

            /// <summary>
            /// Calling Clear on this view leaves the stored data unchanged; ClearEntry on the
            /// athlete is what removes a date's values.
            /// </summary>
            public void Clear()
            {
            }

            /// <summary>
            /// Athlete body weight in kg
            /// </summary>
            public float WeightKilograms
            {
                // Reads fall back to the last earlier value through GetLastValueWithTrialCheck and
                // return NaN when none exists or the view's date is before the cutoff; writes
                // throw for such dates. The float properties below follow the same pattern.
                get { return athlete.GetLastValueWithTrialCheck(athlete.weight, date, float.NaN); }
                set { athlete.SetFloatValueWithTrialCheck(athlete.weight, date, value); }
            }
            /// <summary>
            /// Body fat percentage recorded for the athlete
            /// </summary>
            public float BodyFatPercentage
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.bodyFatPct, date, float.NaN); }
                set { athlete.SetFloatValueWithTrialCheck(athlete.bodyFatPct, date, value); }
            }
            /// <summary>
            /// Body Mass Index recorded for the athlete
            /// </summary>
            public float BMI
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.bmi, date, float.NaN); }
                set { athlete.SetFloatValueWithTrialCheck(athlete.bmi, date, value); }
            }
            /// <summary>
            /// Skinfold x for the athlete
            /// </summary>
            public float Skinfold
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.skinfold, date, float.NaN); }
                set { athlete.SetFloatValueWithTrialCheck(athlete.skinfold, date, value); }
            }
            /// <summary>
            /// Heart rate of the athlete when at rest
            /// </summary>
            public float RestingHeartRatePerMinute
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.minHR, date, float.NaN); }
                set { athlete.SetFloatValueWithTrialCheck(athlete.minHR, date, value); }
            }

            public float MaximumHeartRatePerMinute
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.maxHR, date, float.NaN); }
                set { athlete.SetFloatValueWithTrialCheck(athlete.maxHR, date, value); }
            }

            public float SystolicBloodPressure
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.systolicBP, date, float.NaN); }
                set { athlete.SetFloatValueWithTrialCheck(athlete.systolicBP, date, value); }
            }

            public float DiastolicBloodPressure
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.diastolicBP, date, float.NaN); }
                set { athlete.SetFloatValueWithTrialCheck(athlete.diastolicBP, date, value); }
            }

            public float CaloriesConsumed
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.calories, date, float.NaN); }
                set { athlete.SetFloatValueWithTrialCheck(athlete.calories, date, value); }
            }

            public int Mood
            {
                // Mood and sleep quality use 0 as the no-value result, matching how
                // InternalSetIntValue removes a zero.
                get { return athlete.GetLastValueWithTrialCheck(athlete.mood, date, 0); }
                set { athlete.SetIntValueWithTrialCheck(athlete.mood, date, value); }
            }

            public float SleepHours
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.sleepHours, date, float.NaN); }
                set { athlete.SetFloatValueWithTrialCheck(athlete.sleepHours, date, value); }
            }

            public int SleepQuality
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.sleepQuality, date, 0); }
                set { athlete.SetIntValueWithTrialCheck(athlete.sleepQuality, date, value); }
            }

            public bool Injured
            {
                // Flags default to false and texts to an empty string, the same values the
                // InternalSet methods treat as absent.
                get { return athlete.GetLastValueWithTrialCheck(athlete.injured, date, false); }
                set { athlete.SetBoolValueWithTrialCheck(athlete.injured, date, value); }
            }

            public string InjuredText
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.injuredText, date, ""); }
                set { athlete.SetStringValueWithTrialCheck(athlete.injuredText, date, value); }
            }

            public bool Sick
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.sick, date, false); }
                set { athlete.SetBoolValueWithTrialCheck(athlete.sick, date, value); }
            }

            public string SickText
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.sickText, date, ""); }
                set { athlete.SetStringValueWithTrialCheck(athlete.sickText, date, value); }
            }

            public bool MissedWorkout
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.missed, date, false); }
                set { athlete.SetBoolValueWithTrialCheck(athlete.missed, date, value); }
            }

            public string MissedWorkoutText
            {
                get { return athlete.GetLastValueWithTrialCheck(athlete.missedText, date, ""); }
                set { athlete.SetStringValueWithTrialCheck(athlete.missedText, date, value); }
            }
            public string DiaryText
            {
                // Builds text from the last diary entry on or before the view's date, prefixed
                // with that entry's short date and ": ". A note stored on an earlier day comes
                // back as that day's short date, a colon, then the note. An empty string means no
                // diary entry on or before the date.
                get
                {
                    string diaryText = "";
                    foreach (KeyValuePair<DateTime, string> pair in athlete.diaryText)
                    {
                        if (pair.Key > date)
                            break;
                        diaryText = pair.Key.ToShortDateString() + ": " + pair.Value;
                    }
                    return diaryText;
                }
                set { athlete.SetStringValueWithTrialCheck(athlete.diaryText, date, value); }

            }

            public IWebImage Photo
            {
                // The typed null fixes T as CachedImage for the generic call. Setting stores a new
                // CachedImage copied from the value's Url and ReferenceId, and null removes the
                // photo at this date.
                get { return athlete.GetLastValueWithTrialCheck(athlete.photos, date, (CachedImage)null); }
                set { athlete.SetWebImageValue(athlete.photos, date, value); }
            }
            #endregion

            /// <summary>
            /// Shows the view's date in short form.
            /// </summary>
            public override string ToString()
            {
                return date.ToShortDateString();
            }
            #region IExtensionData Members

            /// <summary>
            /// Extension data belongs to the view's exact date, not the latest earlier one. Reads
            /// give an empty array or string when that date has none, and writes create the date's
            /// ExtensionData on first use.
            /// </summary>
            public byte[] GetExtensionData(Guid id)
            {
                return athlete.GetEntryExtensionData(date, id);
            }

            public string GetExtensionText(Guid id)
            {
                return athlete.GetEntryExtensionText(date, id);
            }

            public void SetExtensionData(Guid id, byte[] data)
            {
                athlete.SetEntryExtensionData(date, id, data);
            }

            public void SetExtensionText(Guid id, string text)
            {
                athlete.SetEntryExtensionText(date, id, text);
            }

            #endregion

            #region ICustomDataValueCollection Members

            /// <summary>
            /// Custom values are read as of the latest custom-data date on or before the view's
            /// date, and written at exactly that date.
            /// </summary>
            public object GetCustomDataValue(ICustomDataFieldDefinition fieldDefinition)
            {
                return athlete.GetLastCustomDataValueWithTrialCheck(date, fieldDefinition);
            }

            public void SetCustomDataValue(ICustomDataFieldDefinition fieldDefinition, object value)
            {
                athlete.SetCustomDataValueWithTrialCheck(date, fieldDefinition, value);
            }

            #endregion
        }

        /// <summary>
        /// Property names sent in PropertyChanged events; every history change is reported as
        /// InfoEntries rather than per field.
        /// </summary>
        public class PropertyName
        {
            public const string Name = "Name";
            public const string Sex = "Sex";
            public const string DateOfBirth = "DateOfBirth";
            public const string HeightCentimeters = "HeightCentimeters";
            public const string InfoEntries = "InfoEntries";
            public const string ExtensionData = "ExtensionData";
        }

        /// <summary>
        /// Stamps metadata.Modified with the current time unless the logbook or this athlete's
        /// history is loading, then raises PropertyChanged unless suppressed. Suppression blocks
        /// only the event; the Modified stamp still happens, as during ClearEntry. The logbook is
        /// cast to Logbook to read its Loading flag.
        /// </summary>
        internal void OnPropertyChanged(string propertyName)
        {
            if (!((Logbook)logbook).Loading && !loadingHistory)
            {
                metadata.Modified = ItemMetadata.NowTime;
            }

            if (!suppressPropertyChangeEvent && notifyPropChanged != null)
            {
                notifyPropChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Removes every value, photo, extension data and custom data stored for the date. It
        /// raises one InfoEntries event at the end instead of one per removed field. The previous
        /// suppression flag is restored in finally, so a nested call or an exception leaves it as
        /// it was. Each removal still recalculates the cutoff.
        /// </summary>
        internal void ClearEntry(DateTime date)
        {
            bool oldSuppress = suppressPropertyChangeEvent;

            try
            {
                suppressPropertyChangeEvent = true;
                InternalSetFloatValue(weight, date, float.NaN);
                ClearValue(weight, date);
                ClearValue(bodyFatPct, date);
                ClearValue(bmi, date);
                ClearValue(skinfold, date);
                ClearValue(minHR, date);
                ClearValue(maxHR, date);
                ClearValue(systolicBP, date);
                ClearValue(diastolicBP, date);
                ClearValue(calories, date);
                ClearValue(mood, date);
                ClearValue(sleepHours, date);
                ClearValue(sleepQuality, date);
                ClearValue(injured, date);
                ClearValue(injuredText, date);
                ClearValue(sick, date);
                ClearValue(sickText, date);
                ClearValue(missed, date);
                ClearValue(missedText, date);
                ClearValue(diaryText, date);
                ClearValue(photos, date);
                ClearEntryExtensionData(date);
                ClearEntryCustomData(date);
            }
            finally
            {
                suppressPropertyChangeEvent = oldSuppress;
            }
            OnPropertyChanged(PropertyName.InfoEntries);
        }

        /// <summary>
        /// Exact-date lookup that returns notFoundValue for dates before the effective cutoff; when
        /// licensed the cutoff is MinValue and nothing is hidden.
        /// </summary>
        internal T GetValueWithTrialCheck<T>(IDictionary<DateTime, T> values, DateTime date, T notFoundValue)
        {
            if (date < EffectiveTrialCutoffDate) return notFoundValue;

            return InternalGetValue(values, date, notFoundValue);
        }

        /// <summary>
        /// Same guard, but returns the latest value on or before the date through
        /// InternalGetLastValue.
        /// </summary>
        internal T GetLastValueWithTrialCheck<T>(IDictionary<DateTime, T> values, DateTime date, T notFoundValue)
        {
            if (date < EffectiveTrialCutoffDate) return notFoundValue;

            return InternalGetLastValue(values, date, notFoundValue);
        }

        /// <summary>
        /// Returns null for dates before the cutoff, otherwise the custom value stored at exactly
        /// that date.
        /// </summary>
        internal object GetCustomDataValueWithTrialCheck(DateTime date, ICustomDataFieldDefinition fieldDefinition)
        {
            if (date < EffectiveTrialCutoffDate) return null;

            return InternalGetCustomDataValue(date, fieldDefinition);
        }

        /// <summary>
        /// Returns null for dates before the cutoff, otherwise the custom value as of the latest
        /// custom-data date on or before it.
        /// </summary>
        internal object GetLastCustomDataValueWithTrialCheck(DateTime date, ICustomDataFieldDefinition fieldDefinition)
        {
            if (date < EffectiveTrialCutoffDate) return null;

            return InternalGetLastCustomDataValue(date, fieldDefinition);
        }

        /// <summary>
        /// Writes before the cutoff throw a plain Exception instead of being ignored; the value
        /// itself is looked at only after this guard passes.
        /// </summary>
        internal void SetCustomDataValueWithTrialCheck(DateTime date, ICustomDataFieldDefinition fieldDefinition, object value)
        {
            if (date < EffectiveTrialCutoffDate)
                throw new Exception("Invalid attempt to set athlete info before trial period cutoff date.");

            InternalSetCustomDataValue(customDataPropertyChangeSubject, date, fieldDefinition, value);
        }

        /// <summary>
        /// Each typed setter applies the same guard and then the matching InternalSet method, which
        /// removes the date's key for an empty value.
        /// </summary>
        internal void SetFloatValueWithTrialCheck(IDictionary<DateTime, float> values, DateTime date, float value)
        {
            if (date < EffectiveTrialCutoffDate)
                throw new Exception("Invalid attempt to set athlete info before trial period cutoff date.");

            InternalSetFloatValue(values, date, value);
        }
        internal void SetIntValueWithTrialCheck(IDictionary<DateTime, int> values, DateTime date, int value)
        {
            if (date < EffectiveTrialCutoffDate)
                throw new Exception("Invalid attempt to set athlete info before trial period cutoff date.");

            InternalSetIntValue(values, date, value);
        }
        internal void SetBoolValueWithTrialCheck(IDictionary<DateTime, bool> values, DateTime date, bool value)
        {
            if (date < EffectiveTrialCutoffDate)
                throw new Exception("Invalid attempt to set athlete info before trial period cutoff date.");

            InternalSetBoolValue(values, date, value);
        }
        internal void SetStringValueWithTrialCheck(IDictionary<DateTime, string> values, DateTime date, string value)
        {
            if (date < EffectiveTrialCutoffDate)
                throw new Exception("Invalid attempt to set athlete info before trial period cutoff date.");

            InternalSetStringValue(values, date, value);
        }

        /// <summary>
        /// Get a value from a date->value collection.
        /// </summary>
        private T InternalGetValue<T>(IDictionary<DateTime, T> values, DateTime date, T notFoundValue)
        {
            // Matches the DateTime key exactly, time part included; no earlier or later date is
            // used.
            if (values.ContainsKey(date))
            {
                return values[date];
            }
            else
            {
                return notFoundValue;
            }
        }

        /// <summary>
        /// Get a value from a set date values, returning the last value prior to the specified date
        /// </summary>
        private T InternalGetLastValue<T>(IDictionary<DateTime, T> values, DateTime date, T notFoundValue)
        {
            // Relies on the dictionaries being SortedDictionary, so keys come in ascending order:
            // each value up to the date overwrites the last, and the scan stops at the first later
            // key. Example: weight 70 on day 1 and 72 on day 10; day 5 returns 70, day 10 returns
            // 72, day 0 returns notFoundValue. A plain Dictionary would not guarantee this order.
            T lastValue = notFoundValue;
            foreach (KeyValuePair<DateTime, T> pair in values)
            {
                if (pair.Key > date)
                    break;
                lastValue = pair.Value;
            }
            return lastValue;
        }

        /// <summary>
        /// Exact-date lookup in historyCustomData; null when that date has no custom data
        /// collection.
        /// </summary>
        private object InternalGetCustomDataValue(DateTime date, ICustomDataFieldDefinition fieldDefinition)
        {
            if (historyCustomData.ContainsKey(date))
            {
                return historyCustomData[date].GetCustomDataValue(fieldDefinition);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same ascending scan as InternalGetLastValue over historyCustomData; the result comes
        /// from the latest date on or before the given date that has a custom data collection,
        /// using that collection's value for the field.
        /// </summary>
        private object InternalGetLastCustomDataValue(DateTime date, ICustomDataFieldDefinition fieldDefinition)
        {
            object value = null;
            foreach (KeyValuePair<DateTime, CustomDataFieldCollection> pair in historyCustomData)
            {
                if (pair.Key > date)
                    break;
                value = pair.Value.GetCustomDataValue(fieldDefinition);
            }
            return value;
        }

        /// <summary>
        /// NaN is the no-value marker for floats: it removes the date's key instead of storing NaN,
        /// which keeps AllEntryDates limited to dates with real data.
        /// </summary>
        private void InternalSetFloatValue(IDictionary<DateTime, float> values, DateTime date, float value)
        {
            if (float.IsNaN(value))
            {
                ClearValue(values, date);
            }
            else
            {
                SetValue(values, date, value);
            }
        }

        /// <summary>
        /// 0 is the no-value marker for mood and sleep quality, so a recorded zero is never kept as
        /// a value.
        /// </summary>
        private void InternalSetIntValue(IDictionary<DateTime, int> values, DateTime date, int value)
        {
            if (value == 0)
            {
                ClearValue(values, date);
            }
            else
            {
                SetValue(values, date, value);
            }
        }

        /// <summary>
        /// Only true is stored; false removes the key.
        /// </summary>
        private void InternalSetBoolValue(IDictionary<DateTime, bool> values, DateTime date, bool value)
        {
            if (value == false)
            {
                ClearValue(values, date);
            }
            else
            {
                SetValue(values, date, value);
            }
        }


        /// <summary>
        /// Null, empty or whitespace-only text removes the key; other text is stored as given,
        /// without trimming.
        /// </summary>
        private void InternalSetStringValue(IDictionary<DateTime, string> values, DateTime date, string value)
        {
            if (value == null || value.Trim().Length == 0)
            {
                ClearValue(values, date);
            }
            else
            {
                SetValue(values, date, value);
            }
        }

        /// <summary>
        /// Stores a new CachedImage built from the value's Url and ReferenceId rather than the
        /// object passed in, so any IWebImage can be supplied.
        /// </summary>
        internal void SetWebImageValue(IDictionary<DateTime, CachedImage> values, DateTime date, IWebImage value)
        {
            if (value == null)
            {
                ClearValue(values, date);
            }
            else
            {
                SetValue(values, date, new CachedImage(value.Url, value.ReferenceId));
            }
        }

        /// <summary>
        /// A null value removes the field for that date; anything else is stored through
        /// SetCustomDataValue.
        /// </summary>
        private void InternalSetCustomDataValue(IFirePropertyChanged subject, DateTime date, ICustomDataFieldDefinition fieldDefinition, object value)
        {
            if (value == null)
            {
                ClearCustomDataValue(subject, date, fieldDefinition);
            }
            else
            {
                SetCustomDataValue(subject, date, fieldDefinition, value);
            }
        }

        /// <summary>
        /// Missing extension data for a date reads as an empty array rather than null.
        /// </summary>
        internal byte[] GetEntryExtensionData(DateTime date, Guid id)
        {
            ExtensionData extData = InternalGetValue(historyExtensionData, date, null);
            if (extData == null)
                return new byte[0];
            return extData.GetExtensionData(id);
        }

        internal string GetEntryExtensionText(DateTime date, Guid id)
        {
            ExtensionData extData = InternalGetValue(historyExtensionData, date, null);
            if (extData == null)
                return "";
            return extData.GetExtensionText(id);
        }

        /// <summary>
        /// Creates and registers the date's ExtensionData on first use. Registering goes through
        /// InternalSetEntryExtensionData rather than SetValue, so creating the holder neither
        /// raises an event nor recalculates the cutoff, even though the date now appears in
        /// AllEntryDates.
        /// </summary>
        internal void SetEntryExtensionData(DateTime date, Guid id, byte[] data)
        {
            ExtensionData extData = null;
            if (!historyExtensionData.ContainsKey(date))
            {
                extData = new ExtensionData();
                InternalSetEntryExtensionData(date, extData);
            }
            else
            {
                extData = historyExtensionData[date];
            }
            extData.SetExtensionData(id, data);
        }

        internal void SetEntryExtensionText(DateTime date, Guid id, string text)
        {
            ExtensionData extData = null;
            if (!historyExtensionData.ContainsKey(date))
            {
                extData = new ExtensionData();
                InternalSetEntryExtensionData(date, extData);
            }
            else
            {
                extData = historyExtensionData[date];
            }
            extData.SetExtensionText(id, text);
        }

        /// <summary>
        /// Moves the DataChanged subscription to the new object before storing it, so only the
        /// ExtensionData currently held for a date raises InfoEntries. Removing with a new
        /// EventHandler works because delegates compare by target and method.
        /// </summary>
        internal void InternalSetEntryExtensionData(DateTime date, ExtensionData entryExtensionData)
        {
            if (historyExtensionData.ContainsKey(date))
            {
                historyExtensionData[date].DataChanged -= new EventHandler(OnEntryExtensionDataChanged);
            }
            entryExtensionData.DataChanged += new EventHandler(OnEntryExtensionDataChanged);
            historyExtensionData[date] = entryExtensionData;
        }

        /// <summary>
        /// Unsubscribes before removal, so a detached ExtensionData no longer reports changes for
        /// this athlete.
        /// </summary>
        private void ClearEntryExtensionData(DateTime date)
        {
            if (historyExtensionData.ContainsKey(date))
            {
                historyExtensionData[date].DataChanged -= new EventHandler(OnEntryExtensionDataChanged);
                ClearValue(historyExtensionData, date);
            }
        }

        private void ClearEntryCustomData(DateTime date)
        {
            if (historyCustomData.ContainsKey(date))
            {
                ClearValue(historyCustomData, date);
            }
        }

        /// <summary>
        /// Does nothing when the date already holds an equal value, so rewriting the same value
        /// raises no event and leaves Modified unchanged. Otherwise it stores the value, recomputes
        /// the cutoff unless loading, and raises InfoEntries.
        /// </summary>
        private void SetValue<T>(IDictionary<DateTime, T> values, DateTime date, T value)
        {
            if (!values.ContainsKey(date) || (!values[date].Equals(value)))
            {
                values[date] = value;

                if (!loadingHistory)
                {
                    RecalculateTrialHistoryCutoffDate();
                }

                OnPropertyChanged(PropertyName.InfoEntries);
            }
        }

        /// <summary>
        /// Removing a date that is not present does nothing and raises no event; otherwise it
        /// recalculates and notifies the same way as SetValue.
        /// </summary>
        private void ClearValue<T>(IDictionary<DateTime, T> values, DateTime date)
        {
            if (values.ContainsKey(date))
            {
                values.Remove(date);

                if (!loadingHistory)
                {
                    RecalculateTrialHistoryCutoffDate();
                }

                OnPropertyChanged(PropertyName.InfoEntries);
            }
        }

        /// <summary>
        /// Creates the date's collection on first use; unlike SetValue, it always recalculates and
        /// raises the event, even when the value is unchanged.
        /// </summary>
        private void SetCustomDataValue(IFirePropertyChanged subject, DateTime date, ICustomDataFieldDefinition field, object value)
        {
            if (!historyCustomData.ContainsKey(date))
            {
                historyCustomData.Add(date, new CustomDataFieldCollection());
            }
            historyCustomData[date].SetCustomDataValue(subject, field, value);

            if (!loadingHistory)
            {
                RecalculateTrialHistoryCutoffDate();
            }

            OnPropertyChanged(PropertyName.InfoEntries);
        }

        /// <summary>
        /// After clearing the field, an empty collection is removed, so the date drops out of
        /// AllEntryDates when nothing else is stored there.
        /// </summary>
        private void ClearCustomDataValue(IFirePropertyChanged subject, DateTime date, ICustomDataFieldDefinition field)
        {
            if (historyCustomData.ContainsKey(date))
            {
                historyCustomData[date].SetCustomDataValue(subject, field, null);
                if (historyCustomData[date].Empty)
                {
                    historyCustomData.Remove(date);
                }

                if (!loadingHistory)
                {
                    RecalculateTrialHistoryCutoffDate();
                }

                OnPropertyChanged(PropertyName.InfoEntries);
            }
        }

        /// <summary>
        /// Cached result of RecalculateTrialHistoryCutoffDate, where MinValue means no cutoff; it
        /// is read through EffectiveTrialCutoffDate, which ignores it when licensed.
        /// </summary>
        private DateTime trialCutoffDate = DateTime.MinValue;
        /// <summary>
        /// Union of keys across every history dictionary, each date once, including dates before
        /// the trial cutoff. The list follows the field order below with each dictionary's keys
        /// ascending, so it is not sorted overall. A new history dictionary must be added here as
        /// well as to ReadXml, WriteXml and ClearEntry.
        /// </summary>
        private IList<DateTime> AllEntryDates
        {
            get
            {
                IList<DateTime> entryDates = new List<DateTime>();

                AddDates(entryDates, weight.Keys);
                AddDates(entryDates, bodyFatPct.Keys);
                AddDates(entryDates, bmi.Keys);
                AddDates(entryDates, skinfold.Keys);
                AddDates(entryDates, minHR.Keys);
                AddDates(entryDates, maxHR.Keys);
                AddDates(entryDates, systolicBP.Keys);
                AddDates(entryDates, diastolicBP.Keys);
                AddDates(entryDates, calories.Keys);
                AddDates(entryDates, mood.Keys);
                AddDates(entryDates, sleepHours.Keys);
                AddDates(entryDates, sleepQuality.Keys);
                AddDates(entryDates, injured.Keys);
                AddDates(entryDates, injuredText.Keys);
                AddDates(entryDates, sick.Keys);
                AddDates(entryDates, sickText.Keys);
                AddDates(entryDates, missed.Keys);
                AddDates(entryDates, missedText.Keys);
                AddDates(entryDates, diaryText.Keys);
                AddDates(entryDates, photos.Keys);
                AddDates(entryDates, historyExtensionData.Keys);
                AddDates(entryDates, historyCustomData.Keys);
                return entryDates;
            }
        }

        /// <summary>
        /// Any change inside a per-entry ExtensionData is reported as an InfoEntries change.
        /// </summary>
        private void OnEntryExtensionDataChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(PropertyName.InfoEntries);
        }

        /// <summary>
        /// Keeps each date once using a linear Contains check, so the union's cost grows with the
        /// square of the number of dates.
        /// </summary>
        private void AddDates(IList<DateTime> dates, ICollection<DateTime> valueDates)
        {
            foreach (DateTime dateTime in valueDates)
            {
                if (!dates.Contains(dateTime))
                {
                    dates.Add(dateTime);
                }
            }
        }

        /// <summary>
        /// These four helpers mirror the InternalSet rules: NaN, 0, false and empty text are not
        /// written, so an omitted attribute means no value.
        /// </summary>
        private void SetAttributeFromFloat(XmlElement element, string attributeName, float value)
        {
            if (!float.IsNaN(value)) element.SetAttribute(attributeName, XmlConvert.ToString(value));
        }

        private void SetAttributeFromInt(XmlElement element, string attributeName, int value)
        {
            if (value != 0) element.SetAttribute(attributeName, XmlConvert.ToString(value));
        }

        private void SetAttributeFromBool(XmlElement element, string attributeName, bool value)
        {
            if (value) element.SetAttribute(attributeName, XmlConvert.ToString(value));
        }

        /// <summary>
        /// Expects a non-null string; callers pass an empty string as the not-found value.
        /// </summary>
        private void SetAttributeFromString(XmlElement element, string attributeName, string value)
        {
            if (value.Length > 0) element.SetAttribute(attributeName, value);
        }

        /// <summary>
        /// Created for each new athlete and replaced by ReadXml; OnPropertyChanged stamps its
        /// Modified time.
        /// </summary>
        private ItemMetadata metadata = new ItemMetadata();

        // This is a unique string that is set to a random GUID when the class is
        // constructed, thus it will never be the empty string. When the athlete is
        // loaded from XML, it gets set to a value read out of the XML file, thus
        // will still never be the empty string.	
        private string referenceId;

        /// <summary>
        /// Starts empty rather than null, so WriteXml's Length check needs no null test.
        /// </summary>
        private string name = "";

        private AthleteSex sex = AthleteSex.Undefined;
        private DateTime dateOfBirth = DateTime.MinValue;

        /// <summary>
        /// NaN marks an unset height; WriteXml omits it.
        /// </summary>
        private float heightCentimeters = float.NaN;

        /// <summary>
        /// Each history dictionary is a SortedDictionary even though typed as IDictionary;
        /// InternalGetLastValue, InternalGetLastCustomDataValue and the DiaryText getter depend on
        /// ascending key order.
        /// </summary>
        internal IDictionary<DateTime, float> weight = new SortedDictionary<DateTime, float>();
        internal IDictionary<DateTime, float> bodyFatPct = new SortedDictionary<DateTime, float>();
        internal IDictionary<DateTime, float> bmi = new SortedDictionary<DateTime, float>();
        internal IDictionary<DateTime, float> skinfold = new SortedDictionary<DateTime, float>();
        internal IDictionary<DateTime, float> minHR = new SortedDictionary<DateTime, float>();
        internal IDictionary<DateTime, float> maxHR = new SortedDictionary<DateTime, float>();
        internal IDictionary<DateTime, float> systolicBP = new SortedDictionary<DateTime, float>();
        internal IDictionary<DateTime, float> diastolicBP = new SortedDictionary<DateTime, float>();
        internal IDictionary<DateTime, float> calories = new SortedDictionary<DateTime, float>();
        internal IDictionary<DateTime, int> mood = new SortedDictionary<DateTime, int>();
        internal IDictionary<DateTime, float> sleepHours = new SortedDictionary<DateTime, float>();
        internal IDictionary<DateTime, int> sleepQuality = new SortedDictionary<DateTime, int>();
        internal IDictionary<DateTime, bool> injured = new SortedDictionary<DateTime, bool>();
        internal IDictionary<DateTime, string> injuredText = new SortedDictionary<DateTime, string>();
        internal IDictionary<DateTime, bool> sick = new SortedDictionary<DateTime, bool>();
        internal IDictionary<DateTime, string> sickText = new SortedDictionary<DateTime, string>();
        internal IDictionary<DateTime, bool> missed = new SortedDictionary<DateTime, bool>();
        internal IDictionary<DateTime, string> missedText = new SortedDictionary<DateTime, string>();
        internal IDictionary<DateTime, string> diaryText = new SortedDictionary<DateTime, string>();
        internal IDictionary<DateTime, CachedImage> photos = new SortedDictionary<DateTime, CachedImage>();
        /// <summary>
        /// historyExtensionData can keep a key whose ExtensionData is empty; that date still counts
        /// as an entry date in AllEntryDates.
        /// </summary>
        internal IDictionary<DateTime, ExtensionData> historyExtensionData = new SortedDictionary<DateTime, ExtensionData>();
        internal IDictionary<DateTime, CustomDataFieldCollection> historyCustomData = new SortedDictionary<DateTime, CustomDataFieldCollection>();

        /// <summary>
        /// Supplies the custom field definitions read in ReadXml and the Loading flag checked in
        /// OnPropertyChanged.
        /// </summary>
        private ILogbook logbook;
        private ExtensionData extensionData;
        /// <summary>
        /// Cache for LastEntryAsOfDate, keyed by the exact requested DateTime.
        /// </summary>
        private IDictionary<DateTime, IAthleteInfoEntry> cachedLastEntryAsOf = new Dictionary<DateTime, IAthleteInfoEntry>();

        /// <summary>
        /// Adapter passed to the custom data collections; any property name it receives is reported
        /// on the athlete as InfoEntries, keeping all history changes under one event name.
        /// </summary>
        private class CustomDataPropertyChangeSubject : IFirePropertyChanged
        {
            private Athlete athlete;

            public CustomDataPropertyChangeSubject(Athlete athlete)
            {
                this.athlete = athlete;
            }
            #region IFirePropertyChanged Members
            public void OnPropertyChanged(string propertyName)
            {
                athlete.OnPropertyChanged(PropertyName.InfoEntries);
            }
            #endregion
        }
        /// <summary>
        /// Created in the constructor; ReadXml and the custom-data setters pass it to every
        /// collection they change.
        /// </summary>
        private CustomDataPropertyChangeSubject customDataPropertyChangeSubject;

        // We can suppress property changes events, to avoid issues when we clear all the data from an entry
        private bool suppressPropertyChangeEvent = false;

        // True while we're loading the history section. We don't recalculate the trial cutoff date
        // while loading, so we'll have consistent behavior across all data entries.
        private bool loadingHistory = false;

        /// <summary>
        /// Assigns a new GUID as reference id, installs an empty athlete-level ExtensionData with
        /// its change handler, and creates the custom-data subject; ReadXml can later replace the
        /// id and the extension data.
        /// </summary>
        public Athlete(ILogbook logbook)
        {
            this.logbook = logbook;

            referenceId = Guid.NewGuid().ToString();
            SetExtensionData(new ExtensionData());
            customDataPropertyChangeSubject = new CustomDataPropertyChangeSubject(this);
        }

        /// <summary>
        /// Moves the DataChanged subscription from the old holder to the new one; null is accepted
        /// and leaves no subscription.
        /// </summary>
        private void SetExtensionData(ExtensionData extensionData)
        {
            if (this.extensionData != null)
            {
                this.extensionData.DataChanged -= OnExtensionDataDataChanged;
            }

            this.extensionData = extensionData;

            if (this.extensionData != null)
            {
                this.extensionData.DataChanged += OnExtensionDataDataChanged;
            }
        }

        /// <summary>
        /// Athlete-level extension changes are reported as ExtensionData, separate from the
        /// per-entry InfoEntries notifications.
        /// </summary>
        private void OnExtensionDataDataChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(PropertyName.ExtensionData);
        }
        #endregion
    }
}
