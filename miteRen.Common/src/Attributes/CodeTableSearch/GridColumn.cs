/*
 * Property attribute that gives a grid column a text Format and a Name; Name defaults to empty.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.Attributes.CodeTableSearch
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class GridColumn : Attribute
    {
        public Format Format { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
