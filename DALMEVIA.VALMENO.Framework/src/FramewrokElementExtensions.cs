using System.Windows;
using System.Windows.Media;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// Provides several extension methods for an easy navigation through the element tree
    /// </summary>
    public static class FramewrokElementExtensions
    {
        /// <summary>
        /// Finds the parent element of an element (works also when Child is of type TextBlock)
        /// </summary>
        /// <typeparam name="T">Requested parent element type</typeparam>
        /// <param name="element">Child element</param>
        /// <returns>parent of type T if found, otherwise default(T)</returns>
        public static T FindParent<T>(this DependencyObject element) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(element);

            //we've reached the end of the tree
            if (parentObject == null) return default(T);

            //check if the parent matches the type we're looking for
            if (parentObject is T)
            {
                // Stops at the nearest ancestor of type T, so a T further up the tree is never
                // returned.
                return (T)parentObject;
            }
            else
            {
                // 使用递归查找Xaml树中的T的父控件，如果到最后的父控件是桌面则返回null
                DependencyObject newParentObject = parentObject.FindParent<T>();
                // The recursive call returns either a T or default(T), so this test only passes a
                // found ancestor through.
                if (newParentObject != null && newParentObject is T)
                {
                    return (T)newParentObject;
                }
                return default(T);
            }
        }
    }
}
