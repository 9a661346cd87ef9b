/*
 * Holds the layout of a point-of-sale report as three lists of numbered lines: header, items and
 * footer. Each line holds columns with begin and end indexes. The editing methods find a line by
 * its Row value and a column by Id or begin index, and renumber rows when lines are inserted,
 * deleted or moved. Tab 1, 2 and 3 pick the header, items or footer, and any other Tab changes no
 * list. DeserializeLines and SerializeLines convert each line's columns to and from ColsJson,
 * WriteSegments fills lines from report data, and ScaleLines fits every line to
 * ReportLineCharCount.
 */
using miteRen.Common.Enumerations.Report;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace miteRen.Device.Common.Reporting;

public class PosReportModel : BaseReportModel
{
    /// <summary>
    /// Kept as an enum next to the ReportType string below; nothing in this class reads either of
    /// them.
    /// </summary>
    public ReportType DocumentType { get; set; }

    public string ReportId { get; set; } = string.Empty;
    public string ReportType { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to Slovenian when a stored layout does not set a language.
    /// </summary>
    public Language Language { get; set; } = Language.Slovenian;

    public bool BoldText { get; set; } = false;

    /// <summary>
    /// koda za FURS oznako, ce je false je za QR kodo drugace za BarCode
    /// </summary>
    public bool FURSNumberBarCode { get; set; } = true;

    public bool DashedLine { get; set; } = true;

    /// <summary>
    /// Prikaze ali posebej prikaze popuste podane v procentih ali ne
    /// </summary>
    public bool DisplayDiscountSection { get; set; } = true;

    public bool DisplayFreeItemsSeparately { get; set; } = false;

    /// <summary>
    /// Vrsta glave dokumenta
    /// </summary>
    public int DocumentHeadMode { get; set; } = 0;

    /// <summary>
    /// JsonIgnore leaves this list out when the model is serialized with System.Text.Json, and none
    /// of the methods below read or write it.
    /// </summary>
    [JsonIgnore]
    public List<SegmentedLine> AfterHeaderLines { get; set; } = new();

    /// <summary>
    /// Also left out of JSON, and not touched by the line, row or column methods of this class.
    /// </summary>
    [JsonIgnore]
    public List<SegmentedLine> AfterItemLines { get; set; } = new();

    /// <summary>
    /// Lines in the footer.
    /// </summary>
    public List<SegmentedLine> FooterLines { get; set; } = new();

    /// <summary>
    /// Deserializes all json cols from string to the objects defined in all containers
    /// </summary>
    public void DeserializeLines()
    {
        // Only HeaderLines, ItemLines and FooterLines are converted; AfterHeaderLines and
        // AfterItemLines keep whatever Cols they already have.
        DeserializeLines(HeaderLines);
        DeserializeLines(ItemLines);
        DeserializeLines(FooterLines);
    }

    private static void DeserializeLines(IEnumerable<SegmentedLine> lines)
    {
        foreach (var line in lines)
        {
            // A line with null or empty ColsJson keeps its current Cols instead of being cleared.
            if (!string.IsNullOrEmpty(line.ColsJson))
            {
                // Malformed JSON makes JsonSerializer throw JsonException, which stops the loop,
                // so lines later in the list are not converted.
                var List = JsonSerializer.Deserialize<List<PrintColumn>>(line.ColsJson);

                // A JSON literal null deserializes to null, and in that case the existing Cols are
                // kept.
                if (List != null)
                {
                    line.Cols = List;
                }
            }
        }
    }

    /// <summary>
    /// Serializes all json cols from string to the objects defined in all containers
    /// </summary>
    public void SerializeLines()
    {
        // Each line turns its Cols back into text with SerializeCols, which is the reverse of
        // DeserializeLines, in the order header, items, footer.
        foreach (var line in HeaderLines)
        {
            line.SerializeCols();
        }

        foreach (var line in ItemLines)
        {
            line.SerializeCols();
        }

        foreach (var line in FooterLines)
        {
            line.SerializeCols();
        }
    }

    /// <summary>
    /// Writes all segments to scale of all containers
    /// </summary>
    /// <typeparam name="T">Type of ReportBaseData</typeparam>
    /// <typeparam name="TItem">Item that extends ReportBaseItem</typeparam>
    /// <param name="document"></param>
    public void WriteSegments<T, TItem>(T document)
        where T : ReportBaseData<TItem>
        where TItem : ReportBaseItem
    {
        // Header and footer lines are filled from the document, while item lines only get their
        // captions written and receive no item data here.
        foreach (var line in HeaderLines)
        {
            line.WriteLines<T, TItem>(document);
        }

        foreach (var line in ItemLines)
        {
            line.WriteItemCaptions();
        }

        foreach (var line in FooterLines)
        {
            line.WriteLines<T, TItem>(document);
        }
    }

    /// <summary>
    /// Writes all gift card data to segments
    /// </summary>
    /// <param name="giftCard"></param>
    public void WriteSegments(ReportGiftCardData giftCard)
    {
        // Same order as the generic overload, but header and footer lines are filled from gift
        // card data.
        foreach (var line in HeaderLines)
        {
            line.WriteLines(giftCard);
        }

        foreach (var line in ItemLines)
        {
            line.WriteItemCaptions();
        }

        foreach (var line in FooterLines)
        {
            line.WriteLines(giftCard);
        }
    }

    /// <summary>
    /// Scales all lines in all containers to size
    /// </summary>
    public void ScaleLines()
    {
        foreach (var line in HeaderLines)
        {
            // Every line in all three lists is scaled to the same ReportLineCharCount width.
            line.ScaleToSize(ReportLineCharCount);
        }
        foreach (var line in ItemLines)
        {
            line.ScaleToSize(ReportLineCharCount);
        }
        foreach (var line in FooterLines)
        {
            line.ScaleToSize(ReportLineCharCount);
        }
    }

    /// <summary>
    /// Add row below specific row in header
    /// </summary>
    /// <param name="RowToAddAfter"></param>
    public void AddRowToHeader(int RowToAddAfter)
    {
        // Shifts every line below the insert point down by one Row so the new line can take
        // RowToAddAfter + 1. Example: rows 1, 2, 3 and RowToAddAfter 1 gives 1, 3, 4 plus a new
        // row 2.
        if (HeaderLines.Where(w => w.Row > RowToAddAfter).Any())
        {
            // ToList takes a snapshot, which is needed because the loop removes and re-adds items
            // of the list it is filtering.
            foreach (var line in HeaderLines.Where(w => w.Row > RowToAddAfter).ToList())
            {
                // The line is removed and appended again, so list order stops following Row; every
                // lookup in this class therefore searches by the Row value, not by position.
                HeaderLines.Remove(line);
                line.Row++;
                HeaderLines.Add(line);
            }
        }

        // The new line is empty, has the current line width and is appended at the end. A
        // RowToAddAfter of 0 inserts a new first row.
        HeaderLines.Add(new SegmentedLine(ReportLineCharCount, RowToAddAfter + 1));
    }

    /// <summary>
    /// Add row below specific row in items
    /// </summary>
    /// <param name="RowToAddAfter"></param>
    public void AddRowToItems(int RowToAddAfter)
    {
        // Same shift as AddRowToHeader, applied to ItemLines. Example: rows 1 and 2 with
        // RowToAddAfter 2 shift nothing and append row 3.
        if (ItemLines.Where(w => w.Row > RowToAddAfter).Any())
        {
            foreach (var line in ItemLines.Where(w => w.Row > RowToAddAfter).ToList())
            {
                ItemLines.Remove(line);
                line.Row++;
                ItemLines.Add(line);
            }
        }

        // The new row is appended even when no line with RowToAddAfter exists, so a gap in
        // numbering is not filled or checked.
        ItemLines.Add(new SegmentedLine(ReportLineCharCount, RowToAddAfter + 1));
    }

    /// <summary>
    /// Add row below specific row in footer
    /// </summary>
    /// <param name="RowToAddAfter"></param>
    public void AddRowToFooter(int RowToAddAfter)
    {
        // Same shift as AddRowToHeader, applied to FooterLines.
        if (FooterLines.Where(w => w.Row > RowToAddAfter).Any())
        {
            foreach (var line in FooterLines.Where(w => w.Row > RowToAddAfter).ToList())
            {
                FooterLines.Remove(line);
                line.Row++;
                FooterLines.Add(line);
            }
        }

        FooterLines.Add(new SegmentedLine(ReportLineCharCount, RowToAddAfter + 1));
    }


    /// <summary>
    /// Delete row bellow specific row in header
    /// </summary>
    /// <param name="RowToDelete"></param>
    public void DeleteRowFromHeader(int RowToDelete)
    {
        // Deletes the line whose Row equals RowToDelete, not the one below it. If no such line
        // exists, no row is renumbered.
        var existingTopLine = HeaderLines.Where(w => w.Row == RowToDelete).FirstOrDefault();

        if (existingTopLine != null)
        {
            HeaderLines.Remove(existingTopLine);

            // Lines after the deleted one move up by one to close the gap. Example: rows 1, 2, 3,
            // 4 with RowToDelete 2 leaves 1, 2, 3.
            foreach (var line in HeaderLines.Where(w => w.Row > RowToDelete).ToList())
            {
                HeaderLines.Remove(line);
                line.Row--;
                HeaderLines.Add(line);
            }
        }


        // If the header ends up empty, a blank row 1 is added, so this list is never left with no
        // lines after a delete.
        if (!HeaderLines.Any())
        {
            HeaderLines.Add(new SegmentedLine(ReportLineCharCount, 1));
        }
    }


    /// <summary>
    /// Delete row bellow specific row in items
    /// </summary>
    /// <param name="RowToDelete"></param>
    public void DeleteRowFromItems(int RowToDelete)
    {
        // Same as DeleteRowFromHeader, applied to ItemLines.
        var existingTopLine = ItemLines.Where(w => w.Row == RowToDelete).FirstOrDefault();

        if (existingTopLine != null)
        {
            ItemLines.Remove(existingTopLine);

            foreach (var line in ItemLines.Where(w => w.Row > RowToDelete).ToList())
            {
                ItemLines.Remove(line);
                line.Row--;
                ItemLines.Add(line);
            }
        }

        // Deleting the last item line replaces it with an empty row 1.
        if (!ItemLines.Any())
        {
            ItemLines.Add(new SegmentedLine(ReportLineCharCount, 1));
        }
    }

    /// <summary>
    /// Delete row bellow specific row in footer
    /// </summary>
    /// <param name="RowToDelete"></param>
    public void DeleteRowFromFooter(int RowToDelete)
    {
        // Same as DeleteRowFromHeader, applied to FooterLines.
        var existingTopLine = FooterLines.Where(w => w.Row == RowToDelete).FirstOrDefault();

        if (existingTopLine != null)
        {
            FooterLines.Remove(existingTopLine);

            foreach (var line in FooterLines.Where(w => w.Row > RowToDelete).ToList())
            {
                FooterLines.Remove(line);
                line.Row--;
                FooterLines.Add(line);
            }
        }

        // Deleting the last footer line replaces it with an empty row 1.
        if (!FooterLines.Any())
        {
            FooterLines.Add(new SegmentedLine(ReportLineCharCount, 1));
        }
    }

    /// <summary>
    /// Moves specific row above or below in header
    /// </summary>
    /// <param name="RowToMove"></param>
    /// <param name="MoveUp"></param>
    public void MoveRowHeader(int RowToMove, bool MoveUp = true)
    {
        // Swaps Row numbers with the neighbour above (MoveUp) or below. Example: moving row 3 up
        // makes the old row 2 row 3 and this line row 2.
        var existingCurrent = HeaderLines.Where(w => w.Row == RowToMove).FirstOrDefault();
        SegmentedLine? otherExisting = null;

        if (existingCurrent != null)
        {
            if (MoveUp)
            {
                otherExisting = HeaderLines.Where(w => w.Row == RowToMove - 1).FirstOrDefault();
            }
            else
            {
                otherExisting = HeaderLines.Where(w => w.Row == RowToMove + 1).FirstOrDefault();
            }

            // Nothing happens if there is no neighbour, for example when moving row 1 up, moving
            // the last row down, or when numbering has a gap.
            if (otherExisting != null)
            {
                // Both lines are removed and re-added with their new Row values. Their position in
                // the list does not matter, because lookups go by Row.
                HeaderLines.Remove(otherExisting);
                HeaderLines.Remove(existingCurrent);

                if (MoveUp)
                {
                    otherExisting.Row++;
                    existingCurrent.Row--;
                }
                else
                {
                    otherExisting.Row--;
                    existingCurrent.Row++;
                }

                HeaderLines.Add(otherExisting);
                HeaderLines.Add(existingCurrent);
            }
        }
    }

    /// <summary>
    /// Moves specific row above or below in items
    /// </summary>
    /// <param name="RowToMove"></param>
    /// <param name="MoveUp"></param>
    public void MoveRowItems(int RowToMove, bool MoveUp = true)
    {
        // Same swap as MoveRowHeader, applied to ItemLines.
        var existingCurrent = ItemLines.Where(w => w.Row == RowToMove).FirstOrDefault();
        SegmentedLine? otherExisting = null;

        if (existingCurrent != null)
        {
            if (MoveUp)
            {
                otherExisting = ItemLines.Where(w => w.Row == RowToMove - 1).FirstOrDefault();
            }
            else
            {
                otherExisting = ItemLines.Where(w => w.Row == RowToMove + 1).FirstOrDefault();
            }

            if (otherExisting != null)
            {
                ItemLines.Remove(otherExisting);
                ItemLines.Remove(existingCurrent);

                if (MoveUp)
                {
                    otherExisting.Row++;
                    existingCurrent.Row--;
                }
                else
                {
                    otherExisting.Row--;
                    existingCurrent.Row++;
                }

                ItemLines.Add(otherExisting);
                ItemLines.Add(existingCurrent);
            }
        }
    }

    /// <summary>
    /// Moves specific row above or below in footer
    /// </summary>
    /// <param name="RowToMove"></param>
    /// <param name="MoveUp"></param>
    public void MoveRowFooter(int RowToMove, bool MoveUp = true)
    {
        // Same swap as MoveRowHeader, applied to FooterLines.
        var existingCurrent = FooterLines.Where(w => w.Row == RowToMove).FirstOrDefault();
        SegmentedLine? otherExisting = null;

        if (existingCurrent != null)
        {
            if (MoveUp)
            {
                otherExisting = FooterLines.Where(w => w.Row == RowToMove - 1).FirstOrDefault();
            }
            else
            {
                otherExisting = FooterLines.Where(w => w.Row == RowToMove + 1).FirstOrDefault();
            }

            if (otherExisting != null)
            {
                FooterLines.Remove(otherExisting);
                FooterLines.Remove(existingCurrent);

                if (MoveUp)
                {
                    otherExisting.Row++;
                    existingCurrent.Row--;
                }
                else
                {
                    otherExisting.Row--;
                    existingCurrent.Row++;
                }

                FooterLines.Add(otherExisting);
                FooterLines.Add(existingCurrent);
            }
        }
    }

    /// <summary>
    /// Deletes specific column in a segmented container
    /// </summary>
    /// <param name="ColumnToSave"></param>
    public void DeleteColumn(PrintColumnDto ColumnToSave)
    {
        // conslumnToAdd is built from the DTO but is not used later in this method.
        var conslumnToAdd = new PrintColumn(ColumnToSave.Text, ColumnToSave.Settings);

        // This placeholder is replaced by the lookup for Tab 1 to 3, and becomes null if that list
        // has no line with the given Row. For any other Tab the placeholder is edited and then
        // added to no list.
        SegmentedLine line = new(ReportLineCharCount, ColumnToSave.Row);

        switch (ColumnToSave.Tab)
        {
            case 1:
                // The line is taken out of its list and appended again after its columns are
                // edited.
                line = HeaderLines.Where(w => w.Row == ColumnToSave.Row).FirstOrDefault();
                if (line != null) HeaderLines.Remove(line!);
                break;
            case 2:
                line = ItemLines.Where(w => w.Row == ColumnToSave.Row).FirstOrDefault();
                if (line != null) ItemLines.Remove(line!);
                break;
            case 3:
                line = FooterLines.Where(w => w.Row == ColumnToSave.Row).FirstOrDefault();
                if (line != null) FooterLines.Remove(line!);
                break;
            default:
                break;
        }

        if (line != null)
        {
            // First removes columns whose Id matches. If no Id was given, or no column had it, the
            // fallback below removes columns starting at OldBeginIndex.
            int removedIndex = string.IsNullOrEmpty(ColumnToSave.Id) ? 0 : line.Cols.RemoveAll(w => w.Id == ColumnToSave.Id);

            if (removedIndex == 0)
            {
                // Every column whose BeginIndex equals OldBeginIndex is removed, so two columns
                // sharing that start would both go.
                line.Cols.RemoveAll(w => w.Settings.BeginIndex == ColumnToSave.OldBeginIndex);
            }

            switch (ColumnToSave.Tab)
            {
                case 1:
                    HeaderLines.Add(line);
                    break;
                case 2:
                    ItemLines.Add(line);
                    break;
                case 3:
                    FooterLines.Add(line);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Gets the min and max index of a specific column in a segmented container
    /// </summary>
    /// <param name="column"></param>
    /// <returns></returns>
    public (int, int) GetMinMaxIndex(PrintColumnDto column)
    {
        // Starts from the whole line, 0 to ReportLineCharCount - 1, and narrows it to the free
        // space between the neighbouring columns in the same row.
        int min = 0;
        int max = ReportLineCharCount - 1;

        // A Tab outside 1 to 3 leaves this list empty, so the full-width defaults are returned.
        var container = new List<SegmentedLine>();

        switch (column.Tab)
        {
            case 1:
                container = HeaderLines;
                break;
            case 2:
                container = ItemLines;
                break;
            case 3:
                container = FooterLines;
                break;
            default:
                break;
        }

        // The left bound is one past the largest EndIndex among columns that end before this
        // column begins. Example: width 40, columns 0-9 and 20-29, BeginIndex 12 gives min 10.
        if (container.Where(w => w.Row == column.Row).FirstOrDefault()?.Cols.Where(w => w.Settings.EndIndex < column.Settings.BeginIndex).Any() == true)
        {
            min = container.Where(w => w.Row == column.Row).First().Cols.Where(w => w.Settings.EndIndex < column.Settings.BeginIndex).Max(m => m.Settings.EndIndex).GetValueOrDefault() + 1;
        }

        // The right bound is one before the smallest BeginIndex among columns that start after
        // this one; in the same example max is 19. A column starting at the same index is excluded
        // from this filter.
        if (container.Where(w => w.Row == column.Row).FirstOrDefault()?.Cols.Where(w => w.Settings.BeginIndex > column.Settings.BeginIndex).Any() == true)
        {
            max = container.Where(w => w.Row == column.Row).First().Cols.Where(w => w.Settings.BeginIndex > column.Settings.BeginIndex).Min(m => m.Settings.BeginIndex).GetValueOrDefault() - 1;
        }

        return new(min, max);
    }

    /// <summary>
    /// Saves the column to the specific segmented container
    /// </summary>
    /// <param name="ColumnToSave"></param>
    public void SaveColumn(PrintColumnDto ColumnToSave)
    {
        // The new column carries Expression, Settings, Text and Image, and keeps the DTO's Id when
        // it has one, so an edited column is replaced in place by Id.
        var conslumnToAdd = new PrintColumn(ColumnToSave.Expression, ColumnToSave.Settings, ColumnToSave.Text) { Image = ColumnToSave.Image };

        if (!string.IsNullOrEmpty(ColumnToSave.Id))
        {
            conslumnToAdd.Id = ColumnToSave.Id;
        }

        // This placeholder is used only for a Tab outside 1 to 3, and it is then edited and added
        // to no list. For Tab 1 to 3 a missing Row gives null, and nothing is saved.
        SegmentedLine line = new(ReportLineCharCount, ColumnToSave.Row);

        switch (ColumnToSave.Tab)
        {
            case 1:
                // The line is taken out of its list here and appended again at the end after the
                // column change.
                line = HeaderLines.Where(w => w.Row == ColumnToSave.Row).FirstOrDefault();
                if (line != null) HeaderLines.Remove(line!);
                break;
            case 2:
                line = ItemLines.Where(w => w.Row == ColumnToSave.Row).FirstOrDefault();
                if (line != null) ItemLines.Remove(line!);
                break;
            case 3:
                line = FooterLines.Where(w => w.Row == ColumnToSave.Row).FirstOrDefault();
                if (line != null) FooterLines.Remove(line!);
                break;
            default:
                break;
        }

        if (line != null)
        {
            // Without an Id, the old version is found by OldBeginIndex, which GetColumn fills from
            // the column's BeginIndex before the edit.
            if (string.IsNullOrEmpty(ColumnToSave.Id))
            {
                line.Cols.RemoveAll(w => w.Settings.BeginIndex == ColumnToSave.OldBeginIndex);
            }
            else
            {
                line.Cols.RemoveAll(w => w.Id == ColumnToSave.Id);
            }

            // The column is appended after the removals, so saving the same column again replaces
            // it instead of duplicating it, as long as its Id or old begin index matches.
            line.Cols.Add(conslumnToAdd);

            switch (ColumnToSave.Tab)
            {
                case 1:
                    HeaderLines.Add(line);
                    break;
                case 2:
                    ItemLines.Add(line);
                    break;
                case 3:
                    FooterLines.Add(line);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Gets a new PrintColumnDto from the PrintColumn in the specific segmented container on from existing segment
    /// </summary>
    /// <param name="Row"></param>
    /// <param name="Index"></param>
    /// <param name="Tab"></param>
    /// <returns></returns>
    public PrintColumnDto GetColumn(int Row, int Index, int Tab)
    {
        // The default result has only Row set and empty settings. If no column covers Index, Tab,
        // Id and OldBeginIndex keep their defaults.
        PrintColumnDto Column = new("", new PrintColumnSettings())
        {
            Row = Row
        };

        // This placeholder is searched only when Tab is outside 1 to 3. For Tab 1 to 3 a missing
        // Row makes line null.
        SegmentedLine? line = new(ReportLineCharCount, 0);

        switch (Tab)
        {
            case 1:
                line = HeaderLines.Where(w => w.Row == Row).FirstOrDefault();
                break;
            case 2:
                line = ItemLines.Where(w => w.Row == Row).FirstOrDefault();
                break;
            case 3:
                line = FooterLines.Where(w => w.Row == Row).FirstOrDefault();
                break;
            default: break;
        }

        if (line != null)
        {
            // Picks the first column whose range BeginIndex to EndIndex includes Index, both ends
            // included. Example: a column 5-14 is found for any Index from 5 to 14.
            var currentColumn = line.Cols.Where(w => w.Settings.BeginIndex <= Index && w.Settings.EndIndex >= Index).FirstOrDefault();
            if (currentColumn != null)
            {
                Column.Settings = currentColumn.Settings;
                Column.Text = currentColumn.Text;
                Column.Expression = currentColumn.Expression;
                Column.Image = currentColumn.Image;
                // OldBeginIndex records where the column started, so SaveColumn and DeleteColumn
                // can still find it after the user edits BeginIndex. A missing BeginIndex becomes
                // 0.
                Column.OldBeginIndex = currentColumn.Settings.BeginIndex.GetValueOrDefault();
                // Width comes from Settings.Length, with 0 when it is not set.
                Column.Width = currentColumn.Settings.Length.GetValueOrDefault();
                Column.Tab = Tab;
                Column.Id = currentColumn.Id;
            }
        }

        return Column;
    }
}
