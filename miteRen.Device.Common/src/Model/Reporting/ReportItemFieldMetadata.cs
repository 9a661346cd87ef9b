/*
 * Holds the description of one report field or parameter, with its codes, names, localizer keys,
 * data type and display format, plus a parsed #code!format# expression with its start and end
 * indices. CodeString and OriginalExpression build the same #...# form, so a field code and an
 * expression without a format produce identical text. The DisplayName attributes supply Slovenian
 * captions for the properties they mark.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace miteRen.Device.Common.Model.Reporting;

public sealed class ReportItemFieldMetadata
{
    [DisplayName(@"Parameter")]
    public bool IsParameter { get; set; }

    [DisplayName(@"Podseznam")]
    public bool IsCollection { get; set; }

    [DisplayName(@"Kompleksni tip (več polj)")]
    public bool IsComplexObject { get; set; }

    [DisplayName(@"Nivo polja")]
    public int FieldLevel { get; set; }

    [DisplayName(@"Nivo glede na podsezname")]
    public int CollectionLevel { get; set; }

    //JSON serialization duplicate cycle issue
    [JsonIgnore]
    public Type DataType { get; set; }

    [DisplayName(@"Tip podatka")]
    public string DataTypeName => DataType == null ? typeof(string).Name : DataType.Name;

    public bool LabelFromParameters { get; set; }

    public string ID { get; set; } = string.Empty;

    [DisplayName(@"Šifra kategorije")]
    public string CategoryId { get; set; } = string.Empty;

    [DisplayName(@"Naziv kategorije")]
    public string CategoryName { get; set; } = string.Empty;

    [DisplayName(@"Šifra polja")]
    public string CodeId { get; set; } = string.Empty;

    [DisplayName(@"Naziv polja")]
    public string FieldOrParamName { get; set; } = string.Empty;

    [DisplayName(@"Naziv polja (celotna pot)")]
    public string FieldNamePath { get; set; } = string.Empty;

    [DisplayName(@"Nadrejeni seznami")]
    public string ParentCollectionNames { get; set; } = "";

    [DisplayName(@"Opis polja")]
    public string Description { get; set; } = string.Empty;

    [DisplayName(@"Legenda na izpisu")]
    public string Label { get; set; } = string.Empty;

    /// <summary>
    /// An empty CodeId yields an empty string rather than "##"; CodeId "101" yields "#101#".
    /// </summary>
    public string CodeString => string.IsNullOrEmpty(CodeId) ? string.Empty : "#" + CodeId + "#";

    public string DescriptionLocalizerField { get; set; } = string.Empty;

    public string LabelLocalizerField { get; set; } = string.Empty;

    public string CaptionLocalizerField { get; set; } = string.Empty;

    public string DefaultDisplayFormat { get; set; } = string.Empty;

    public string DefaultDisplayAffix { get; set; } = string.Empty;
}

/// <summary>
/// OutputKeyCode and OutputFormat are builders filled while parsing, and OriginalExpression
/// rebuilds the expression text from them on every read.
/// </summary>
public class ReportParsedFieldExpression
{
    public int StartIndex { get; set; }
    public int EndIndex { get; set; }
    public string OriginalExpression
    {
        get
        {
            var result = new System.Text.StringBuilder();
            result.Append("#");
            result.Append(OutputKeyCode);

            // The "!" separator appears only for a non-empty format: code 101 with format N2 gives
            // "#101!N2#", and without a format "#101#", the same as CodeString.
            if (OutputFormat.Length > 0)
            {
                result.Append("!");
                result.Append(OutputFormat);
            }

            result.Append("#");

            return result.ToString();
        }
    }

    public System.Text.StringBuilder OutputKeyCode { get; set; } = new System.Text.StringBuilder();

    public System.Text.StringBuilder OutputFormat { get; set; } = new System.Text.StringBuilder();

    /// <summary>
    /// FieldNode starts as a new node, so it is never null unless a caller replaces it.
    /// </summary>
    public ReportFieldNode FieldNode { get; set; } = new ReportFieldNode();
}
