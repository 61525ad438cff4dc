using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The drop-down editors of the property grids, driven through PropertyDropDownEditor as the
    /// grid does; the editor service stands in for the user.
    /// </summary>
    public class PropertyDropDownEditorTests
    {
        class EditorService : IWindowsFormsEditorService, IServiceProvider
        {
            private Action<Control> m_user;
            public bool Closed;

            public EditorService(Action<Control> user) { m_user = user; }
            public void DropDownControl(Control control) { m_user(control); }
            public void CloseDropDown() { Closed = true; }
            public DialogResult ShowDialog(Form dialog) { throw new NotSupportedException(); }
            public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
        }

        class Context : ITypeDescriptorContext
        {
            public Context(PropertyDescriptor descriptor) { PropertyDescriptor = descriptor; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        static object Edit(object[] editorParameters, ValueFormatter formatter, object value, EditorService service)
        {
            var descriptor = new CustomPropertyDescriptor("Setting")
            {
                EditorParametersExpression = ValueExpression.Create(editorParameters),
                ValueFormatterExpression = ValueExpression.Create(formatter),
            };
            return Edit(descriptor, value, service);
        }

        static object Edit(PropertyDescriptor descriptor, object value, EditorService service)
        {
            return new PropertyDropDownEditor().EditValue(new Context(descriptor), service, value);
        }

        // What the user does with the mouse; the handlers are protected.
        static void Raise(Control control, string onEvent, EventArgs e)
        {
            typeof(Control).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        // A bit field with named values: the list shows the names, and the picked name's raw
        // value becomes the property value.
        [Fact]
        public void ListEditorShowsLabelsAndReturnsTheValueBehindThePickedOne()
        {
            var formatter = new DictionaryValueFormatter(new Dictionary<object, string> { { 0, "Disabled" }, { 1, "Enabled" }, { 3, "Latched" } });
            string[] shown = null;
            object selectedAtStart = null;
            var service = new EditorService(control =>
            {
                var list = control.Controls.OfType<ListBox>().Single();
                shown = list.Items.Cast<object>().Select(list.GetItemText).ToArray();
                selectedAtStart = list.SelectedItem;
                list.SelectedIndex = 2;
                Raise(list, "OnClick", EventArgs.Empty);
            });

            var result = Edit(new object[] { typeof(RaldarenPropertyListEditor) }, formatter, 1, service);

            Assert.Equal(new[] { "Disabled", "Enabled", "Latched" }, shown);
            Assert.Equal(1, selectedAtStart);
            Assert.Equal(3, result);
            Assert.True(service.Closed);
        }

        // A pin's bit field with named values and a unit conversion (PDIO1's pull-up given one
        // here), shown in the pin grid a second time: its drop-down is still the list of names.
        [Fact]
        public void BitFieldWithNamedValuesAndAConversionKeepsItsListWhenShownAgain()
        {
            var pad = TestDevices.NewProject(TestDevices.Adm1266, 0x40).Device[0].GetPadRow("PDIO1");
            var map = TestDevices.Adm1266.UIViewMap.Single(m => m.BitFieldFullName == "PMBUS:PDIO_CONFIG_PDIO1:PULL_UP");
            map.BinaryToEU = map.BitFieldFullName;
            try
            {
                ClassStatic.AddPadProperties(new ClassCustom(), pad, null, true);
                var grid = new ClassCustom();
                ClassStatic.AddPadProperties(grid, pad, null, true);
                Control shown = null;

                Edit(grid.Single(p => p.Name == "PDO.PULL_UP"), 1, new EditorService(control => shown = control));

                Assert.IsType<RaldarenPropertyListEditor>(shown);
            }
            finally
            {
                map.SetBinaryToEUNull();
                TestDevices.CloseProject();
            }
        }

        // The limits come from EditorParameters as ClassBitField builds them; the value (12) lies
        // outside a fresh track bar's range (0 to 10), so it fits only once the limits are set.
        [Fact]
        public void TrackerEditorOpensOnTheValueWithinTheGivenLimitsAndReturnsWhereTheBarWasLeft()
        {
            var formatter = new LambdaFormatter(value => string.Format("{0} mV", (int)value * 5), null);
            int minimum = 0, maximum = 0, valueAtStart = 0;
            string textAtStart = null, textAfterMove = null;
            var service = new EditorService(control =>
            {
                var trackBar = control.Controls.OfType<TrackBar>().Single();
                var label = control.Controls.OfType<Label>().Single();
                minimum = trackBar.Minimum;
                maximum = trackBar.Maximum;
                valueAtStart = trackBar.Value;
                textAtStart = label.Text;
                trackBar.Value = 20;
                textAfterMove = label.Text;
                Raise(trackBar, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            });

            var result = Edit(new object[] { typeof(RaldarenPropertyTrackerEditor), new object[] { 5, 40, string.Empty } }, formatter, 12, service);

            Assert.Equal(5, minimum);
            Assert.Equal(40, maximum);
            Assert.Equal(12, valueAtStart);
            Assert.Equal("60 mV", textAtStart);
            Assert.Equal("100 mV", textAfterMove);
            Assert.Equal(20, result);
            Assert.True(service.Closed);
        }
    }
}
