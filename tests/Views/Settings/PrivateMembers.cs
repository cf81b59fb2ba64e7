/*
 * Finds fields and methods by name, starting at the object's runtime type and walking up through
 * its base types. This is needed because a private member of a base class is not returned when its
 * derived type is searched. SetField and Field both go through FindField, while Invoke does its
 * own walk. An unknown name throws instead of returning null.
 */
using System;
using System.Reflection;

namespace DravoVanSoftware.Tests.Views.Settings
{
    /// <summary>
    /// Reaches the pages' private fields and methods, declared on the object's own class or on one
    /// of its bases.
    /// </summary>
    internal static class PrivateMembers
    {
        public static void SetField(object target, string name, object value)
        {
            FindField(target.GetType(), name).SetValue(target, value);
        }

        public static T Field<T>(object target, string name)
        {
            // A field whose value does not match T throws InvalidCastException here.
            return (T)FindField(target.GetType(), name).GetValue(target);
        }

        public static FieldInfo FindField(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                // The first match wins, starting from the most derived class, so a field
                // redeclared in a subclass hides the one in its base.
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(name);
        }

        public static object Invoke(object target, string name, params object[] args)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                // DeclaredOnly keeps each step to one class; two overloads with this name in the
                // same class make GetMethod throw AmbiguousMatchException.
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (method != null)
                    return method.Invoke(target, args);
            }
            throw new MissingMethodException(name);
        }
    }
}
