using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Extension methods used across the program. Only ToImageSource names WPF types; the others
    /// run without WPF.
    /// </summary>
    public static class ClassExtension
    {
        /// <summary>
        /// The count items from index start on, e.g. bytes 3 to 18 of a buffer for (3, 16). Fewer
        /// come back when the source ends first.
        /// </summary>
        public static IEnumerable<T> TakeRange<T>(this IEnumerable<T> source, int start, int count)
        {
            return source.Skip(start).Take(count);
        }

        /// <summary>
        /// Refreshes the grid unless it holds the focus, which is where a value is being typed or
        /// picked: an idle-time refresh would throw the edit away.
        /// </summary>
        public static void SafeRefresh(this RaldarenPropertyGrid propertyGrid)
        {
            if (propertyGrid.ContainsFocus)
                return;

            propertyGrid.Refresh();
        }

        /// <summary>
        /// A frozen WPF copy of a bitmap, kept as PNG so transparency survives. The copy does not
        /// depend on the bitmap afterwards.
        /// </summary>
        public static ImageSource ToImageSource(this System.Drawing.Bitmap bitmap)
        {
            var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);
            stream.Seek(0, SeekOrigin.Begin);

            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
