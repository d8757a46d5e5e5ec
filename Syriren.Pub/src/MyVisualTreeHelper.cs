using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics;

namespace Syriren
{
    /// <summary>
    /// 方便操作VisualTree的静态类
    /// A static class to make use of the UI VisualTree easier
    /// </summary>
    public static class MyVisualTreeHelper
    {
        /// <summary>
        /// 返回当前元素的所有直接下级子元素
        /// Returns a IList of all the children of the passed parent element.
        /// </summary>
        /// <param name="parent">The parent DependencyObject.</param>
        /// <returns>A IList of DependencyObject.</returns>
        public static List<DependencyObject> GetVisualChildren(this DependencyObject parent)
        {
            // Returns an empty list, never null, when the parent has no visual children.
            List<DependencyObject> list = new List<DependencyObject>();
            // Debug.Assert only fires in debug builds; in release a null parent reaches
            // VisualTreeHelper.GetChildrenCount unchecked.
            Debug.Assert(parent != null, "The parent cannot be null.");
            int childCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childCount; ++i)
            {
                list.Add(VisualTreeHelper.GetChild(parent, i));
            }
            return list;
        }
        
        /// <summary>
        /// 找到某个元素的子元素中第一个类型为ItemType的元素
        /// 可以使用这个方法查找到一个容器里面所有的第一级类型为ItemType的元素
        /// This method can be used to find the immediate child element in a container whose type is of the type parameter.
        /// </summary>
        /// <param name="parent">The parent element.类型为FrameworkElement的要被寻找的对象</param>
        /// <param name="ItemType">The type to search.需要寻找的类型</param>
        /// <returns>Then FrameworkElement that matches the type please.</returns>
        /// <example>
        /// <code>
        /// FrameworkElement element = container.GetFirstElementByType(typeof(Button));
        /// </code>
        /// </example>
        public static FrameworkElement GetFirstElementByType(this FrameworkElement parent, Type ItemType)
        {
            Debug.Assert(ItemType != null, "The ItemType cannot be null.");
            //用非递归方法，从最左边忽略优先规则遍历下去查找元素符合的类型为ItemType的子元素
            Queue<FrameworkElement> q = new Queue<FrameworkElement>(GetVisualChildren(parent).OfType<FrameworkElement>());
            // Breadth-first search: all children at one depth are tested before any grandchild, so
            // the match returned is the shallowest one, leftmost at that depth.
            while (q.Count > 0)
            {
                FrameworkElement tree = q.Dequeue();
                // Exact type match only; an instance of a subclass of ItemType is not returned.
                if (tree.GetType() == ItemType)
                {
                    return tree;
                }
                // Children that are not FrameworkElement are dropped by OfType, so their whole
                // subtree is never searched.
                foreach (FrameworkElement child in GetVisualChildren(tree).OfType<FrameworkElement>())
                {
                    q.Enqueue(child);
                }
            }
            // Null when nothing in the subtree matches; the parent itself is never tested.
            return null;
        }
        /// <summary>
        /// 类似广度遍历方式得到所有的下级子元素
        /// 可以用这个方法获取一个容器内的所有下层元素(只通过一次遍历)
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static List<FrameworkElement> GetLogicalChildrenBreadthFirst(this FrameworkElement parent)
        {
            Debug.Assert(parent != null, "The parent cannot be null.");
            Queue<FrameworkElement> q = new Queue<FrameworkElement>(GetVisualChildren(parent).OfType<FrameworkElement>());
            List<FrameworkElement> resultlist = new List<FrameworkElement>();
            // The parent itself is not in the result; elements appear level by level, e.g.
            // children A, B with A having child C gives A, B, C.
            while (q.Count > 0)
            {
                FrameworkElement element = q.Dequeue();
                resultlist.Add(element);
                foreach (FrameworkElement child in GetVisualChildren(element).OfType<FrameworkElement>())
                {
                    q.Enqueue(child);
                }
            }
            return resultlist;
        }
        /// <summary>
        /// 查找某类型的元素
        /// Finds the elements by type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent">The parent element to search.</param>
        /// <param name="IncludeNested">If set to <c>true</c> [include children that are nested to another level within a search princess as long as they are a child type.].</param>
        /// <returns></returns>
        public static List<T> GetElementsByType<T>(this FrameworkElement parent, bool IncludeNested) where T : FrameworkElement
        {
            Queue<FrameworkElement> q = new Queue<FrameworkElement>(GetVisualChildren(parent).OfType<FrameworkElement>());
            List<T> resultList = new List<T>();
            while (q.Count > 0)
            {
                FrameworkElement element = q.Dequeue();
                // Exact type comparison, so subclasses of T are skipped and their descendants are
                // still searched.
                if (element.GetType() == typeof(T))
                {
                    resultList.Add(element as T);
                    // Without IncludeNested the search stops descending at a match, so a T inside
                    // another T is not returned.
                    if (!IncludeNested)
                        continue;
                }
                foreach (FrameworkElement child in GetVisualChildren(element).OfType<FrameworkElement>())
                {
                    q.Enqueue(child);
                }
            }
            return resultList;
        }
        /// <summary>
        /// 通过容器内的UIElement获得这个类型的第一个外面包容这个UIElement 的上级元素 （这只是其中一个构重载方法）
        /// This is a template helper method that makes searching for an instance of T easier.
        /// </summary>
        /// <typeparam name="T">The type of element we wish to locate.</typeparam>
        /// <param name="fe">The control we wish to locate the parent instance of type T.</param>
        /// <returns>An instance of T if found, othewise null.</returns>
        public static T GetContainerOfType<T>(this FrameworkElement fe) 
            where T : FrameworkElement
        {
            // The starting element counts, so if fe is already a T it is returned itself.
            FrameworkElement element = fe;

            // only using VisualTreeHelper against visual elements.
            while (element != null && (!(element is T)))
                element = VisualTreeHelper.GetParent(element) as FrameworkElement;

            // The loop ends either on a T or on null, so this yields null when no ancestor is a T
            // or a non-FrameworkElement parent breaks the chain.
            if (element is T) return element as T;
            else return default(T);
        }
    }
}
