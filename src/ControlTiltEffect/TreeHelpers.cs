/*
 * Extension methods that walk upward through the visual tree, yielding each FrameworkElement
 * ancestor of a node, nearest first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ControlTiltEffect
{
    static class TreeHelpers
    {
        // Return all ancestors of supplied node
        public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement node)
        {
            FrameworkElement current = node;
            // The walk stops at the first parent that is missing or is not a FrameworkElement, so
            // any ancestors above such a visual are not returned.
            while ((current = current.GetVisualParent()) != null)
            {
                yield return current;
            }
        }

        // Return an element's visual tree parent.
        public static FrameworkElement GetVisualParent(this FrameworkElement node)
        {
            return VisualTreeHelper.GetParent(node) as FrameworkElement;
        }
    }
}
