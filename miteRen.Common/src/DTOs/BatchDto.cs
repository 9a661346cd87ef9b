/*
 * Describes one batch of an item, with its date, partner, amount and warehouse, plus the date as
 * display text.
 */
namespace miteRen.Common.DTOs;

using System;
using System.Collections.Generic;

public class BatchDto
{
    /// <summary>
    /// Each new instance gets its own Id from GuidHelper.GetUUID unless a caller overwrites it.
    /// </summary>
    public string Id { get; set; } = miteRen.Common.Utils.GuidHelper.GetUUID();
    public string ItemCode { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    public DateTime? Date { get; set; }
    public string LegalPersonId { get; set; } = string.Empty;
    public string LegalPersonName { get; set; } = string.Empty;
    public decimal Amount { get; set; }
    public string WarehouseId { get; set; } = string.Empty;
    /// <summary>
    /// Both null and DateTime's default value show as an empty string; any other date prints as a
    /// two-digit day, a two-digit month and a four-digit year joined by literal dots.
    /// </summary>
    public string FormattedDate => Date == null || Date == default(DateTime) ? "" : Date.GetValueOrDefault().ToString("dd.MM.yyyy");
}
