/*
 * Shows a list of play lists in a single-column details list view and keeps it in step with an
 * items source that raises change events. Each source change rebuilds every row, with alternating
 * background colours, and then appends a gray row whose Tag is null. Releasing the mouse while
 * that row is selected raises a request to create a new play list. Renames made in place are not
 * applied to the row but passed on as an event carrying the play list and the new text.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MotionStudio.ViewModels;

namespace MotionStudio
{
    internal partial class PlayListsListView : UserControl
    {
        private IPlayListsListViewItemsSource _itemsSource;

        public PlayListsListView()
        {
            InitializeComponent();

            OddItemColor = Color.FromArgb(238, 238, 249);
            EvenItemColor = Color.FromArgb(221, 221, 233);
        }

        public IPlayListsListViewItemsSource ItemsSource
        {
            get => _itemsSource;

            set
            {
                // Assigning the same source again does nothing; otherwise handlers move from the
                // old source to the new one and the rows are rebuilt, so assigning null leaves
                // only the gray row.
                if (!ReferenceEquals(_itemsSource, value))
                {
                    if (_itemsSource != null)
                    {
                        _itemsSource.ItemsChanged -= OnItemsChanged;

                        _itemsSource.SelectedPlayListChanged -= OnSelectedPlayListChanged;
                    }

                    _itemsSource = value;

                    if (_itemsSource != null)
                    {
                        _itemsSource.ItemsChanged += OnItemsChanged;

                        _itemsSource.SelectedPlayListChanged += OnSelectedPlayListChanged;
                    }

                    OnItemsChanged(this, EventArgs.Empty);
                }
            }
        }

        public Color OddItemColor { get; set; }

        public Color EvenItemColor { get; set; }

        public event EventHandler<PlayListNameChangedEventArgs> PlayListNameChanged;

        public void BeginEditSelectedPlayListName()
        {
            if (listView1.SelectedItems.Count == 1)
            {
                listView1.SelectedItems[0].BeginEdit();
            }
        }

        private void OnItemsChanged(object sender, EventArgs e)
        {
            try
            {
                listView1.BeginUpdate();

                listView1.Items.Clear();

                if (_itemsSource != null)
                {
                    foreach (var item in _itemsSource.Items)
                    {
                        var listViewItem = ConvertItemViewModelToListViewItem(item);

                        // The colour is picked from the count before this row is added, so the
                        // first row (count 0) gets OddItemColor and the second (count 1) gets
                        // EvenItemColor.
                        listViewItem.BackColor = (listView1.Items.Count % 2 == 0) ? OddItemColor : EvenItemColor;

                        listViewItem.Selected = (item == _itemsSource.SelectedPlayList);

                        listView1.Items.Add(listViewItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Util.GlobalExceptionHandler(this, ex);
            }
            finally
            {
                // hack

                var tempItem = listView1.Items.Add(string.Format("({0})", Strings.CommandCreateNewPlaylist));

                tempItem.ForeColor = Color.Gray;

                listView1.EndUpdate();
            }
        }

        private void OnSelectedPlayListChanged(object sender, EventArgs e)
        {
            // Items are only reselected when the shown selection differs from the source's, which
            // keeps a selection raised by this control from being applied to it again.
            if (_itemsSource != null && !ReferenceEquals(SelectedPlayList, _itemsSource.SelectedPlayList))
            // this event might fire while selected item is still unsaved INEW item
            {
                try
                {
                    listView1.BeginUpdate();

                    foreach (ListViewItem item in listView1.Items)
                    {
                        // Tags are compared by reference; when the source has no selected play
                        // list, the gray row, whose Tag is null, ends up selected.
                        item.Selected = (item.Tag == _itemsSource.SelectedPlayList);
                    }
                }
                finally
                {
                    listView1.EndUpdate();
                }
            }
        }

        private static ListViewItem ConvertItemViewModelToListViewItem(PlayListViewModel item)
        {
            return new ListViewItem(item.Name) { Tag = item };
        }

        public PlayListViewModel SelectedPlayList
        {
            // Yields null when nothing is selected or the gray row is selected, because that row's
            // Tag is not a view model.
            get { return listView1.SelectedItems.OfType<ListViewItem>().Select(item => item.Tag as PlayListViewModel).FirstOrDefault(); }
        }

        public event EventHandler SelectedPlayListChanged;

        public event EventHandler CreateNewPlayListRequested;

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            Util.Fire(SelectedPlayListChanged, this);
        }

        private void listView1_Resize(object sender, EventArgs e)
        {
            columnPlayListName.Width = listView1.ClientSize.Width;
        }

        private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            e.CancelEdit = true; // label will be updated separately

            // Renaming the gray row or leaving an empty label raises nothing.
            if (PlayListNameChanged != null && SelectedPlayList != null && !string.IsNullOrEmpty(e.Label))
            {
                // The row index is kept before the event is raised so the same row can be selected
                // again afterwards; clearing and adding it raises SelectedIndexChanged once more.
                var selectedIndex = listView1.SelectedIndices[0];

                var args = new PlayListNameChangedEventArgs(SelectedPlayList, e.Label);

                PlayListNameChanged(this, args);

                listView1.SelectedIndices.Clear();

                listView1.SelectedIndices.Add(selectedIndex);
            }
        }

        private void listView1_MouseUp(object sender, MouseEventArgs e)
        {
            // A selected row with no Tag can only be the gray row added after each rebuild.
            if (listView1.SelectedItems.Count == 1 && listView1.SelectedItems[0].Tag == null)
            {
                Util.Fire(CreateNewPlayListRequested, this);
            }
        }
    }
}
