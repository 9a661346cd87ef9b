namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    using miteRen.Common.DTOs;
    using miteRen.Common.Models;

    /// <summary>
    /// Request type with no parameters; no handler is declared here.
    /// </summary>
    public class GetItemGroupsQuery : IRequest<Result<IEnumerable<ItemGroupDto>>>
    {
        /// <summary>
        /// For the scale software only groups that are not deleted are listed.
        /// </summary>
        public bool InScaleSoftware { get; set; }
    }
}
