/*
 * Persisted grid layout presets. A root holds a mode number with simple and extended settings, and
 * each settings object stores splitter percentages as strings along with per-grid GridStateModel
 * snapshots. A snapshot records groups, column states, filters, sorts and selected items. The
 * group, filter and sort descriptor classes have no members, so they carry no data.
 */
namespace miteRen.Common.Models.Grid
{
    public class PresetViewRootModel
    {   
        public int PresetViewMode { get; set; }

        public PresetViewSettingsModel? SimpleSettings { get; set; }

        public PresetViewSettingsModel? ExtendedSettings { get; set; }
    }

    public class PresetViewSettingsModel
    {
        /// <summary>
        /// Percentages are kept as strings and are not parsed or range-checked here.
        /// </summary>
        public string? RegisterLeftRightPercentage { get; set; }

        public string? RegisterDeliveryNoteLeftRightPercentage { get; set; }

        public string? IssuedInvoicesLeftRightPercentage { get; set; }

        public string? IssuedDeliveryNoteLeftRightPercentage { get; set; }

        public string? SelectingPaymentLeftRightPercentage { get; set; }

        public bool LastItemsStateItemGrid { get; set; }

        public GridStateModel? InvoiceItemGridSettings { get; set; }

        public GridStateModel? IssuedInvoicesGridSettingsModel { get; set; }

        public GridStateModel? ItemGridSettings { get; set; }

        public GridStateModel? DeliveryNoteItemGridSettings { get; set; }

        public GridStateModel? IssuedInvoiceItemsGridSettingsModel { get; set; }

        public GridStateModel? IssuedDeliveryNotesGridSettingsModel { get; set; }

        public GridStateModel? IssuedDeliveryNotesItemsGridSettingsModel { get; set; }
    }

    public class GridStateModel
    {
        public List<GroupDescriptorModel> GroupDescriptors { get; set; } = [];

        public List<ColumnStateModel> ColumnStates { get; set; } = [];

        public List<FilterDescriptorModel> FilterDescriptors { get; set; } = [];

        public List<SortDescriptorModel> SortDescriptors { get; set; } = [];

        /// <summary>
        /// Selected items are held as plain objects, so their shape after a round trip depends on
        /// the serializer.
        /// </summary>
        public List<object> SelectedItems { get; set; } = [];
    }

    public class ColumnStateModel
    {
        /// <summary>
        /// Index is the column's position. Width is a string, and a null Visible leaves visibility
        /// unspecified.
        /// </summary>
        public int Index { get; set; }

        public string? Width { get; set; }

        public bool? Visible { get; set; }

        public bool Locked { get; set; }

        public string? Id { get; set; }

        public string? Field { get; set; }
    }

    public class GroupDescriptorModel
    {

    }

    public class FilterDescriptorModel
    {

    }

    public class SortDescriptorModel
    {

    }
}
