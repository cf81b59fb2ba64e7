using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace DravoVanSoftware.SportTracks.Util
{
    /// <summary>
    /// Small reflection helpers: building an object from its type, and collecting the values of a
    /// string property named at run time.
    /// </summary>
    internal static class ReflectionUtils
    {
        /// <summary>
        /// Creates an instance through the type's parameterless constructor, public or not.
        /// </summary>
        public static T Construct<T>(Type type)
        {
            return (T)Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// The distinct non-empty values of the named string property of the items, sorted
        /// without regard to case; values differing only in case count once (the first seen wins).
        /// </summary>
        public static IList<string> GetUniqueStringPropertyValues(IEnumerable items, string propertyName)
        {
            SortedDictionary<string, string> values = new SortedDictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (object item in items)
            {
                if (item == null)
                    continue;
                PropertyInfo property = FindProperty(item.GetType(), propertyName);
                if (property == null)
                    continue;
                string value = property.GetValue(item, null) as string;
                if (!string.IsNullOrEmpty(value) && !values.ContainsKey(value))
                    values.Add(value, value);
            }
            return new List<string>(values.Values);
        }

        /// <summary>
        /// Public properties first; then those of the type's interfaces, for explicit
        /// implementations.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string propertyName)
        {
            PropertyInfo property = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property != null)
                return property;
            foreach (Type interfaceType in type.GetInterfaces())
            {
                property = interfaceType.GetProperty(propertyName);
                if (property != null)
                    return property;
            }
            return null;
        }
    }
}
