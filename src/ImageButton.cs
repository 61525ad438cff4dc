using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// A button drawn as an image only: NormalImage, and HoverImage while the mouse is over it.
    /// Callers tell buttons apart by the NormalImage instance they were given.
    /// </summary>
    public class ImageButton : Button
    {
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(ImageButton));

        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.Register("HoverImage", typeof(ImageSource), typeof(ImageButton));

        private static readonly ControlTemplate m_template;

        static ImageButton()
        {
            const string imageName = "Image";
            m_template = new ControlTemplate(typeof(ImageButton));
            var image = new FrameworkElementFactory(typeof(Image), imageName);
            image.SetValue(Image.SourceProperty, new TemplateBindingExtension(NormalImageProperty));
            image.SetValue(Image.StretchProperty, Stretch.Uniform);
            m_template.VisualTree = image;

            var hoverTrigger = new Trigger { Property = IsMouseOverProperty, Value = true };
            hoverTrigger.Setters.Add(new Setter(Image.SourceProperty,
                new Binding(HoverImageProperty.Name) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) }, imageName));
            m_template.Triggers.Add(hoverTrigger);
        }

        public ImageButton()
        {
            // Set locally, so a style given to the button (ListBoxEx sets one) keeps the image
            // look.
            Template = m_template;
        }

        public static ImageButton Create(ImageSource normalImage, ImageSource hoverImage)
        {
            return new ImageButton { NormalImage = normalImage, HoverImage = hoverImage };
        }

        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }
    }
}
