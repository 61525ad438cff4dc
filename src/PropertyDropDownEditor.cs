/*
 * Shows a custom control in a property grid drop-down to edit a CustomPropertyDescriptor's value.
 * EditValue finds the descriptor, creates the control named by its editor parameters, hands it the
 * parameters, formatter and current value, and shows it through the grid's editor service. When
 * the control raises EditDone the drop-down closes, and the control's Value becomes the result.
 */
using System;
using System.Linq;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Super_Sequencer_Designer
{
    public class PropertyDropDownEditor : UITypeEditor
    {
        public override bool IsDropDownResizable
        {
            get
            {
                return true;
            }
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a provider or editor service the value comes back unchanged.
            if (provider != null)
            {
                IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (editorService == null)
                    return value;

                CustomPropertyDescriptor customProperty = context.PropertyDescriptor as CustomPropertyDescriptor;

                // When the grid passes a descriptor of another type, context.Instance must be an
                // object[] whose first element is a ClassCustom, and the descriptor is found there
                // by name.
                if(customProperty == null)
                {
                    ClassCustom custom = ((object[])context.Instance).First() as ClassCustom;
                    customProperty = custom.First(r => r.Name == context.PropertyDescriptor.Name) as CustomPropertyDescriptor;
                }

                // The first element of the editor parameters must be the Type of a control that
                // derives from RaldarenPropertyGenericEditor; that control is built fresh on each
                // edit.
                RaldarenPropertyGenericEditor editor = Activator.CreateInstance((Type)((object[])customProperty.EditorParametersExpression.Value).First()) as RaldarenPropertyGenericEditor;
                if (editor == null)
                    throw new Exception("UI Editor must derive from "+typeof(RaldarenPropertyGenericEditor).Name+" UI Editor!");

                editor.EditorParameters = customProperty.EditorParametersExpression.Value;
                editor.ValueFormatter = customProperty.ValueFormatterExpression.Value as ValueFormatter;
                editor.Value = value;
                // InitEditor runs after the parameters, formatter and value are set, so it can use
                // them.
                editor.InitEditor();

                // The handler must be attached before DropDownControl, which does not return until
                // the drop-down closes.
                editor.EditDone += (sender, e) => { editorService.CloseDropDown(); };

                editorService.DropDownControl(editor);

                // Whatever the control holds when the drop-down closes is returned, whether or not
                // EditDone fired.
                value = editor.Value;
            }
            return value;
        }
    }
}
