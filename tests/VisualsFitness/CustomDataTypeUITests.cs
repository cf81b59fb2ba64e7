/*
 * Checks that the shared CustomDataTypeUI instance finds UI handlers by a data type's Id rather
 * than by object identity. A handler set with one DataType must come back for another DataType
 * carrying the same Guid. A second registration under that Guid replaces the first, and an unknown
 * type or null gives null. DataType and Handler are minimal stubs, and only the DataType's Guid
 * and the Handler's reference are checked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using Xunit;

namespace DravoVanSoftware.Tests.VisualsFitness
{
    public class CustomDataTypeUITests
    {
        [Fact]
        public void HandlerIsFoundByDataTypeId()
        {
            // A fresh Guid keeps entries already registered on the shared Instance from matching.
            Guid id = Guid.NewGuid();
            Handler first = new Handler(), second = new Handler();
            CustomDataTypeUI ui = CustomDataTypeUI.Instance;

            ui.SetUIHandler(new DataType(id), first);
            // Another instance of the same data type, as a loaded logbook hands it over.
            Assert.Same(first, ui.GetUIHandler(new DataType(id)));

            // A second handler for the same Guid must replace the first rather than sit beside it.
            ui.SetUIHandler(new DataType(id), second);
            Assert.Same(second, ui.GetUIHandler(new DataType(id)));

            // Both an unregistered Guid and null must give null rather than throw.
            Assert.Null(ui.GetUIHandler(new DataType(Guid.NewGuid())));
            Assert.Null(ui.GetUIHandler(null));
        }

        /// <summary>
        /// DataType does not override Equals, so two instances differ as objects and can only match
        /// through Id.
        /// </summary>
        private class DataType : ICustomDataFieldDataType
        {
            private readonly Guid id;
            public DataType(Guid id) { this.id = id; }
            public Guid Id { get { return id; } }
            public string Name { get { return "test"; } }
            public object LoadValue(XmlElement node) { return null; }
            public void StoreValue(XmlElement node, object value) { }
            public IList<CustomDataFieldGroupAggregation.AggregationType> ValidAggregationTypes(ICustomDataFieldDefinition fieldDefinition) { return null; }
        }

        /// <summary>
        /// Every member returns null, zero or Near; only the handler's reference is compared with
        /// Assert.Same.
        /// </summary>
        private class Handler : CustomDataTypeUI.IUIHandler
        {
            public IDetailPage CreateOptionsPageControl(ISelectionProvider selectionProvider) { return null; }
            public Control CreateEditorControl(ICustomDataFieldDefinition fieldDefinition) { return null; }
            public void SetEditorObject(ICustomDataFieldDefinition fieldDefinition, Control control, ICustomDataValueCollection valueCollection) { }
            public int ListDefaultWidth(ICustomDataFieldDefinition fieldDefinition) { return 0; }
            public StringAlignment ListDefaultTextAlign(ICustomDataFieldDefinition fieldDefinition) { return StringAlignment.Near; }
            public string ListItemText(ICustomDataFieldDefinition fieldDefinition, ICustomDataValueCollection item, bool clipboardFormat) { return null; }
            public string ListGroupText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items, bool clipboardFormat) { return null; }
        }
    }
}
