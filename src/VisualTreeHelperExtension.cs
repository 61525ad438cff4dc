using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Walks the visual and logical trees as one tree. A ContentControl's content is treated as if
    /// it were the control's own child.
    /// </summary>
    public static class VisualTreeHelperExtension
    {
        /// <summary>
        /// Yields ancestors only, nearest first. The starting object is not included. Returns
        /// nothing when it has no parent.
        /// </summary>
        public static IEnumerable<DependencyObject> GetUpTree(this DependencyObject dependencyObject)
        {
            while(dependencyObject != null)
            {
                // because framework content element doenst have visual parent.
                if(dependencyObject is FrameworkContentElement)
                {
                    // Content elements such as Run or Paragraph are not Visuals, so
                    // VisualTreeHelper.GetParent would throw on them. Their logical parent is used
                    // instead.
                    dependencyObject = ((FrameworkContentElement)dependencyObject).Parent;
                }
                else
                {
                    dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                }
                if(dependencyObject != null)
                {
                    yield return dependencyObject;
                }
            }
        }

        /// <summary>
        /// Breadth-first walk that yields the start object itself first.
        /// </summary>
        public static IEnumerable<DependencyObject> GetSubTreeFlat(this DependencyObject dependencyObject)
        {
            var que = new Queue<DependencyObject>();
            que.Enqueue(dependencyObject);
            while(que.Count > 0)
            {
                var dObject = que.Dequeue();
                yield return dObject;

                // Compare with raw WPF, we need contentcontrols to behave as "no element"
                if(dObject is ContentControl)
                {
                    // The content is queued as an extra item, and its visual children are read
                    // when it is dequeued.
                    var dpContent = ((ContentControl)dObject).Content as DependencyObject;
                    if(dpContent != null)
                    {
                        que.Enqueue(dpContent);
                        // The content's visual children are listed instead of the control's
                        // template parts. This is how the control acts as "no element".
                        continue;
                    }
                }

                if(!(dObject is Visual) && !(dObject is Visual3D))
                {
                    continue;
                }

                var count = VisualTreeHelper.GetChildrenCount(dObject);
                for(int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(dObject, i);
                    que.Enqueue(child);
                }
            }
        }
    }
}
