using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Syriren.Obravo {
    /// <summary>
    /// Extension helpers over VisualTreeHelper for walking the rendered element tree of a control.
    /// </summary>
    public static class MyVisualTreeHelper {
        public static List<DependencyObject> GetVisualChildren(this DependencyObject parent) {
            List<DependencyObject> children = new List<DependencyObject>();

            Debug.Assert(parent != null, "The parent cannot be null.");
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int x = 0; x < childrenCount; x++) {
                children.Add(VisualTreeHelper.GetChild(parent, x));
            }

            return children;
        }

        /// <summary>
        /// Breadth-first search below parent, so the shallowest match wins. The type test is exact,
        /// so subclasses of ItemType are not matched. Returns null when nothing matches.
        /// </summary>
        public static FrameworkElement GetFirstElementByType(this FrameworkElement parent, Type ItemType) {
            Debug.Assert(ItemType != null, "The ItemType cannot be null.");
            // The parent itself is never tested, only its descendants.
            Queue<FrameworkElement> queue = new Queue<FrameworkElement>(parent.GetVisualChildren().OfType<FrameworkElement>());

            while (queue.Count > 0) {
                var obj = queue.Dequeue();
                if (obj.GetType() == ItemType)
                {
                    return obj;
                }

                foreach (var child in obj.GetVisualChildren().OfType<FrameworkElement>()) {
                    queue.Enqueue(child);
                }
            }

            return null;
        }

        /// <summary>
        /// Despite the name, this walks the visual tree, level by level. Non-FrameworkElement nodes
        /// are dropped along with everything beneath them.
        /// </summary>
        public static List<FrameworkElement> GetLogicalChildrenBreadthFirst(this FrameworkElement parent) {
            Debug.Assert(parent != null, "The parent cannot be null.");
            Queue<FrameworkElement> queue = new Queue<FrameworkElement>(parent.GetVisualChildren().OfType<FrameworkElement>());
            List<FrameworkElement> resultList = new List<FrameworkElement>();

            while (queue.Count > 0) {
                var obj = queue.Dequeue();
                resultList.Add(obj);
                foreach (var child in obj.GetVisualChildren().OfType<FrameworkElement>()) {
                    queue.Enqueue(child);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Exact-type match, so subclasses of T are skipped. With IncludeNested false, the search
        /// stops descending at a match, so a T inside another T is not returned.
        /// </summary>
        public static List<T> GetElementsByType<T>(this FrameworkElement parent, bool IncludeNested) where T : FrameworkElement {
            Queue<FrameworkElement> queue = new Queue<FrameworkElement>(parent.GetVisualChildren().OfType<FrameworkElement>());
            List<T> resultList = new List<T>();

            while (queue.Count > 0) {
                var obj = queue.Dequeue();
                if (obj.GetType() == typeof(T)) {
                    resultList.Add((T)obj);
                    if (!IncludeNested) {
                        continue;
                    }
                }

                foreach (var child in obj.GetVisualChildren().OfType<FrameworkElement>()) {
                    queue.Enqueue(child);
                }
            }

            return resultList;
        }







        /// <summary>
        /// Starts with fe itself, so an element of type T returns itself. Unlike the searches
        /// above, this uses "is", so subclasses of T also match.
        /// </summary>
        public static T GetContainerOfType<T>(this FrameworkElement fe) where T : FrameworkElement {
            // Accepts a FrameworkElement parameter for whatever framework element is available that is related to the desired control type.
            // Then checks elements for container types until found or cannot return them anymore.

            // Check the given parameter whether it could be the required container itself
            FrameworkElement p = fe;

            // If it's not of required type navigate up to find an appropriate container
            while (p != null && !(p is T))
                // Using the parent to retrieve the actual parent element itself because getLogicalParent doesn't return the correct or even any value.
                p = VisualTreeHelper.GetParent(p) as FrameworkElement;

            // Check whether we came across to appropriate container else return it as default value
            if (p is T) return p as T;
            else return default(T);
        }

    }


}
