/*
 * Supplies the TreeList's default row content and cell text. The content provider turns the input
 * into root rows, and gives children and parents only for TreeListNode elements. The label
 * provider unwraps a TreeListNode to its element and reads, by reflection, a readable, non-indexed
 * public property named like the column's Id. It falls back to the element's own text. Neither
 * class keeps state, and every method is virtual so subclasses can replace single steps.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;

namespace DravoVanSoftware.Common.Visuals
{
    public partial class TreeList
    {
        /// <summary>
        /// Content of a flat list, or of a tree of TreeListNode: the input's items are the root
        /// rows, and only TreeListNode elements have children.
        /// </summary>
        public class DefaultContentProvider : IContentProvider
        {
            public virtual IList GetElements(object inputElement)
            {
                // An IList input is handed back itself rather than copied. A string is not an
                // IList, so as an IEnumerable it becomes one row per character.
                if (inputElement is IList)
                {
                    return (IList)inputElement;
                }
                // Any other enumerable is copied in order; an input that is neither, such as a
                // single plain object, yields an empty list and so no rows.
                ArrayList elements = new ArrayList();
                if (inputElement is IEnumerable)
                {
                    foreach (object element in (IEnumerable)inputElement)
                    {
                        elements.Add(element);
                    }
                }
                return elements;
            }

            public virtual IList GetChildren(object parentElement)
            {
                TreeListNode node = parentElement as TreeListNode;
                if (node != null)
                {
                    // The children are copied into a new list, so changes a caller makes to the
                    // result do not reach the node.
                    return new ArrayList((ICollection)node.Children);
                }
                return new ArrayList();
            }

            public virtual object GetParent(object element)
            {
                TreeListNode node = element as TreeListNode;
                return node != null ? node.Parent : null;
            }

            public virtual bool HasChildren(object element)
            {
                TreeListNode node = element as TreeListNode;
                // A node whose Children list is empty counts as a leaf.
                return node != null && node.Children.Count > 0;
            }

            public virtual void InputChanged(object oldInput, object newInput)
            {
            }
        }

        /// <summary>
        /// Shows, in each column, the element's public property named like the column's Id; an
        /// element without such a property shows its own text. A TreeListNode shows its element.
        /// </summary>
        public class DefaultLabelProvider : ILabelProvider
        {
            public virtual Image GetImage(object element, Column column)
            {
                return null;
            }

            public virtual string GetText(object element, Column column)
            {
                if (element is TreeListNode)
                {
                    element = ((TreeListNode)element).Element;
                }
                if (element == null)
                {
                    return "";
                }
                if (column != null && !string.IsNullOrEmpty(column.Id))
                {
                    PropertyInfo property = FindProperty(element.GetType(), column.Id);
                    if (property != null)
                    {
                        object value = property.GetValue(element, null);
                        // A property that returns null shows as empty text, not as the element's
                        // own text.
                        return value != null ? value.ToString() : "";
                    }
                }
                return element.ToString();
            }

            private static PropertyInfo FindProperty(Type type, string name)
            {
                PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                // Write-only and indexed properties are passed over, since GetValue is called
                // without index arguments.
                if (property != null && property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
                // The first interface that has a matching readable, non-indexed property wins.
                // This also reaches properties a class implements only explicitly, which are not
                // public on the class itself.
                foreach (Type interfaceType in type.GetInterfaces())
                {
                    property = interfaceType.GetProperty(name);
                    if (property != null && property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        return property;
                    }
                }
                return null;
            }
        }
    }
}
