using System.Text.Json.Serialization;
using miteRen.Device.Common.DataAnnotations;

namespace miteRen.Device.Common.Model.Reporting
{
    public class ReportFieldNode
    {
        /// <summary>
        /// Starts as an empty list, so a new node is a leaf.
        /// </summary>
        public List<ReportFieldNode> Children { get; set; } = new List<ReportFieldNode>();
        public ReportItemFieldMetadata Metadata { get; set; } = new ReportItemFieldMetadata();

        /// <summary>
        /// Left out of JSON because the parent already lists this node in its Children, so
        /// serializing it would loop back.
        /// </summary>
        [JsonIgnore]
        public ReportFieldNode ParentNode { get; set; }
        public bool IsDynamic { get; set; }


        public override string ToString()
        {
            // Shows the node by its metadata's field or parameter name.
            return this.Metadata.FieldOrParamName;
        }
    }
}
