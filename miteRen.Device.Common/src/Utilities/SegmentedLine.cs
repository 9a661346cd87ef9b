/*
 * Lays out one printed line as fixed-width columns and turns it into printer bytes or plain text.
 * Columns in Cols carry a text or an expression plus settings for position, width, alignment and
 * style. A WriteLines, WriteItemLines or WriteItemCaptions call evaluates any expressions, wraps
 * each value into width-sized chunks and places each chunk as a LineSegment with a row number.
 * GetBytes, GetItemBytes and GetCaptionBytes then walk every row character by character through an
 * ICommandEmitter, and GetString renders the same segments as text. So a Write call must come
 * before GetBytes or GetString, while the GetItemBytes variants run their own Write step.
 */
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model.Reporting;
using System.ComponentModel;
using System.Text;
using System.Text.Json;

namespace miteRen.Device.Common.Utilities
{
    /// <summary>
    /// One line layout of CharsInLine characters, which may wrap into several physical rows once
    /// its columns are written.
    /// </summary>
    public class SegmentedLine
    {
        /// <summary>
        /// Starts with empty collections and an empty ColsJson, so Write and Get methods never see
        /// null lists before any column is added.
        /// </summary>
        public SegmentedLine(int charsInLine, int row)
        {
            Cols = [];
            Lines = [];
            CaptionSegments = [];
            Segments = [];
            Bytes = [];
            CharsInLine = charsInLine;
            Row = row;
            ColsJson = string.Empty;
        }

        /// <summary>
        /// The column definitions in insertion order; the Write methods read them and the AddColumn
        /// and AddLine methods append to them.
        /// </summary>
        public List<PrintColumn> Cols { get; set; }

        /// <summary>
        /// Grows by one row of CharsInLine spaces whenever a column wraps onto more rows than it
        /// already holds; nothing in this class clears it.
        /// </summary>
        List<string> Lines { get; set; }

        /// <summary>
        /// Filled only by WriteItemCaptions and read only by GetCaptionBytes; each entry holds one
        /// caption chunk with its start column and row.
        /// </summary>
        public List<LineSegment> CaptionSegments { get; set; }
        /// <summary>
        /// Output of the Write methods: one entry per text chunk or image, with BeginIndex, Length
        /// and Row. The Get methods read these entries, and each Write call replaces them.
        /// </summary>
        public List<LineSegment> Segments { get; set; }
        /// <summary>
        /// Scratch buffer shared by the Get methods; each one clears it first and returns a copy as
        /// an array.
        /// </summary>
        List<byte> Bytes { get; set; }

        /// <summary>
        /// Width of the line in characters; the Get methods emit exactly this many positions per
        /// row unless an image cuts the row short.
        /// </summary>
        public int CharsInLine { get; private set; }
        public int Row { get; set; }

        /// <summary>
        /// Holds the JSON form of Cols after SerializeCols; empty until then.
        /// </summary>
        public string ColsJson { get; set; }

        /// <summary>
        /// Rescales column widths to a new line width and shifts each column by the total growth of
        /// the columns before it. Example, from 32 to 48 characters (ratio 1.5): a column at 0 with
        /// length 10 becomes length 15 and pushes later columns by 5; the next column at 10 with
        /// length 5 moves to 15 and gets length 8 (7.5 rounded to even), so the shift grows to 8.
        /// Nothing happens when CharsInLine is 0.
        /// </summary>
        public void ScaleToSize(int newLineWidth)
        {
            if (CharsInLine != 0)
            {
                decimal ratio = (decimal)newLineWidth / (decimal)CharsInLine;
                int posAdjustment = 0;
                // Columns are visited by BeginIndex, not by list order, so each shift adds up the
                // columns that lie to the left on paper.
                foreach (PrintColumn col in Cols.OrderBy(c => c.Settings.BeginIndex))
                {
                    int oldLength = col.Settings.Length ?? 0;
                    // Each width stays at least 1, even for a column of length 0 or a very small
                    // ratio.
                    int newVisibleLength = (int)Math.Max(1, Math.Round(oldLength * ratio));
                    col.Settings.BeginIndex = col.Settings.BeginIndex + posAdjustment;
                    col.Settings.Length = newVisibleLength;
                    posAdjustment += newVisibleLength - oldLength;
                }
                CharsInLine = newLineWidth;
            }
        }

        /// <summary>
        /// Stores Cols as JSON in ColsJson and then reads it back, so a column list that can't be
        /// read back surfaces here as a JsonException.
        /// </summary>
        public void SerializeCols()
        {
            ColsJson = JsonSerializer.Serialize(Cols);
            var restored = JsonSerializer.Deserialize<List<PrintColumn>>(ColsJson);
        }

        /// <summary>
        /// Evaluates the expression columns against a report document and then builds Segments from
        /// all columns. Text longer than a column's Length wraps onto further rows: with Length 10,
        /// a 25-character text gives chunks at offsets 0, 10 and 20 on rows 0, 1 and 2.
        /// </summary>
        public void WriteLines<T, TItem>(T document) where T : ReportBaseData<TItem> where TItem : ReportBaseItem
        {
            Segments = [];
            // A shallow copy, so setting Text on its items below changes the same column objects
            // held in Cols.
            List<PrintColumn> cols = Cols.ToList();

            // Called on every write, before any expression is parsed or evaluated.
            FormatStringFuntion.Register();

            // Evaluate expression columns
            List<PrintColumn> hashColumns = [.. cols.Where(w => w.IsExpression)];
            foreach (PrintColumn item in hashColumns.ToList())
            {
                {
                    // The field expression is turned into a criteria string for the DevExpress
                    // parser and kept on the column only for this evaluation.
                    var expr = ReportHelper.ParseZenmerexFieldExpression<T, TItem>(item.ColumnExpression, false);
                    item.Expression = expr;
                    try
                    {

                        var criteria = DevExpress.Data.Filtering.CriteriaOperator.Parse(item.Expression);
                        // The evaluator resolves property names through the document's own
                        // property descriptors, so the expression can name any public property of
                        // the document.
                        var evaluator = new DevExpress.Data.Filtering.Helpers.ExpressionEvaluator(TypeDescriptor.GetProperties(document), criteria);
                        // The result is stored as its string form; a null result becomes an empty
                        // Text.
                        item.Text = $"{evaluator.Evaluate(document)}";
                    }
                    catch (DevExpress.Data.Filtering.Exceptions.CriteriaParserException cpe)
                    {
                        // Only a parse error is caught; an error thrown while evaluating still
                        // propagates out of WriteLines.
                        Console.WriteLine("Invalid expression for column '" + item.ColumnExpression + "': " + cpe.Message);
                        item.Text = "[Invalid expression]";
                    }
                    // Cleared in both the success and the error path, so the temporary criteria
                    // string never stays on the column.
                    item.Expression = "";
                }
            }

            int colStart = 0;
            for (int iCol = 0; iCol < Cols.Count; iCol++)
            {
                int rowCount = 1;
                int start = 0;
                int length = Cols[iCol].Settings.Length ?? 0;
                // An image column becomes a single segment on row 0 and is never wrapped.
                if (Cols[iCol].Image.HasData())
                {
                    // Width is EndIndex minus BeginIndex, or 1 when they are equal: Begin 5 and
                    // End 5 give a width of 1, while Begin 0 and End 47 give 47.
                    var seg = new LineSegment(Cols[iCol].Settings.BeginIndex ?? 0, (Cols[iCol].Settings.EndIndex ?? 0) - (Cols[iCol].Settings.BeginIndex ?? 0) != 0 ? (Cols[iCol].Settings.EndIndex ?? 0) - (Cols[iCol].Settings.BeginIndex ?? 0) : (Cols[iCol].Settings.EndIndex ?? 0) - (Cols[iCol].Settings.BeginIndex ?? 0) + 1, "", false)
                    {
                        Image = Cols[iCol].Image,
                        Row = rowCount - 1
                    };
                    // The column's alignment is copied onto the segment's image before the segment
                    // is stored.
                    seg.Image.Align = Cols[iCol].Settings.Alignment;
                    Segments.Add(seg);
                }
                else
                {
                    // The loop keeps cutting chunks while unread Text remains, or, when Text is
                    // empty, while unread ColumnExpression remains.
                    while (Cols[iCol].Text.Length > start || (string.IsNullOrEmpty(Cols[iCol].Text) && Cols[iCol].ColumnExpression.Length > start))
                    {
                        if (Lines.Count < rowCount)
                        {
                            Lines.Add("".PadLeft(CharsInLine));
                        }
                        int colStartLength = Cols[iCol].Settings.BeginIndex ?? 0;
                        int colEndLength = Cols[iCol].Settings.EndIndex ?? 0;
                        string currentRow = "";
                        if (!Cols[iCol].IsExpression)
                        {
                            // The chunk is at most Length characters from the current offset and
                            // is trimmed, so a chunk made only of spaces comes out empty.
                            currentRow = Cols[iCol].Text.Substring(start, Math.Min(length, Cols[iCol].Text.Length - start >
                               0 ? Cols[iCol].Text.Length - start : 0)).Trim();
                        }
                        // When Text gives nothing for this window, the same window of
                        // ColumnExpression is printed instead.
                        if (string.IsNullOrEmpty(currentRow) && Cols[iCol].ColumnExpression.Length > start)
                        {
                            currentRow = Cols[iCol].ColumnExpression.Substring(start, Math.Min(length, Cols[iCol].ColumnExpression.Length - start)).Trim();
                        }
                        // Left keeps BeginIndex and sets the end from the chunk length. Right ends
                        // the chunk at EndIndex: Begin 20, End 29 and the 5-character chunk
                        // "12.50" start at 25.
                        if (Cols[iCol].Settings.Alignment == Align.Left) { colEndLength = currentRow.Length + colStartLength; }
                        else if (Cols[iCol].Settings.Alignment == Align.Right) { colStartLength = colEndLength - currentRow.Length + 1; }
                        else
                        {
                            // Centering trims the span alternately from the left and the right
                            // until it is no wider than the chunk. For Begin 0, End 9 and a
                            // 4-character chunk, the start moves to 1, 2 and 3 and the end to 8, 7
                            // and 6, so the chunk starts at 3.
                            bool flag = true;
                            while ((colEndLength - colStartLength + 1 > currentRow.Length))
                            {
                                if (flag) colStartLength++; else colEndLength--;
                                flag = !flag;
                            }
                        }
                        // The segment's Length is the trimmed chunk length, not the column width,
                        // and the Get methods use it to skip ahead.
                        var segment = new LineSegment(colStartLength, currentRow.Length, currentRow)
                        {
                            Row = rowCount - 1
                        };
                        if (Cols[iCol].Settings.IsBold) segment.SetBold();
                        if (Cols[iCol].Settings.IsUnderlined) segment.SetUnderline();

                        Segments.Add(segment);

                        // The offset advances by the column width, so the next pass reads the next
                        // window, and rowCount moves the next chunk one row down.
                        start += length;
                        rowCount++;
                    }
                }
                colStart += length;
            }
        }

        /// <summary>
        /// Gift card form of WriteLines: the same layout steps, but expressions are evaluated
        /// against the gift card's properties and a parse error is not caught.
        /// </summary>
        public void WriteLines(ReportGiftCardData giftCard)
        {
            Segments = [];
            List<PrintColumn> cols = Cols.ToList();

            FormatStringFuntion.Register();

            // Evaluate expression columns
            List<PrintColumn> hashColumns = [.. cols.Where(w => w.IsExpression)];
            foreach (PrintColumn item in hashColumns.ToList())
            {
                {
                    // Field expression parsing here uses the invoice data and item types as type
                    // arguments.
                    var expr = ReportHelper.ParseZenmerexFieldExpression<ReportInvoiceData, ReportInvoiceItem>(item.ColumnExpression, false);
                    item.Expression = expr;
                    // Parses and evaluates in one step; any exception from either part leaves
                    // WriteLines and leaves Segments partly built.
                    var evaluatorValue = new DevExpress.Data.Filtering.Helpers.ExpressionEvaluator(TypeDescriptor.GetProperties(giftCard),
                           DevExpress.Data.Filtering.CriteriaOperator.Parse(item.Expression)).Evaluate(giftCard);
                    item.Text = $"{evaluatorValue}";
                    item.Expression = "";
                }
            }

            int colStart = 0;
            for (int iCol = 0; iCol < Cols.Count; iCol++)
            {
                int rowCount = 1;
                int start = 0;
                int length = Cols[iCol].Settings.Length ?? 0;
                if (Cols[iCol].Image.HasData())
                {
                    var seg = new LineSegment(Cols[iCol].Settings.BeginIndex ?? 0, (Cols[iCol].Settings.EndIndex ?? 0) - (Cols[iCol].Settings.BeginIndex ?? 0) != 0 ? (Cols[iCol].Settings.EndIndex ?? 0) - (Cols[iCol].Settings.BeginIndex ?? 0) : (Cols[iCol].Settings.EndIndex ?? 0) - (Cols[iCol].Settings.BeginIndex ?? 0) + 1, "", false)
                    {
                        Image = Cols[iCol].Image,
                        Row = rowCount - 1
                    };
                    seg.Image.Align = Cols[iCol].Settings.Alignment;
                    Segments.Add(seg);
                }
                else
                {
                    while (Cols[iCol].Text.Length > start || (string.IsNullOrEmpty(Cols[iCol].Text) && Cols[iCol].ColumnExpression.Length > start))
                    {
                        if (Lines.Count < rowCount)
                        {
                            Lines.Add("".PadLeft(CharsInLine));
                        }
                        int colStartLength = Cols[iCol].Settings.BeginIndex ?? 0;
                        int colEndLength = Cols[iCol].Settings.EndIndex ?? 0;
                        string currentRow = "";
                        if (!Cols[iCol].IsExpression)
                        {
                            currentRow = Cols[iCol].Text.Substring(start, Math.Min(length, Cols[iCol].Text.Length - start > 0 ? Cols[iCol].Text.Length - start : 0)).Trim();
                        }
                        // Unlike the generic form, the fallback here does not check that
                        // ColumnExpression still has characters past the current offset.
                        if (string.IsNullOrEmpty(currentRow))
                        {
                            currentRow = Cols[iCol].ColumnExpression.Substring(start, Math.Min(length, Cols[iCol].ColumnExpression.Length - start)).Trim();
                        }
                        if (Cols[iCol].Settings.Alignment == Align.Left) { colEndLength = currentRow.Length + colStartLength; }
                        else if (Cols[iCol].Settings.Alignment == Align.Right) { colStartLength = colEndLength - currentRow.Length + 1; }
                        else
                        {
                            bool flag = true;
                            while ((colEndLength - colStartLength + 1 > currentRow.Length))
                            {
                                if (flag) colStartLength++; else colEndLength--;
                                flag = !flag;
                            }
                        }
                        var segment = new LineSegment(colStartLength, currentRow.Length, currentRow)
                        {
                            Row = rowCount - 1
                        };
                        if (Cols[iCol].Settings.IsBold) segment.SetBold();
                        if (Cols[iCol].Settings.IsUnderlined) segment.SetUnderline();

                        Segments.Add(segment);

                        start += length;
                        rowCount++;
                    }
                }
                colStart += length;
            }
        }

        /// <summary>
        /// Builds CaptionSegments from the columns that have a caption, wrapping and aligning each
        /// caption the way the Write methods treat Text. Columns without a caption produce nothing.
        /// </summary>
        public void WriteItemCaptions()
        {
            CaptionSegments = [];
            List<PrintColumn> cols = [.. Cols];
            int colStart = 0;

            // colIndex counts only captioned columns, and the filter runs again on every pass, so
            // it always indexes the filtered list and not Cols.
            for (int colIndex = 0; colIndex < cols.Where(w => !string.IsNullOrEmpty(w.Settings.Caption)).Count(); colIndex++)
            {
                int rowCount = 1;
                int start = 0;
                int length = cols.Where(w => !string.IsNullOrEmpty(w.Settings.Caption)).ToList()[colIndex].Settings.Length ?? 0;
                while (cols.Where(w => !string.IsNullOrEmpty(w.Settings.Caption)).ToList()[colIndex].Settings.Caption.Length > start)
                {
                    var column = cols.Where(w => !string.IsNullOrEmpty(w.Settings.Caption)).ToList()[colIndex];
                    int colStartLength = column.Settings.BeginIndex ?? 0;
                    int colEndLength = column.Settings.EndIndex ?? 0;
                    // A caption longer than Length wraps: a 14-character caption with Length 8
                    // gives chunks of 8 and 6 characters on rows 0 and 1.
                    string currentRow = column.Settings.Caption.Substring(start, Math.Min(length, column.Settings.Caption.Length - start)).Trim();

                    if (column.Settings.Alignment == Align.Left)
                    {
                        colEndLength = currentRow.Length + colStartLength;
                    }
                    else if (column.Settings.Alignment == Align.Right)
                    {
                        colStartLength = colEndLength - currentRow.Length + 1;
                    }
                    else
                    {
                        bool flag = true;
                        while ((colEndLength - colStartLength + 1 > currentRow.Length))
                        {
                            if (flag) colStartLength++; else colEndLength--;
                            flag = !flag;
                        }
                    }

                    var segment = new LineSegment(colStartLength, currentRow.Length, currentRow)
                    {
                        Row = rowCount - 1
                    };
                    // Bold and underline come from the column settings, the same flags used for
                    // its data text.
                    if (column.Settings.IsBold) segment.SetBold();
                    if (column.Settings.IsUnderlined) segment.SetUnderline();

                    CaptionSegments.Add(segment);
                    start += length;
                    rowCount++;
                }
                colStart += length;
            }
        }

        /// <summary>
        /// Builds Segments for one report item on fresh column copies, so evaluated values are
        /// never written back into Cols. Each copy shares the original column's Settings object.
        /// </summary>
        public void WriteItemLines<TItem>(TItem item) where TItem : ReportBaseItem
        {
            Segments = [];

            List<PrintColumn> cols = [];
            foreach (PrintColumn c in Cols.ToList())
            {
                var col = new PrintColumn()
                {
                    Settings = c.Settings
                };
                if (c.IsExpression)
                {
                    // Here the expression is parsed in its field-name form and handed straight to
                    // the evaluator without a try block, so any parse or evaluation error
                    // propagates.
                    var expr = ReportHelper.ParseZenmerexFieldExpression<ReportInvoiceData, ReportInvoiceItem>(c.ColumnExpression, returnFieldName: true);
                    var evaluatorValue =
                        new DevExpress.Data.Filtering.Helpers.ExpressionEvaluator
                        (
                                TypeDescriptor.GetProperties(item),
                                expr
                        ).Evaluate(item);
                    // Each U+2212 minus sign in the value is replaced with an ASCII hyphen before
                    // layout.
                    col.Text = $"{evaluatorValue}".Replace('−', '-');
                }
                else
                {
                    col.Text = c.Text;
                }
                cols.Add(col);
            }

            int colStart = 0;
            for (int iCol = 0; iCol < cols.Count; iCol++)
            {
                int rowCount = 1;
                int start = 0;
                int length = cols[iCol].Settings.Length ?? 0;
                // The same chunking, alignment and styling as WriteLines, applied to the copied
                // columns.
                while (cols[iCol].Text.Length > start || (string.IsNullOrEmpty(cols[iCol].Text) && cols[iCol].ColumnExpression.Length > start))
                {
                    if (Lines.Count < rowCount)
                    {
                        Lines.Add("".PadLeft(CharsInLine));
                    }
                    int colStartLength = cols[iCol].Settings.BeginIndex ?? 0;
                    int colEndLength = cols[iCol].Settings.EndIndex ?? 0;
                    string currentRow = "";
                    if (!cols[iCol].IsExpression)
                    {
                        currentRow = cols[iCol].Text.Substring(start, Math.Min(length, cols[iCol].Text.Length - start > 0 ? cols[iCol].Text.Length - start : 0)).Trim();
                    }
                    if (string.IsNullOrEmpty(currentRow))
                    {
                        currentRow = cols[iCol].ColumnExpression.Substring(start, Math.Min(length, cols[iCol].ColumnExpression.Length - start)).Trim();
                    }
                    if (cols[iCol].Settings.Alignment == Align.Left) { colEndLength = currentRow.Length + colStartLength; }
                    else if (cols[iCol].Settings.Alignment == Align.Right) { colStartLength = colEndLength - currentRow.Length + 1; }
                    else
                    { bool flag = true;
                        while ((colEndLength - colStartLength + 1 > currentRow.Length))
                        {
                            if (flag) colStartLength++; else colEndLength--;
                            flag = !flag;
                        }
                    }
                    var segment = new LineSegment(colStartLength, currentRow.Length, currentRow)
                    {
                        Row = rowCount - 1
                    };
                    if (cols[iCol].Settings.IsBold) segment.SetBold();
                    if (cols[iCol].Settings.IsUnderlined) segment.SetUnderline();

                    Segments.Add(segment);

                    start += length;
                    rowCount++;
                }
                colStart += length;
            }
        }

        /// <summary>
        /// Gift card item variant. Copies of non-expression columns keep the Text of the original
        /// column.
        /// </summary>
        public void WriteItemLines(ReportGiftCardItem item, bool enableDiacritic = true)
        {
            // Each call starts from an empty Segments list.
            Segments = [];

            List<PrintColumn> cols = [];
            foreach (PrintColumn c in Cols.ToList())
            {
                var col = new PrintColumn()
                {
                    Settings = c.Settings
                };
                if (c.IsExpression)
                {
                    var expr = ReportHelper.ParseZenmerexFieldExpression<ReportInvoiceData, ReportInvoiceItem>(c.ColumnExpression, returnFieldName: true);
                    var evaluatorValue =
                        new DevExpress.Data.Filtering.Helpers.ExpressionEvaluator
                        (
                                TypeDescriptor.GetProperties(item),
                                expr
                        ).Evaluate(item);

                    // The value is stored as its string form, with no replacement of minus signs.
                    col.Text = $"{evaluatorValue}";
                }
                else
                {
                    col.Text = c.Text;
                }
                cols.Add(col);
            }

            int colStart = 0;
            for (int iCol = 0; iCol < cols.Count; iCol++)
            {
                int rowCount = 1;
                int start = 0;
                int length = cols[iCol].Settings.Length ?? 0;
                while (cols[iCol].Text.Length > start || (string.IsNullOrEmpty(cols[iCol].Text) && cols[iCol].ColumnExpression.Length > start))
                {
                    if (Lines.Count < rowCount)
                    {
                        Lines.Add("".PadLeft(CharsInLine));
                    }
                    int colStartLength = cols[iCol].Settings.BeginIndex ?? 0;
                    int colEndLength = cols[iCol].Settings.EndIndex ?? 0;
                    string currentRow = "";
                    if (!cols[iCol].IsExpression)
                    {
                        currentRow = cols[iCol].Text.Substring(start, Math.Min(length, cols[iCol].Text.Length - start > 0 ? cols[iCol].Text.Length - start : 0)).Trim();
                    }
                    if (string.IsNullOrEmpty(currentRow))
                    {
                        currentRow = cols[iCol].ColumnExpression.Substring(start, Math.Min(length, cols[iCol].ColumnExpression.Length - start)).Trim();
                    }
                    if (cols[iCol].Settings.Alignment == Align.Left) { colEndLength = currentRow.Length + colStartLength; }
                    else if (cols[iCol].Settings.Alignment == Align.Right) { colStartLength = colEndLength - currentRow.Length + 1; }
                    else
                    { bool flag = true;
                        while ((colEndLength - colStartLength + 1 > currentRow.Length))
                        {
                            if (flag) colStartLength++; else colEndLength--;
                            flag = !flag;
                        }
                    }
                    var segment = new LineSegment(colStartLength, currentRow.Length, currentRow)
                    {
                        Row = rowCount - 1
                    };
                    if (cols[iCol].Settings.IsBold) segment.SetBold();
                    if (cols[iCol].Settings.IsUnderlined) segment.SetUnderline();

                    Segments.Add(segment);

                    start += length;
                    rowCount++;
                }
                colStart += length;
            }
        }

        /// <summary>
        /// Builds printer bytes for one report item. Segments is emptied first, so WriteItemLines
        /// always rebuilds the layout from the item before any bytes are produced.
        /// </summary>
        public byte[] GetItemBytes<TItem>(ICommandEmitter Emitter, TItem item, bool enableDiacritic = true) where TItem : ReportBaseItem
        {
            Bytes.Clear();
            Segments.Clear();
            if (Segments.Count == 0)
            {
                // item has the generic type TItem, so this call binds to the generic
                // WriteItemLines.
                WriteItemLines(item);
            }
            // Each distinct row number yields one printed row ended by a line feed.
            foreach (var row in Segments.Select(s => s.Row).Distinct())
            {
                var lineSegments = Segments.Where(w => w.Row == row);
                // Positions with no segment starting there print a space. A segment prints its
                // text and then moves the index past its own length. Example: with 10 characters
                // and a 4-character segment at 3, positions 0 to 2 and 7 to 9 print spaces, so
                // exactly 10 characters come out.
                for (int charIndex = 0; charIndex <= CharsInLine - 1; charIndex++)
                {
                    // Only the first segment that starts at a position is printed; another segment
                    // starting at the same position is skipped.
                    var segment = lineSegments.Where(w => w.BeginIndex == charIndex).FirstOrDefault();
                    if (segment == null || string.IsNullOrEmpty(segment.Text))
                    {
                        Bytes.AddRange(Emitter.Print(" "));
                    }
                    else
                    {
                        // Bold is turned on before underline and both are turned off after the
                        // text, so a style never carries over to the spaces that follow.
                        if (segment.Bold) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, true));

                        if (segment.Underline) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Underline, true));

                        Bytes.AddRange(Emitter.Print(segment.Text, null, enableDiacritic));

                        if (segment.Bold) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, false));

                        if (segment.Underline) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Underline, false));

                        charIndex += segment.Length - 1;
                    }
                }
                // The empty PrintLine call ends the row.
                Bytes.AddRange(Emitter.PrintLine("", false));
            }
            return [.. Bytes];
        }

        /// <summary>
        /// Gift card form of GetItemBytes. The rebuild and the per-character walk are the same as
        /// in the generic form.
        /// </summary>
        public byte[] GetItemBytes(ICommandEmitter Emitter, ReportGiftCardItem item, bool enableDiacritic = true)
        {
            Bytes.Clear();
            Segments.Clear();
            if (Segments.Count == 0)
            {
                // The explicit type argument binds to the generic WriteItemLines, not to the gift
                // card overload above.
                WriteItemLines<ReportGiftCardItem>(item);
            }
            foreach (var row in Segments.Select(s => s.Row).Distinct())
            {
                var lineSegments = Segments.Where(w => w.Row == row);
                for (int charIndex = 0; charIndex <= CharsInLine - 1; charIndex++)
                {
                    var segment = lineSegments.Where(w => w.BeginIndex == charIndex).FirstOrDefault();
                    if (segment == null || string.IsNullOrEmpty(segment.Text))
                    {
                        Bytes.AddRange(Emitter.Print(" "));
                    }
                    else
                    {
                        if (segment.Bold) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, true));

                        if (segment.Underline) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Underline, true));

                        Bytes.AddRange(Emitter.Print(segment.Text, null, enableDiacritic));

                        if (segment.Bold) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, false));

                        if (segment.Underline) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Underline, false));

                        charIndex += segment.Length - 1;
                    }
                }
                Bytes.AddRange(Emitter.PrintLine("", false));
            }
            return [.. Bytes];
        }

        /// <summary>
        /// Turns Segments into printer bytes as they are, without rebuilding them, so one of the
        /// WriteLines methods must run first. On an empty Segments list it returns an empty array.
        /// </summary>
        public byte[] GetBytes(ICommandEmitter Emitter, bool enableDiacritic = true)
        {
            Bytes.Clear();
            foreach (var row in Segments.Select(s => s.Row).Distinct())
            {
                var lineSegments = Segments.Where(w => w.Row == row);
                for (int charIndex = 0; charIndex <= CharsInLine - 1; charIndex++)
                {
                    var segment = lineSegments.Where(w => w.BeginIndex == charIndex).FirstOrDefault();
                    // An image segment is not printed here. When one starts at a position the rest
                    // of that row is skipped, though the line feed is still emitted.
                    if (segment == null || (string.IsNullOrEmpty(segment.Text) && !segment.Image.HasData()))
                    {
                        Bytes.AddRange(Emitter.Print(" "));
                    }
                    else if (segment.Image.HasData()) break;
                    else
                    {
                        if (segment.Bold) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, true));

                        if (segment.Underline) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Underline, true));

                        Bytes.AddRange(Emitter.Print(segment.Text, null, enableDiacritic));

                        if (segment.Bold) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, false));

                        if (segment.Underline) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Underline, false));

                        charIndex += segment.Length - 1;
                    }
                }
                Bytes.AddRange(Emitter.PrintLine("", false));
            }
            return [.. Bytes];
        }

        /// <summary>
        /// Same walk as GetBytes over CaptionSegments, which WriteItemCaptions fills; image
        /// segments are not handled here.
        /// </summary>
        public byte[] GetCaptionBytes(ICommandEmitter Emitter, bool enableDiacritic = true)
        {
            Bytes.Clear();
                foreach (var row in CaptionSegments.Select(s => s.Row).Distinct())
                {
                    var lineSegments = CaptionSegments.Where(w => w.Row == row);
                    for (int charIndex = 0; charIndex <= CharsInLine - 1; charIndex++)
                    {
                        var segment = lineSegments.Where(w => w.BeginIndex == charIndex).FirstOrDefault();
                        if (segment == null || string.IsNullOrEmpty(segment.Text))
                        {
                            Bytes.AddRange(Emitter.Print(" "));
                        }
                        else
                        {
                            if (segment.Bold) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, true));

                            if (segment.Underline) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Underline, true));

                            Bytes.AddRange(Emitter.Print(segment.Text, null, enableDiacritic));

                            if (segment.Bold) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, false));

                            if (segment.Underline) Bytes.AddRange(Emitter.SetStyles(PrintStyle.Underline, false));

                            charIndex += segment.Length - 1;
                        }
                    }
                    Bytes.AddRange(Emitter.PrintLine("", false));
                }
            return [.. Bytes];
        }

        /// <summary>
        /// Renders Segments as text, one newline-ended row of CharsInLine characters per row from 0
        /// to the highest Row. Rows without segments come out blank, and with no segments at all a
        /// single unterminated row of spaces is returned.
        /// </summary>
        public string GetString()
        {
            if (Segments.Count == 0)
            {
                return " ".PadLeft(CharsInLine, ' ');
            }
            var sb = new StringBuilder();
            var withCaption = false;
            // When any segment carries a caption, dashed rules frame a caption block placed above
            // the data rows, and a final rule closes the output.
            if (Segments.Any(w => !string.IsNullOrEmpty(w.Caption)))
            {
                withCaption = true;
                sb.Append("".PadLeft(CharsInLine, '-') + "\n");
                for (int row = 0; row <= Segments.Max(m => m.Row); row++)
                {
                    var capBuilder = new StringBuilder(" ".PadLeft(CharsInLine, ' '));
                    foreach (LineSegment segment in Segments.Where(w => w.Row == row && !string.IsNullOrEmpty(w.Caption)).ToList())
                    {
                        for (int charIndex = 0; charIndex <= segment.Caption.Length - 1; charIndex++)
                        {
                            // Characters are written at BeginIndex plus their offset. Each segment
                            // must fit within CharsInLine, since the StringBuilder indexer throws
                            // past its length.
                            capBuilder[charIndex + segment.BeginIndex] = segment.Caption[charIndex];
                        }
                    }
                    sb.Append(capBuilder.ToString() + "\n");
                }
                sb.Append("".PadLeft(CharsInLine, '-') + "\n");
            }
            for (int row = 0; row <= Segments.Max(m => m.Row); row++)
            {
                var builder = new StringBuilder(" ".PadLeft(CharsInLine, ' '));
                foreach (LineSegment segment in Segments.Where(w => w.Row == row).ToList())
                {
                    for (int charIndex = 0; charIndex <= segment.Text.Length - 1; charIndex++)
                    {
                        // A later segment on the same row overwrites any characters it shares with
                        // an earlier one.
                        builder[charIndex + segment.BeginIndex] = segment.Text[charIndex];
                    }
                }
                sb.Append(builder.ToString() + "\n");
            }
            if (withCaption) sb.Append("".PadLeft(CharsInLine, '-') + "\n");
            return sb.ToString();
        }

        /// <summary>
        /// Adds a column with an expression and a text. Begin index, length and alignment always
        /// override what the settings callback set. Returns false and adds nothing once any
        /// existing column has ColCount set.
        /// </summary>
        public bool AddColumn(string expression, int beginIndex, int length, Align align, string text, Action<PrintColumnSettings>? settings = null)
        {
            var defaultSettings = new PrintColumnSettings();
            settings?.Invoke(defaultSettings);
            defaultSettings.BeginIndex = beginIndex;
            defaultSettings.Length = length;
            defaultSettings.Alignment = align;
            if (Cols.Count > 0 && Cols.Any(w => w.Settings.ColCount != null)) return false;
            Cols.Add(new PrintColumn(expression, defaultSettings, text));
            return true;
        }
        /// <summary>
        /// Same as the overload above, but builds the column from text alone.
        /// </summary>
        public bool AddColumn(string text, int beginIndex, int length, Align align, Action<PrintColumnSettings>? settings = null)
        {
            var defaultSettings = new PrintColumnSettings();
            settings?.Invoke(defaultSettings);
            defaultSettings.BeginIndex = beginIndex;
            defaultSettings.Length = length;
            defaultSettings.Alignment = align;
            if (Cols.Count > 0 && Cols.Any(w => w.Settings.ColCount != null)) return false;
            Cols.Add(new PrintColumn(text, defaultSettings));
            return true;
        }

        /// <summary>
        /// The given settings object itself is used and has its BeginIndex and Length overwritten,
        /// even when the method then returns false. Alignment is taken from that object as it is.
        /// </summary>
        public bool AddColumn(string text, int beginIndex, int length, PrintColumnSettings? settings = null)
        {
            var defaultSettings = new PrintColumnSettings();
            if (settings != null)
                defaultSettings = settings;
            defaultSettings.BeginIndex = beginIndex;
            defaultSettings.Length = length;
            if (Cols.Count > 0 && Cols.Any(w => w.Settings.ColCount != null)) return false;
            Cols.Add(new PrintColumn(text, defaultSettings));
            return true;
        }

        /// <summary>
        /// Adds a column with empty text and IsLine set. As with AddColumn, the caller's settings
        /// object is changed before the ColCount check can refuse the add.
        /// </summary>
        public bool AddLine(int beginIndex, int length, PrintColumnSettings? settings = null)
        {
            
            var defaultSettings = new PrintColumnSettings();
            if (settings != null)
                defaultSettings = settings;
            defaultSettings.BeginIndex = beginIndex;
            defaultSettings.Length = length;
            defaultSettings.IsLine = true;
            if (Cols.Count > 0 && Cols.Any(w => w.Settings.ColCount != null))
                return false;
            Cols.Add(new PrintColumn("", defaultSettings));
            return true;
        }
    }
}
