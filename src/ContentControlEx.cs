using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// A ContentControl that draws its Background, BorderBrush, BorderThickness and Padding around
    /// the content (the stock ContentControl template shows the content only), so an empty one can
    /// serve as a coloured fill. Its automation name is the visible text inside it.
    /// </summary>
    public class ContentControlEx : ContentControl
    {
        private static readonly ControlTemplate m_template;

        static ContentControlEx()
        {
            m_template = new ControlTemplate(typeof(ContentControlEx));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));

            // The presenter takes Content, ContentTemplate and ContentTemplateSelector from the
            // templated control by default.
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(HorizontalAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));
            presenter.SetValue(VerticalAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));
            border.AppendChild(presenter);
            m_template.VisualTree = border;
        }

        public ContentControlEx()
        {
            // Set locally so the theme's ContentControl style cannot replace it; styles given to
            // the control still apply their other setters.
            Template = m_template;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ContentAutomationPeer(this);
        }
    }
}
