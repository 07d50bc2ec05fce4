/*
 * Shows the approved-device list kept in the shared DataStore, split into two grids: entries whose
 * IsEP is true go in the devices grid, and all others in the computers grid. Each change to the
 * store's collection rebuilds both split lists and re-sorts them by the last clicked column, or by
 * default keys when no column has been clicked. The showDevices flag decides which grid is visible
 * and which list AclEntries, "remove all" and the enable flags act on. Both removal paths ask for
 * confirmation, require the service to exist and start, then hand the entries to the store. On
 * load, the columns are sized to fit the devices list width.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Thunderbolt.Model;
using Thunderbolt.Resources;

namespace Thunderbolt
{
    /// <summary>
    /// This dialog displays the acl.
    /// </summary>
    public partial class ManageApprovedDevicesWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// True shows the devices grid. IsDeviceChecked and IsComputerChecked are two views of this
        /// flag, and their setters do not call ShowGrid.
        /// </summary>
        private bool showDevices = true;
        private DataStore dataStore = DataStore.Me;
        public ObservableCollection<ACLEntry> AclEntriesAll { get { return dataStore.ACLEntries; } }
        public ObservableCollection<ACLEntry> AclEntriesDevices { get; set; }
        public ObservableCollection<ACLEntry> AclEntriesP2P { get; set; }
        /// <summary>
        /// The header and direction are shared by both grids, so a click in one grid sets the sort
        /// state for the other. The direction starts as Ascending, the enum's default.
        /// </summary>
        private GridViewColumnHeader lastHeaderClicked = null;
        private ListSortDirection lastDirection;

        public ManageApprovedDevicesWindow()
        {
            InitializeComponent();
            DataContext = this;
            AclEntriesDevices = new ObservableCollection<ACLEntry>();
            AclEntriesP2P = new ObservableCollection<ACLEntry>();
            AclEntriesAll.CollectionChanged += aclEntrieAll_CollectionChanged;
            // Detaches from the shared store's collection when the window closes, so the store
            // stops calling into this window.
            Closed += (sender, e) => AclEntriesAll.CollectionChanged -= aclEntrieAll_CollectionChanged;
            DevicesListBox.SelectionChanged += DevicesListBox_SelectionChanged;
            ComputerListBox.SelectionChanged += ComputerListBox_SelectionChanged;
            ShowGrid();
            // The store is refreshed before the first split, and that split skips sorting because
            // the Loaded handler sorts both grids.
            dataStore.UpdateACL();
            UpdateEntries(true);
            // AclEntries is read only once here, while showDevices is true, so this handler is
            // attached to the devices collection.
            AclEntries.CollectionChanged += AclEntries_CollectionChanged;
            Loaded += ManageApprovedDevicesWindow_Loaded;
        }

        /// <summary>
        /// Runs after layout, so the lists report real ActualWidth values; both grids are sized
        /// from the devices list's width.
        /// </summary>
        private void ManageApprovedDevicesWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Sort("VendorName", lastDirection, DevicesListBox);
            Sort("DisplayName", lastDirection, ComputerListBox);

            // process page load event after rendering page
            var widthToWorkWith = DevicesListBox.ActualWidth;
            this.FixDevicesColumns(widthToWorkWith);
            this.FixComputersColums(widthToWorkWith);
        }

        /// <summary>
        /// Column 1 is given 5 units beyond its current width. Column 0 gets the working width
        /// minus column 1's ActualWidth and a 10-unit margin.
        /// </summary>
        private void FixComputersColums(double workingWidth)
        {
            var gv = ComputerListBox.View as GridView;
            if (gv != null)
            {
                gv.Columns[1].Width = gv.Columns[1].ActualWidth + 5;
                gv.Columns[0].Width = workingWidth - (gv.Columns[1].ActualWidth) - 10;
            }
        }

        /// <summary>
        /// Example: with a working width of 600 and ActualWidths of 80 and 60 for columns 0 and 2,
        /// column 1 gets 600 - (80 + 60) - 10 = 450.
        /// </summary>
        private void FixDevicesColumns(double workingWidth)
        {
            var gv = DevicesListBox.View as GridView;
            if (gv != null)
            {
                gv.Columns[0].Width = gv.Columns[0].ActualWidth + 10;
                gv.Columns[2].Width = gv.Columns[2].ActualWidth + 5;
                gv.Columns[1].Width = workingWidth - (gv.Columns[0].ActualWidth + gv.Columns[2].ActualWidth) - 10;
            }
        }

        void AclEntries_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("IsRemoveAllEnabled");
        }

        /// <summary>
        /// Clears and refills both split lists from the full store list, then raises notifications
        /// so bindings and the "remove all" state refresh.
        /// </summary>
        void UpdateEntries(bool firstUpdate = false)
        {
            AclEntriesDevices.Clear();
            AclEntriesP2P.Clear();
            foreach (var e in AclEntriesAll)
            {
                if (e.IsEP)
                {
                    AclEntriesDevices.Add(e);
                }
                else
                {
                    AclEntriesP2P.Add(e);
                }
            }
            OnPropertyChanged("AclEntriesDevices");
            OnPropertyChanged("AclEntriesP2P");
            OnPropertyChanged("IsRemoveAllEnabled");
            // The first update skips sorting, because the grids are sorted once they have loaded.
            if (!firstUpdate)
            {
                if (lastHeaderClicked == null)
                {
                    Sort("VendorName", lastDirection, DevicesListBox);
                    Sort("DisplayName", lastDirection, ComputerListBox);
                }
                else
                {
                    // The clicked header's Tag is used as the sort key for both grids, even though
                    // that header belongs to only one of them.
                    Sort(lastHeaderClicked.Tag.ToString(), lastDirection, DevicesListBox);
                    Sort(lastHeaderClicked.Tag.ToString(), lastDirection, ComputerListBox);
                }
            }
        }

        private void aclEntrieAll_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateEntries(false);
        }

        public bool IsDeviceChecked
        {
            get
            {
                return showDevices;
            }
            set
            {
                showDevices = value;
            }
        }

        public bool IsRemoveAllEnabled
        {
            get { return AclEntries.Count > 0; }
        }

        /// <summary>
        /// Recomputed from the visible grid's selection. The selection handlers raise an empty name
        /// so this is reread.
        /// </summary>
        public bool IsRemoveSelectedEnabled => this.SelectedAclEntries().Count > 0;

        public bool IsComputerChecked
        {
            get { return !showDevices; }
            set
            {
                showDevices = !value;
            }
        }

        void ShowGrid()
        {
            if (showDevices)
            {
                ComputerListBox.Visibility = System.Windows.Visibility.Hidden;
                DevicesListBox.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ComputerListBox.Visibility = System.Windows.Visibility.Visible;
                DevicesListBox.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        void ComputerListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty property name tells WPF that every property may have changed, so all
            // bindings are reevaluated.
            OnPropertyChanged(String.Empty);
        }

        void DevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnPropertyChanged(String.Empty);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string field)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(field));
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Gets the entries of the list currently shown.
        /// </summary>
        public ObservableCollection<ACLEntry> AclEntries
        {
            get
            {
                return showDevices ? AclEntriesDevices : AclEntriesP2P;
            }
        }

        private void OnDevices(object sender, RoutedEventArgs e)
        {
            showDevices = true;
            ShowGrid();
            OnPropertyChanged(String.Empty);
        }

        private void OnComputers(object sender, RoutedEventArgs e)
        {
            showDevices = false;
            ShowGrid();
            OnPropertyChanged(String.Empty);
        }

        /// <summary>
        /// Reads the selection from whichever grid is visible, judged by Visibility rather than by
        /// showDevices.
        /// </summary>
        private List<ACLEntry> SelectedAclEntries()
        {
           return (this.ComputerListBox.Visibility == Visibility.Visible ? this.ComputerListBox : this.DevicesListBox).SelectedItems.Cast<ACLEntry>().ToList();
        }

        private void OnRemoveSelectedDEvices(object sender, RoutedEventArgs e)
        {
            // The selection is taken before the confirmation dialog opens.
            var selectedAclEntries = SelectedAclEntries();

            if (!ScreenManager.Instance.ShowWarningAndConfirm(StringTable.WARNING_REMOVE_DEVICE_FROM_ACL, StringTable.ACL_HEADER))
            {
                return;
            }

            var serviceManager = new TbtServiceManager();
            if (!serviceManager.IsServiceExists() || !serviceManager.StartService())
            {
                return;
            }

            EtwLogger.Log.Gui("Remove Selected Devices", string.Empty);
            dataStore.RemoveAcl(selectedAclEntries);

            OnPropertyChanged(String.Empty);
        }

        private void lvDevicesACLHeader_Click(object sender, RoutedEventArgs e)
        {
            AclHeaderClick(e, this.DevicesListBox);
        }

        private void lvComputersACLHeader_Click(object sender, RoutedEventArgs e)
        {
            AclHeaderClick(e, this.ComputerListBox);
        }

        /// <summary>
        /// Padding headers are ignored. Clicking the same header flips the direction, and a
        /// different header starts Ascending. Example: Vendor gives Ascending, Vendor again gives
        /// Descending, then DisplayName gives Ascending.
        /// </summary>
        private void AclHeaderClick(RoutedEventArgs e, ListView list)
        {
            GridViewColumnHeader gridViewColumnHeader = e.OriginalSource as GridViewColumnHeader;

            if (gridViewColumnHeader != null)
            {
                if (gridViewColumnHeader.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction =
                        (gridViewColumnHeader != lastHeaderClicked) ? ListSortDirection.Ascending :
                        (lastDirection == ListSortDirection.Ascending) ? ListSortDirection.Descending :
                        ListSortDirection.Ascending;

                    string sortBy = gridViewColumnHeader.Tag.ToString();
                    Sort(sortBy, direction, list);

                    lastHeaderClicked = gridViewColumnHeader;
                    lastDirection = direction;
                }
            }
        }

        /// <summary>
        /// Replaces any existing sort on the default view of the list's source with this single
        /// key. Nothing happens when the list or its source is null.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction, ListView list)
        {
            if (list != null && list.ItemsSource != null)
            {
                ICollectionView dataView = CollectionViewSource.GetDefaultView(list.ItemsSource);
                dataView.SortDescriptions.Clear();
                SortDescription sd = new SortDescription(sortBy, direction);
                dataView.SortDescriptions.Add(sd);
                dataView.Refresh();
            }
        }

        void OnRemoveAllDevices(object sender, RoutedEventArgs e)
        {
            if (!ScreenManager.Instance.ShowWarningAndConfirm(StringTable.WARNING_REMOVE_ALL_DEVICES_FROM_ACL, StringTable.ACL_HEADER))
            {
                return;
            }

            var serviceManager = new TbtServiceManager();
            if (!serviceManager.IsServiceExists() || !serviceManager.StartService())
            {
                return;
            }

            EtwLogger.Log.Gui("Remove All Devices", string.Empty);
            // Only the currently shown list's entries are removed; they are copied first, because
            // the store may change the source list.
            dataStore.RemoveAcl(this.AclEntries.ToList());

            OnPropertyChanged(String.Empty);
        }

        #endregion
    }
}
