/*
 * Gives every report item a sort key: a value set through SetCustomSortValue wins, otherwise
 * OnGetSortValue decides, which by default returns a UUID made when the item was created.
 */
using miteRen.Common.Utils;

namespace miteRen.Device.Common.Model.Reporting;

public abstract class ReportItemBase
{
    public string SORT
    {
        get
        {
            if (isCustomSort)
                return sortValue;
            
            return OnGetSortValue();
        }
    }

    public virtual string OnGetSortValue()
    {
        return sortValue;
    }
    
    private bool isCustomSort = false;
    public void SetCustomSortValue(string value)
    {
        this.sortValue = value;
        isCustomSort = true;
    }
    
    private string sortValue = "";

    public ReportItemBase()
    {
        sortValue = GuidHelper.GetUUID();
    }
    
    /// <summary>
    /// By default an item has no preview data, only an empty list.
    /// </summary>
    public virtual IList<ReportItemBase> OnGetPreviewData(IServiceProvider sp, string LCID = "")
    {
        return new ReportDataList<ReportItemBase>();
    }
}
