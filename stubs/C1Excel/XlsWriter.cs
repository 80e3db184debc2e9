// Stand-in for the C1.C1Excel library, writing real .xls through NPOI: the NPOI side of C1XLBook.Save.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;

namespace C1.C1Excel
{
    internal static class XlsWriter
    {
        // Used for a DateTime cell whose style gives no Format, so it still shows as a date.
        private const string DefaultDateFormat = "yyyy-mm-dd hh:mm:ss";

        // Excel's column width unit is 1/256 of a character; one character is about 7 pixels.
        private const int PixelsPerCharacter = 7;

        public static void Write(C1XLBook book, string fileName)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            workbook.CreateInformationProperties();
            workbook.SummaryInformation.Author = book.Author;

            // .xls holds about 4000 cell styles and the callers make a new XLStyle per cell, so
            // equal styles share one NPOI style.
            StyleCache styles = new StyleCache(workbook);

            foreach (XLSheet sheet in book.Sheets.List)
            {
                WriteSheet(workbook, styles, sheet);
            }
            if (book.Sheets.List.Count == 0)
            {
                // A workbook without sheets does not open in Excel.
                workbook.CreateSheet("Sheet1");
            }

            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                workbook.Write(stream);
            }
        }

        private static void WriteSheet(HSSFWorkbook workbook, StyleCache styles, XLSheet sheet)
        {
            ISheet target = workbook.CreateSheet(sheet.Name);
            IList<XLColumn> columns = sheet.Columns.List;

            for (int c = 0; c < columns.Count; c++)
            {
                XLColumn column = columns[c];
                if (column.Width > 0)
                {
                    int width = column.Width * 256 / PixelsPerCharacter;
                    target.SetColumnWidth(c, Math.Min(width, 255 * 256));
                }
                ICellStyle columnStyle = styles.Get(column.Style, null);
                if (columnStyle != null)
                {
                    target.SetDefaultColumnStyle(c, columnStyle);
                }
            }

            foreach (KeyValuePair<int, SortedDictionary<int, XLCell>> row in sheet.Rows)
            {
                IRow targetRow = target.CreateRow(row.Key);
                foreach (KeyValuePair<int, XLCell> entry in row.Value)
                {
                    XLCell cell = entry.Value;
                    XLStyle style = cell.Style;
                    if (style == null && entry.Key < columns.Count)
                    {
                        style = columns[entry.Key].Style;
                    }
                    if (cell.Value == null && style == null)
                    {
                        continue;
                    }

                    ICell targetCell = targetRow.CreateCell(entry.Key);
                    string dateFormat = null;
                    if (cell.Value is double)
                    {
                        targetCell.SetCellValue((double)cell.Value);
                    }
                    else if (cell.Value is DateTime)
                    {
                        targetCell.SetCellValue((DateTime)cell.Value);
                        dateFormat = DefaultDateFormat;
                    }
                    else if (cell.Value != null)
                    {
                        targetCell.SetCellValue(Convert.ToString(cell.Value, CultureInfo.CurrentCulture));
                    }

                    ICellStyle targetStyle = styles.Get(style, dateFormat);
                    if (targetStyle != null)
                    {
                        targetCell.CellStyle = targetStyle;
                    }
                }
            }
        }

        private sealed class StyleCache
        {
            private readonly HSSFWorkbook _workbook;
            private readonly IDataFormat _formats;
            private readonly Dictionary<string, ICellStyle> _styles = new Dictionary<string, ICellStyle>();
            private readonly Dictionary<string, IFont> _fonts = new Dictionary<string, IFont>();

            public StyleCache(HSSFWorkbook workbook)
            {
                _workbook = workbook;
                _formats = workbook.CreateDataFormat();
            }

            /// <summary>
            /// The NPOI style for <paramref name="style"/>; <paramref name="fallbackFormat"/> is used when
            /// the style gives no Format. Null when there is nothing to set.
            /// </summary>
            public ICellStyle Get(XLStyle style, string fallbackFormat)
            {
                string format = style != null && !string.IsNullOrEmpty(style.Format) ? style.Format : fallbackFormat;
                if (style == null && format == null)
                {
                    return null;
                }

                string fontKey = style != null && style.Font != null ? FontKey(style.Font) : null;
                string key = style == null
                    ? "|" + format
                    : string.Join("|", new string[]
                    {
                        IsFilled(style.BackColor) ? style.BackColor.ToArgb().ToString(CultureInfo.InvariantCulture) : "",
                        fontKey ?? "",
                        ((int)style.AlignHorz).ToString(CultureInfo.InvariantCulture),
                        ((int)style.AlignVert).ToString(CultureInfo.InvariantCulture),
                        ((int)style.BorderBottom).ToString(CultureInfo.InvariantCulture),
                        ((int)style.BorderRight).ToString(CultureInfo.InvariantCulture),
                        style.Rotation.ToString(CultureInfo.InvariantCulture),
                        format ?? "",
                    });

                ICellStyle result;
                if (_styles.TryGetValue(key, out result))
                {
                    return result;
                }

                result = _workbook.CreateCellStyle();
                if (format != null)
                {
                    result.DataFormat = _formats.GetFormat(format);
                }
                if (style != null)
                {
                    if (IsFilled(style.BackColor))
                    {
                        HSSFColor colour = _workbook.GetCustomPalette().FindSimilarColor(
                            style.BackColor.R, style.BackColor.G, style.BackColor.B);
                        result.FillForegroundColor = colour.Indexed;
                        result.FillPattern = FillPattern.SolidForeground;
                    }
                    if (fontKey != null)
                    {
                        result.SetFont(GetFont(style.Font, fontKey));
                    }
                    if (style.AlignHorz == XLAlignHorzEnum.Center)
                    {
                        result.Alignment = HorizontalAlignment.Center;
                    }
                    if (style.AlignVert == XLAlignVertEnum.Center)
                    {
                        result.VerticalAlignment = VerticalAlignment.Center;
                    }
                    result.BorderBottom = ToBorder(style.BorderBottom);
                    result.BorderRight = ToBorder(style.BorderRight);
                    // .xls stores 91..180 for text turned down; NPOI takes that as -1..-90.
                    int rotation = style.Rotation;
                    result.Rotation = (short)(rotation > 90 ? 90 - rotation : rotation);
                }
                _styles.Add(key, result);
                return result;
            }

            private IFont GetFont(Font font, string key)
            {
                IFont result;
                if (!_fonts.TryGetValue(key, out result))
                {
                    result = _workbook.CreateFont();
                    result.FontName = font.Name;
                    result.FontHeightInPoints = font.SizeInPoints;
                    result.IsBold = font.Bold;
                    result.IsItalic = font.Italic;
                    result.Underline = font.Underline ? FontUnderlineType.Single : FontUnderlineType.None;
                    result.IsStrikeout = font.Strikeout;
                    _fonts.Add(key, result);
                }
                return result;
            }

            private static string FontKey(Font font)
            {
                return font.Name + "/" + font.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "/"
                    + ((int)font.Style).ToString(CultureInfo.InvariantCulture);
            }

            private static bool IsFilled(Color colour)
            {
                return !colour.IsEmpty && colour.A != 0;
            }

            private static BorderStyle ToBorder(XLLineStyleEnum line)
            {
                switch (line)
                {
                    case XLLineStyleEnum.Thin:
                        return BorderStyle.Thin;
                    case XLLineStyleEnum.Double:
                        return BorderStyle.Double;
                    default:
                        return BorderStyle.None;
                }
            }
        }
    }
}
