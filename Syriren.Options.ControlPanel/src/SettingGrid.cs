/*
 * Filters a tree of nested setting sections by search text. Setting the attached FilterText on a
 * panel pushes the text into every SettingGrid found under it. Each grid then shows itself if the
 * text is empty, matches its own TextForSearch, or matches one of its SettingLabel descendants,
 * and collapses otherwise. A visible grid passes the text on to its nested grids, so filtering
 * runs top-down and a collapsed grid leaves its children untouched.
 */
namespace Syriren.Options.ControlPanel
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System;
using System.Diagnostics;

    public class SettingGrid : Grid
    {
        public SettingGrid()
        {
        }

        /// <summary>
        /// Callback for the attached property: it expects the element it is set on to be a Panel,
        /// and writes the new text into the instance FilterText of each SettingGrid found under it,
        /// which starts each grid's own evaluation.
        /// </summary>
        private static void OnFilterTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Debug.Assert(d is Panel);

            List<SettingGrid> setionsInLoop = MyVisualTreeHelper.GetElementsByType<SettingGrid>(d as FrameworkElement, false);
            foreach (SettingGrid section in setionsInLoop)
            {
                // Set the FilterText propertey to the value.
                // This will trigger a cascade.
                section.FilterText = e.NewValue.ToString();
            }
        }

        public event EventHandler FilterTextChanged;

        public static readonly DependencyProperty FilterTextProperty =
            DependencyProperty.RegisterAttached("FilterText", typeof(string), typeof(SettingGrid),
            new PropertyMetadata(string.Empty, OnFilterTextChanged));

        private string _filterText;
        public string FilterText
        {
            get
            {
                return _filterText;
            }
            private set
            {
                // Only a changed value re-runs the filter, so setting the same text twice neither
                // re-evaluates visibility nor raises the event.
                if (_filterText != value)
                {
                    _filterText = value;
                    this.OnFilterTextChanged();
                }
            }
        }

        /// <summary>
        /// Gets and sets the displayal text that for search.
        /// </summary>
        public string TextForSearch { get; set; }

        private void OnFilterTextChanged()
        {
            // Invoke event.
            if (FilterTextChanged != null)
                FilterTextChanged(this, EventArgs.Empty);

            bool match = false;
            string filterText = this.FilterText;

            if (this.FilterText == string.Empty)
            {
                match = true;
            }
            else
            {
                string searchKey = this.FilterText.ToUpper();

                // Matching is case-insensitive because both sides are upper-cased. When the grid's
                // own search text matches, its children get an empty filter so all of them show;
                // for example, filter "net" against TextForSearch "Network" gives "NETWORK"
                // containing "NET", so this grid and everything under it become visible.
                if (this.TextForSearch != null && this.TextForSearch.ToUpper().Contains(searchKey))
                {
                    match = true;
                    filterText = string.Empty;
                }
                else
                {
                    List<SettingLabel> labels = MyVisualTreeHelper.GetElementsByType<SettingLabel>(this, false);

                    foreach (SettingLabel label in labels)
                    {
                        if (label.Text.ToUpper().Contains(searchKey))
                        {
                            match = true;
                            break;
                        }
                    }
                }
            }

            this.Visibility = match ? Visibility.Visible : Visibility.Collapsed;

            if (match)
            {
                List<SettingGrid> setionsInLoop = MyVisualTreeHelper.GetElementsByType<SettingGrid>(this, false);
                //設定項目
                foreach (SettingGrid section in setionsInLoop)
                {
                    // Set the FilterText propertey to the value. 
                    // This will trigger a cascade.
                    section.FilterText = filterText;
                }
            }
        }
    }
}
