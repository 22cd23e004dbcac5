/*
 * Recursive search of the WPF visual tree.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 在可视树中查找控件
    /// </summary>
    public static class VisualTreeFindObject
    {
        /// <summary>
        /// 查找 obj 下所有类型为 T 的子控件；name 不为空时只取 Name 等于 name 的控件
        /// </summary>
        public static List<T> GetChildObjects<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // Depth-first, parent before its descendants, and it keeps descending below matches,
            // so nested matches are included; obj itself is never tested. For Grid > Border >
            // TextBlock, GetChildObjects<FrameworkElement>(grid, null) returns Border then
            // TextBlock.
            List<T> childList = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                // Only the visual tree is walked, so elements not yet templated or loaded are not
                // found.
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                T element = child as T;
                if (element != null && (string.IsNullOrEmpty(name) || element.Name == name))
                {
                    childList.Add(element);
                }
                childList.AddRange(GetChildObjects<T>(child, name));
            }
            return childList;
        }
    }
}
