/*
 * Holds a folder of library elements of any type and a WinForms control that lists them. Each
 * ListView item shows its element's ToString text and keeps the element itself in Tag.
 * UpdateContainers rebuilds the items from RootFolder, SelectedElement maps the single selection
 * back to its element, and the ListView's selection change is re-raised as SelectedIndexChaged.
 * Most of the Is… flags and the other simple properties are only stored here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Charamin.Lib
{
    /// <summary>
    /// A folder of library elements (shown by their text).
    /// </summary>
    public class CmLibraryFolder
    {
        /// <summary>
        /// The field is readonly, but its list can still change. It accepts duplicates and nulls,
        /// and a null child makes UpdateContainers throw when it calls ToString.
        /// </summary>
        public readonly List<object> Children = new List<object>();

        public void AddChild(object element)
        {
            Children.Add(element);
        }

        public void Clear()
        {
            Children.Clear();
        }
    }

    public enum CmLibraryControlViewType
    {
        LargeIcon,
        List,
    }

    /// <summary>
    /// A list of a library folder's elements to choose from.
    /// </summary>
    public class CmLibrarySelectionControl : UserControl
    {
        /// <summary>
        /// MultiSelect false allows at most one selected item. HideSelection false keeps that item
        /// highlighted after focus leaves.
        /// </summary>
        private readonly ListView listView = new ListView { Dock = DockStyle.Fill, MultiSelect = false, HideSelection = false };
        private CmLibraryControlViewType viewType;

        public CmLibraryFolder RootFolder { get; set; }
        /// <summary>
        /// Listing reads only RootFolder, not CurrentFolder.
        /// </summary>
        public CmLibraryFolder CurrentFolder { get; set; }
        public string TabTitle { get; set; }
        public Size ItemSize { get; set; }
        public string SelectedElementFilePath { get; set; }
        public bool IsAddButtonEnable { get; set; }
        public bool IsAddButtonVisible { get; set; }
        public bool IsCheckable { get; set; }
        public bool IsControlPanelVisible { get; set; }
        public bool IsEnableDragOut { get; set; }
        public bool IsRemoveButtonEnable { get; set; }
        public bool IsRemoveButtonVisible { get; set; }
        public bool IsSelectionClearClickOnEmpty { get; set; }
        public bool IsSettingButtonEnable { get; set; }
        public bool IsSettingButtonVisible { get; set; }
        public event EventHandler SelectedIndexChaged;

        public CmLibrarySelectionControl()
        {
            Controls.Add(listView);
            listView.SelectedIndexChanged += (s, e) =>
            {
                // The handler is copied first so it cannot become null between the check and the
                // call.
                EventHandler handler = SelectedIndexChaged;
                if (handler != null) handler(this, EventArgs.Empty);
            };
        }

        public CmLibraryControlViewType ViewType
        {
            get { return viewType; }
            set
            {
                viewType = value;
                // Every value other than LargeIcon maps to View.List.
                listView.View = value == CmLibraryControlViewType.LargeIcon ? View.LargeIcon : View.List;
            }
        }

        /// <summary>
        /// The chosen element, or null.
        /// </summary>
        public object SelectedElement
        {
            // The result is the Tag of the first selected item, which is the element added in
            // UpdateContainers.
            get { return listView.SelectedItems.Count > 0 ? listView.SelectedItems[0].Tag : null; }
            set
            {
                // Elements are matched by reference. Null, or an element that is not in the list,
                // leaves nothing selected.
                foreach (ListViewItem item in listView.Items) item.Selected = value != null && item.Tag == value;
            }
        }

        /// <summary>
        /// Lists the root folder's elements again.
        /// </summary>
        public void UpdateContainers()
        {
            // Updating is suspended while the items are rebuilt, so the list is not repainted for
            // each item.
            listView.BeginUpdate();
            listView.Items.Clear();
            // A null RootFolder leaves the list empty.
            if (RootFolder != null)
            {
                foreach (object child in RootFolder.Children)
                {
                    listView.Items.Add(new ListViewItem(child.ToString()) { Tag = child });
                }
            }
            listView.EndUpdate();
        }
    }
}
