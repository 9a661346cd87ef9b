using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace miteRen.Common.UI.Helpers
{
    public static class TelerikHelper
    {
        /// <summary>
        /// The rows of data that pass every filter of a grid request (search box and column
        /// filters), in their original order; no paging.
        /// </summary>
        public static IEnumerable<T> ApplyFilters<T>(IEnumerable<T> data, IList<IFilterDescriptor> filters)
        {
            return data.ToDataSourceResult(new DataSourceRequest { Filters = filters }).Data.Cast<T>();
        }
    }
}
