using System;
using System.Collections.Generic;

#region Util namespace
namespace DravoVanSoftware.SportTracks.UI
{
    /// <summary>
    /// Helper class for managing view bookmark parameters.  Based on a key/value system, it makes it
    /// easier to manage a wide assortment of parameters, even as those parameters are added (and by
    /// others!).
    /// </summary>
    internal class ViewBookmarkParameters
    {
        /// <summary>
        /// Replaced as a whole by FromDictionary, so this may be any IDictionary the caller
        /// supplies rather than this Dictionary.
        /// </summary>
        IDictionary<string, string> parameters = new Dictionary<string, string>();

        const char DefaultParamSeparator = '&';
        const char DefaultKeyValueSeparator = '=';

        char paramSeparator = DefaultParamSeparator;
        char keyValueSeparator = DefaultKeyValueSeparator;

        /// <summary>
        /// Parses the specified view bookmark into a number of key/value pairs that represent
        /// the parameters used to generate the view bookmark.
        /// </summary>
        /// 
        /// <param name="fromString">The view bookmark to be parsed.</param>
        public static ViewBookmarkParameters FromString(string fromString)
        {
            // Uses '&' between pairs and '=' between key and value, as in "view=list&id=3".
            return FromString(fromString, DefaultParamSeparator, DefaultKeyValueSeparator);
        }

        /// <summary>
        /// Parses the specified view bookmark into a number of key/value pairs that represend the 
        /// parameters used to generate the view bookmark.  Must also specify the separators used to
        /// distinguish between the parameters and the key/value pairs.
        /// </summary>
        /// <param name="fromString">The view bookmark to be parsed.</param>
        /// <param name="paramSeparator">The character used to distinguish between parameters.</param>
        /// <param name="keyValueSeparator">The character used to distinguish between keys and values.</param>
        public static ViewBookmarkParameters FromString(string fromString, char paramSeparator, char keyValueSeparator)
        {
            return FromDictionary(ParseStringBookmark(fromString, paramSeparator, keyValueSeparator),
                paramSeparator, keyValueSeparator);
        }

        /// <summary>
        /// Construct this object from a dictionary of keys and values.
        /// </summary>
        /// <param name="parameters">The dictionary of keys and values.</param>
        /// <returns></returns>
        public static ViewBookmarkParameters FromDictionary(IDictionary<string, string> parameters)
        {
            return FromDictionary(parameters, DefaultParamSeparator, DefaultKeyValueSeparator);
        }

        /// <summary>
        /// Construct this object from a dictionary of keys and values.
        /// </summary>
        /// <param name="parameters">The dictionary of keys and values.</param>
        /// <param name="paramSeparator">The character used to distinguish between parameters.</param>
        /// <param name="keyValueSeparator">The character used to distinguish between keys and values.</param>
        public static ViewBookmarkParameters FromDictionary(IDictionary<string, string> parameters, char paramSeparator, char keyValueSeparator)
        {
            ViewBookmarkParameters p = new ViewBookmarkParameters();
            // The caller's dictionary is kept by reference, not copied, so changes made through
            // SetParam and changes made by the caller are visible to each other.
            p.parameters = parameters;
            p.paramSeparator = paramSeparator;
            p.keyValueSeparator = keyValueSeparator;
            return p;
        }

        /// <summary>
        /// Gives a list of all of the key/value pairs that this bookmark holds.
        /// </summary>
        public IDictionary<string, string> Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// Sets the specified parameter to the specified value.  If the parameter already exists,
        /// the value is overwritten.
        /// </summary>
        /// <param name="key">The key to be set.</param>
        /// <param name="value">The value to be set.</param>
        public void SetParam(string key, string value)
        {
            // Removing first lets an existing key be replaced, since Dictionary.Add throws
            // ArgumentException for a key that is already present.
            if (parameters.ContainsKey(key))
            {
                parameters.Remove(key);
            }
            parameters.Add(key, value);
        }
        
        /// <summary>
        /// Determines whether a parameter exists for the specified key.
        /// </summary>
        /// <param name="key">The key to look for</param>
        public bool HasParam(string key)
        {
            return parameters.ContainsKey(key);
        }

        /// <summary>
        /// Gets the value for the specified parameter.  Returns an empty string if the parameter
        /// does not exist.
        /// </summary>
        /// <param name="key">The key to retrieve the value for.</param>
        public string ParamValue(string key)
        {
            // Checking first avoids the KeyNotFoundException the indexer throws for a missing key.
            if (HasParam(key))
            {
                return parameters[key];
            }
            // A missing key and a key stored with an empty value both yield ""; use HasParam to
            // tell them apart.
            return "";
        }

        /// <summary>
        /// The character used to separate between parameters.
        /// </summary>
        public char ParamSeparator
        {
            get
            {
                return paramSeparator;
            }
            set
            {
                // Changing a separator after parsing only affects ToString; pairs already parsed
                // stay as they are.
                paramSeparator = value;
            }
        }

        /// <summary>
        /// The character used to separate between keys and values.
        /// </summary>
        public char KeyValueSeparator
        {
            get
            {
                return keyValueSeparator;
            }
            set
            {
                keyValueSeparator = value;
            }
        }

        /// <summary>
        /// Gets a string value for the current bookmark parameters.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            // Nothing is escaped, so a key or value containing either separator will not parse
            // back into the same pairs. Pair order follows the dictionary's enumeration order.
            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                if (s.Length > 0)
                {
                    s += ParamSeparator;
                }
                s += kvp.Key + KeyValueSeparator + kvp.Value;
            }
            return s;
        }

        /// <summary>
        /// Parses a bookmark into a dictionary of key/value pairs.
        /// </summary>
        /// <param name="fromString">The bookmark to be parsed.</param>
        /// <param name="paramSeparator">The character used to distinguish between parameters.</param>
        /// <param name="keyValueSeparator">The character used to distinguish between keys
        /// and values.</param>
        /// <returns></returns>
        static IDictionary<string, string> ParseStringBookmark(string fromString, char paramSeparator, char keyValueSeparator)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            // Null input gives an empty dictionary rather than an exception.
            if (fromString != null)
            {
                string[] split1 = fromString.Split(paramSeparator);
                string[] split2;
                foreach (string pair in split1)
                {
                    split2 = pair.Split(keyValueSeparator);
                    // Only pieces with exactly one key/value separator are kept. "a=b=c", "flag",
                    // and the empty piece left by "" or a trailing '&' are all dropped without
                    // notice.
                    if (split2.Length == 2)
                    {
                        // A key repeated in the string makes Add throw ArgumentException, and that
                        // exception escapes FromString.
                        parameters.Add(split2[0], split2[1]);
                    }
                }
            }
            return parameters;
        }
    }
}
#endregion
