// Stand-in for Aspose.Cells over NPOI: reads and writes a workbook as an .xls file with NPOI.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using Color = System.Drawing.Color;

namespace Aspose.Cells
{
	/// <summary>
	/// Moves the workbook between memory and NPOI's HSSF model. Load copies each sheet's cells,
	/// styles, widths, heights, merges, filter and print setup into the in-memory classes, and Save
	/// writes them back, letting equal styles share one. Aspose.Cells detects the format of a file
	/// it opens and saves in the format the file name's extension asks for. HSSF reads and writes
	/// only the binary .xls format, so an .xlsx stream fails to load and every saved file is .xls
	/// whatever its name.
	/// </summary>
	internal static class Xls
	{
		/// <summary>
		/// The vertical alignments in the order of their .xls codes.
		/// </summary>
		private static TextAlignmentType[] _verticalAlignments = { TextAlignmentType.Top, TextAlignmentType.Center, TextAlignmentType.Bottom, TextAlignmentType.Justify, TextAlignmentType.Distributed };
		private const double _cmPerInch = 2.54;

		internal static void Load(Workbook workbook, Stream stream) {
			HSSFWorkbook book = new HSSFWorkbook(stream);
			DataFormatter formatter = new DataFormatter();
			IFormulaEvaluator evaluator = book.GetCreationHelper().CreateFormulaEvaluator();
			workbook.Settings.IsHScrollBarVisible = book.Workbook.WindowOne.DisplayHorizontalScrollbar;
			workbook.Settings.IsVScrollBarVisible = book.Workbook.WindowOne.DisplayVerticalScrollbar;
			for(int sheetIndex = 0; sheetIndex < book.NumberOfSheets; sheetIndex++) {
				ISheet sheet = book.GetSheetAt(sheetIndex);
				Worksheet worksheet = workbook.Worksheets[workbook.Worksheets.Add()];
				Cells cells = worksheet.Cells;
				worksheet.Name = sheet.SheetName;
				cells._standardHeight = sheet.DefaultRowHeightInPoints;
				foreach(IRow row in sheet) {
					if(row.IsFormatted)
						cells.Rows[row.RowNum].Style = ReadStyle(book, row.RowStyle);
					cells.SetRowHeight(row.RowNum, row.HeightInPoints);
					foreach(ICell cell in row) {
						// A formula cell is evaluated here and only its shown result is stored, so
						// the formula itself is lost on loading, while Aspose.Cells keeps a cell's
						// formula along with its value.
						string text = formatter.FormatCellValue(cell, evaluator);
						Cell target = cells[cell.RowIndex, cell.ColumnIndex];
						target.PutValue(text.Length == 0 ? null : text);
						target._style = ReadStyle(book, cell.CellStyle);
					}
				}
				for(int column = 0; column <= cells.MaxColumn; column++) {
					cells.SetColumnWidth(column, sheet.GetColumnWidth(column) / 256.0);
					if(sheet.IsColumnHidden(column))
						cells.HideColumn(column);
					ICellStyle columnStyle = sheet.GetColumnStyle(column);
					if(columnStyle != null)
						cells.Columns[column].Style = ReadStyle(book, columnStyle);
				}
				foreach(CellRangeAddress area in sheet.MergedRegions)
					cells.Merge(area.FirstRow, area.FirstColumn, area.LastRow - area.FirstRow + 1, area.LastColumn - area.FirstColumn + 1);
				foreach(IName name in book.GetAllNames()) {
					if(name.NameName == "_FilterDatabase" && name.SheetIndex == sheetIndex)
						worksheet.AutoFilter.Range = WithoutSheet(name.RefersToFormula);
				}

				PageSetup setup = worksheet.PageSetup;
				IPrintSetup print = sheet.PrintSetup;
				setup.BlackAndWhite = print.NoColor;
				setup.CenterHorizontally = sheet.HorizontallyCenter;
				setup.CenterVertically = sheet.VerticallyCenter;
				setup.FitToPagesTall = print.FitHeight;
				setup.FitToPagesWide = print.FitWidth;
				setup.Zoom = print.Scale;
				setup.Orientation = print.Landscape ? PageOrientationType.Landscape : PageOrientationType.Portrait;
				setup.PaperSize = (PaperSizeType) print.PaperSize;
				setup.Order = print.LeftToRight ? PrintOrderType.OverThenDown : PrintOrderType.DownThenOver;
				setup.TopMargin = sheet.GetMargin(MarginType.TopMargin) * _cmPerInch;
				setup.BottomMargin = sheet.GetMargin(MarginType.BottomMargin) * _cmPerInch;
				setup.LeftMargin = sheet.GetMargin(MarginType.LeftMargin) * _cmPerInch;
				setup.RightMargin = sheet.GetMargin(MarginType.RightMargin) * _cmPerInch;
				setup.HeaderMargin = print.HeaderMargin * _cmPerInch;
				setup.FooterMargin = print.FooterMargin * _cmPerInch;
				setup._headers = Array.ConvertAll(new[] { sheet.Header.Left, sheet.Header.Center, sheet.Header.Right }, NullIfEmpty);
				setup._footers = Array.ConvertAll(new[] { sheet.Footer.Left, sheet.Footer.Center, sheet.Footer.Right }, NullIfEmpty);
				setup.PrintDraft = print.Draft;
				setup.FirstPageNumber = print.UsePage ? print.PageStart : 0;
				setup.PrintArea = WithoutSheet(book.GetPrintArea(sheetIndex));
				setup.PrintComments = !print.Notes ? PrintCommentsType.PrintNoComments : print.EndNote ? PrintCommentsType.PrintSheetEnd : PrintCommentsType.PrintInPlace;
				setup.PrintErrors = (PrintErrorsType) print.CellError;
				setup.PrintGridlines = sheet.IsPrintGridlines;
				setup.PrintHeadings = sheet.IsPrintRowAndColumnHeadings;
				setup.PrintTitleColumns = sheet.RepeatingColumns?.FormatAsString();
				setup.PrintTitleRows = sheet.RepeatingRows?.FormatAsString();
			}
		}

		internal static void Save(Workbook workbook, Stream stream) {
			HSSFWorkbook book = new HSSFWorkbook();
			Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
			book.Workbook.WindowOne.DisplayHorizontalScrollbar = workbook.Settings.IsHScrollBarVisible;
			book.Workbook.WindowOne.DisplayVerticalScrollbar = workbook.Settings.IsVScrollBarVisible;
			foreach(Worksheet worksheet in workbook.Worksheets) {
				ISheet sheet = book.CreateSheet(worksheet.Name);
				Cells cells = worksheet.Cells;
				sheet.DefaultRowHeightInPoints = (float) cells._standardHeight;
				foreach(KeyValuePair<int, double> width in cells._columnWidths)
					sheet.SetColumnWidth(width.Key, (int) (width.Value * 256));
				foreach(int column in cells._hiddenColumns)
					sheet.SetColumnHidden(column, true);
				foreach(KeyValuePair<int, Column> column in cells.Columns._lines)
					sheet.SetDefaultColumnStyle(column.Key, WriteStyle(book, styles, column.Value.Style));
				foreach(KeyValuePair<int, Row> row in cells.Rows._lines)
					GetRow(sheet, row.Key).RowStyle = WriteStyle(book, styles, row.Value.Style);
				foreach(KeyValuePair<int, double> height in cells._rowHeights)
					GetRow(sheet, height.Key).HeightInPoints = (float) height.Value;
				foreach(Cell cell in cells.Used) {
					ICell target = GetRow(sheet, cell.Row).CreateCell(cell.Column);
					if(cell._value != null)
						target.SetCellValue(cell._value);
					if(cell._style != null)
						target.CellStyle = WriteStyle(book, styles, cell._style);
				}
				foreach(CellArea area in cells.MergedCells)
					sheet.AddMergedRegion(new CellRangeAddress(area.StartRow, area.EndRow, area.StartColumn, area.EndColumn));

				PageSetup setup = worksheet.PageSetup;
				IPrintSetup print = sheet.PrintSetup;
				print.NoColor = setup.BlackAndWhite;
				sheet.HorizontallyCenter = setup.CenterHorizontally;
				sheet.VerticallyCenter = setup.CenterVertically;
				print.FitHeight = (short) setup.FitToPagesTall;
				print.FitWidth = (short) setup.FitToPagesWide;
				print.Scale = (short) setup.Zoom;
				print.Landscape = setup.Orientation == PageOrientationType.Landscape;
				print.PaperSize = (short) setup.PaperSize;
				print.LeftToRight = setup.Order == PrintOrderType.OverThenDown;
				sheet.SetMargin(MarginType.TopMargin, setup.TopMargin / _cmPerInch);
				sheet.SetMargin(MarginType.BottomMargin, setup.BottomMargin / _cmPerInch);
				sheet.SetMargin(MarginType.LeftMargin, setup.LeftMargin / _cmPerInch);
				sheet.SetMargin(MarginType.RightMargin, setup.RightMargin / _cmPerInch);
				print.HeaderMargin = setup.HeaderMargin / _cmPerInch;
				print.FooterMargin = setup.FooterMargin / _cmPerInch;
				sheet.Header.Left = setup._headers[0] ?? "";
				sheet.Header.Center = setup._headers[1] ?? "";
				sheet.Header.Right = setup._headers[2] ?? "";
				sheet.Footer.Left = setup._footers[0] ?? "";
				sheet.Footer.Center = setup._footers[1] ?? "";
				sheet.Footer.Right = setup._footers[2] ?? "";
				print.Draft = setup.PrintDraft;
				print.UsePage = setup.FirstPageNumber > 0;
				print.PageStart = (short) setup.FirstPageNumber;
				print.Notes = setup.PrintComments != PrintCommentsType.PrintNoComments;
				print.EndNote = setup.PrintComments == PrintCommentsType.PrintSheetEnd;
				print.CellError = (DisplayCellErrorType) setup.PrintErrors;
				sheet.IsPrintGridlines = setup.PrintGridlines;
				sheet.IsPrintRowAndColumnHeadings = setup.PrintHeadings;
				if(setup.PrintTitleRows != null)
					sheet.RepeatingRows = CellRangeAddress.ValueOf(setup.PrintTitleRows);
				if(setup.PrintTitleColumns != null)
					sheet.RepeatingColumns = CellRangeAddress.ValueOf(setup.PrintTitleColumns);
				if(setup.PrintArea != null)
					book.SetPrintArea(book.GetSheetIndex(sheet), setup.PrintArea);
				// Set before the print titles, the filter's name would hide their columns from NPOI.
				if(worksheet.AutoFilter.Range != null)
					sheet.SetAutoFilter(CellRangeAddress.ValueOf(worksheet.AutoFilter.Range));
			}
			book.Write(stream);
		}

		private static IRow GetRow(ISheet sheet, int row) {
			return sheet.GetRow(row) ?? sheet.CreateRow(row);
		}

		private static string NullIfEmpty(string text) {
			return string.IsNullOrEmpty(text) ? null : text;
		}

		/// <summary>
		/// "Sheet1!$A$1:$C$5" gives "$A$1:$C$5".
		/// </summary>
		private static string WithoutSheet(string reference) {
			return reference?.Substring(reference.IndexOf('!') + 1);
		}

		/// <summary>
		/// Palette indices from 64 on are automatic colours, which give an empty colour.
		/// </summary>
		private static Color ReadColor(HSSFWorkbook book, short index) {
			HSSFColor color = index < 64 ? book.GetCustomPalette().GetColor(index) : null;
			return color == null ? Color.Empty : Color.FromArgb(color.RGB[0], color.RGB[1], color.RGB[2]);
		}

		/// <summary>
		/// An empty colour is written as the automatic one, which is 64 but for a font.
		/// </summary>
		private static short WriteColor(HSSFWorkbook book, Color color, short automatic = 64) {
			return color.IsEmpty ? automatic : book.GetCustomPalette().FindSimilarColor(color.R, color.G, color.B).Indexed;
		}

		private static void ReadBorder(HSSFWorkbook book, Border border, BorderStyle lineStyle, short color) {
			border.LineStyle = (CellBorderType) lineStyle;
			border.Color = ReadColor(book, color);
		}

		private static Style ReadStyle(HSSFWorkbook book, ICellStyle cellStyle) {
			Style style = new Style();
			style.BackgroundColor = ReadColor(book, cellStyle.FillBackgroundColor);
			style.ForegroundColor = ReadColor(book, cellStyle.FillForegroundColor);
			style.Pattern = (BackgroundType) cellStyle.FillPattern;
			ReadBorder(book, style.Borders[BorderType.TopBorder], cellStyle.BorderTop, cellStyle.TopBorderColor);
			ReadBorder(book, style.Borders[BorderType.BottomBorder], cellStyle.BorderBottom, cellStyle.BottomBorderColor);
			ReadBorder(book, style.Borders[BorderType.LeftBorder], cellStyle.BorderLeft, cellStyle.LeftBorderColor);
			ReadBorder(book, style.Borders[BorderType.RightBorder], cellStyle.BorderRight, cellStyle.RightBorderColor);
			// One line serves both diagonals in .xls: backward is the down one, forward the up one.
			BorderDiagonal diagonal = cellStyle.BorderDiagonal;
			ReadBorder(book, style.Borders[BorderType.DiagonalDown], (diagonal & BorderDiagonal.Backward) != 0 ? cellStyle.BorderDiagonalLineStyle : BorderStyle.None, cellStyle.BorderDiagonalColor);
			ReadBorder(book, style.Borders[BorderType.DiagonalUp], (diagonal & BorderDiagonal.Forward) != 0 ? cellStyle.BorderDiagonalLineStyle : BorderStyle.None, cellStyle.BorderDiagonalColor);
			if(cellStyle.DataFormat < 164)
				style.Number = cellStyle.DataFormat;
			else
				style.Custom = cellStyle.GetDataFormatString();
			style.IsFormulaHidden = cellStyle.IsHidden;
			style.IsLocked = cellStyle.IsLocked;
			style.IsTextWrapped = cellStyle.WrapText;
			style.IndentLevel = cellStyle.Indention;
			style.RotationAngle = cellStyle.Rotation;
			style.ShrinkToFit = cellStyle.ShrinkToFit;
			IFont font = cellStyle.GetFont(book);
			style.Font.Color = ReadColor(book, font.Color);
			style.Font.IsBold = font.IsBold;
			style.Font.IsItalic = font.IsItalic;
			style.Font.IsStrikeout = font.IsStrikeout;
			style.Font.IsSubscript = font.TypeOffset == FontSuperScript.Sub;
			style.Font.IsSuperscript = font.TypeOffset == FontSuperScript.Super;
			style.Font.Name = font.FontName;
			style.Font.Size = font.FontHeightInPoints;
			style.Font.Underline = (FontUnderlineType) font.Underline;
			style.HorizontalAlignment = (TextAlignmentType) cellStyle.Alignment;
			style.VerticalAlignment = _verticalAlignments[(int) cellStyle.VerticalAlignment];
			return style;
		}

		/// <summary>
		/// An .xls file holds about 4000 cell styles at most, so equal styles share one.
		/// </summary>
		private static ICellStyle WriteStyle(HSSFWorkbook book, Dictionary<string, ICellStyle> styles, Style style) {
			ICellStyle cellStyle;
			string key = style.ToString();
			if(styles.TryGetValue(key, out cellStyle))
				return cellStyle;
			styles[key] = cellStyle = book.CreateCellStyle();
			cellStyle.FillBackgroundColor = WriteColor(book, style.BackgroundColor);
			cellStyle.FillForegroundColor = WriteColor(book, style.ForegroundColor);
			cellStyle.FillPattern = (FillPattern) style.Pattern;
			cellStyle.BorderTop = (BorderStyle) style.Borders[BorderType.TopBorder].LineStyle;
			cellStyle.TopBorderColor = WriteColor(book, style.Borders[BorderType.TopBorder].Color);
			cellStyle.BorderBottom = (BorderStyle) style.Borders[BorderType.BottomBorder].LineStyle;
			cellStyle.BottomBorderColor = WriteColor(book, style.Borders[BorderType.BottomBorder].Color);
			cellStyle.BorderLeft = (BorderStyle) style.Borders[BorderType.LeftBorder].LineStyle;
			cellStyle.LeftBorderColor = WriteColor(book, style.Borders[BorderType.LeftBorder].Color);
			cellStyle.BorderRight = (BorderStyle) style.Borders[BorderType.RightBorder].LineStyle;
			cellStyle.RightBorderColor = WriteColor(book, style.Borders[BorderType.RightBorder].Color);
			Border down = style.Borders[BorderType.DiagonalDown];
			Border up = style.Borders[BorderType.DiagonalUp];
			Border diagonal = down.LineStyle != CellBorderType.None ? down : up;
			cellStyle.BorderDiagonal = (down.LineStyle != CellBorderType.None ? BorderDiagonal.Backward : BorderDiagonal.None) | (up.LineStyle != CellBorderType.None ? BorderDiagonal.Forward : BorderDiagonal.None);
			cellStyle.BorderDiagonalLineStyle = (BorderStyle) diagonal.LineStyle;
			cellStyle.BorderDiagonalColor = WriteColor(book, diagonal.Color);
			cellStyle.DataFormat = string.IsNullOrEmpty(style.Custom) ? (short) style.Number : book.CreateDataFormat().GetFormat(style.Custom);
			cellStyle.IsHidden = style.IsFormulaHidden;
			cellStyle.IsLocked = style.IsLocked;
			cellStyle.WrapText = style.IsTextWrapped;
			cellStyle.Indention = (short) style.IndentLevel;
			cellStyle.Rotation = (short) style.RotationAngle;
			cellStyle.ShrinkToFit = style.ShrinkToFit;
			cellStyle.Alignment = (HorizontalAlignment) style.HorizontalAlignment;
			cellStyle.VerticalAlignment = (VerticalAlignment) Math.Max(0, Array.IndexOf(_verticalAlignments, style.VerticalAlignment));
			Font font = style.Font;
			short color = WriteColor(book, font.Color, short.MaxValue);
			FontSuperScript typeOffset = font.IsSuperscript ? FontSuperScript.Super : font.IsSubscript ? FontSuperScript.Sub : FontSuperScript.None;
			IFont target = book.FindFont(font.IsBold, color, (short) (font.Size * 20), font.Name, font.IsItalic, font.IsStrikeout, typeOffset, (NPOI.SS.UserModel.FontUnderlineType) font.Underline);
			if(target == null) {
				target = book.CreateFont();
				target.IsBold = font.IsBold;
				target.Color = color;
				target.FontHeight = font.Size * 20;
				target.FontName = font.Name;
				target.IsItalic = font.IsItalic;
				target.IsStrikeout = font.IsStrikeout;
				target.TypeOffset = typeOffset;
				target.Underline = (NPOI.SS.UserModel.FontUnderlineType) font.Underline;
			}
			cellStyle.SetFont(target);
			return cellStyle;
		}
	}
}
