/*
 * Builds an output workbook from a parsed template and an XML data element. For each template
 * sheet, GetDocumentRows walks the template's element tree against the data and yields one
 * DocumentRow per visible row, in order. FillWorksheet then writes those rows into a new sheet,
 * sets row heights and counts page breaks. A sheet takes at most 65536 rows, so a longer row list
 * is split across several numbered sheets, with startPage carried from one part to the next.
 * Workbook settings are copied once, before any sheet is filled, and each sheet's page setup and
 * columns are copied before its rows are rendered.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Aspose.Cells;

namespace ObleDor.Data.Squeezer.Provider.Excel
{
	public class Document
	{
		private const double _lineWidth = 1.0; /* mm */
		private const double _pointTomm = 0.035277777777777776; /* 1 point = 1/72 inch, where inch = 2,54 cm*/

		/// <summary>
		/// Created in the constructor and handed back by ExcelProvider.Transform once every
		/// template sheet has been filled.
		/// </summary>
		internal Workbook _workbook;

		/// <summary>
		/// An inclusive span of consecutive output rows whose template rows have Auto height,
		/// fitted together in one AutoFitRow call.
		/// </summary>
		private class AutoFit {
			public int MinRow;
			public int MaxRow;
			public AutoFit(int minRow, int maxRow) {
				MinRow = minRow;
				MaxRow = maxRow;
			}
		}
		
		internal Document(Template template, XmlElement data) {
			_workbook = new Workbook();
			SetWorkbook(template._workbook, _workbook);

			foreach(TemplateWorksheet templateWorksheet in template._worksheets) {
				DocumentRow[] rows = GetDocumentRows(templateWorksheet._rootElement, data.CreateNavigator());
				int startPage = 1;
				// Up to 65536 rows go on one sheet that keeps the template sheet's name (index 0).
				// Longer lists are split into parts numbered from 1: 150000 rows give sheets
				// Name_1, Name_2 and Name_3 with 65536, 65536 and 18928 rows.
				if(rows.Length <= 65536)
					FillWorksheet(templateWorksheet, data, rows, 0, ref startPage);
				else {
					int i = 1;
					// FillWorksheet returns the rows that it did not write.
					while(rows.Length > 0) {
						rows = FillWorksheet(templateWorksheet, data, rows, i, ref startPage);
						i++;
					}
				}
			}
		}

		private void SetWorkbook(Workbook src, Workbook dst) {
			dst.Settings.IsHScrollBarVisible = src.Settings.IsHScrollBarVisible;
			dst.Settings.IsVScrollBarVisible = src.Settings.IsVScrollBarVisible;
		}

		private void SetPageSetup(PageSetup src, PageSetup dst) {
			dst.BlackAndWhite = src.BlackAndWhite;
			dst.CenterHorizontally = src.CenterHorizontally;
			dst.CenterVertically = src.CenterVertically;
			dst.FitToPagesTall = src.FitToPagesTall;
			dst.FitToPagesWide = src.FitToPagesWide;
			dst.Zoom = src.Zoom;
			dst.Orientation = src.Orientation;
			dst.PaperSize = src.PaperSize;
			dst.Order = src.Order;
			dst.TopMargin = src.TopMargin;
			dst.BottomMargin = src.BottomMargin;
			dst.LeftMargin = src.LeftMargin;
			dst.RightMargin = src.RightMargin;
			dst.HeaderMargin = src.HeaderMargin;
			dst.FooterMargin = src.FooterMargin;
			// Copies the three header and footer sections; a section that is null in the template
			// leaves the destination's section unchanged.
			for(int headerFooterIndex = 0; headerFooterIndex < 3; headerFooterIndex++) {
				if(src.GetHeader(headerFooterIndex) != null)
					dst.SetHeader(headerFooterIndex, src.GetHeader(headerFooterIndex));
				if(src.GetFooter(headerFooterIndex) != null)
					dst.SetFooter(headerFooterIndex, src.GetFooter(headerFooterIndex));
			}

			dst.PrintDraft = src.PrintDraft;
			dst.FirstPageNumber = src.FirstPageNumber;
			dst.PaperSize = src.PaperSize;
			dst.PrintArea = src.PrintArea;
			dst.PrintComments = src.PrintComments;
			dst.PrintErrors = src.PrintErrors;
			dst.PrintGridlines = src.PrintGridlines;
			dst.PrintHeadings = src.PrintHeadings;
			dst.PrintTitleColumns = src.PrintTitleColumns;
			dst.PrintTitleRows = src.PrintTitleRows;
		}


		private void SetWorksheet(TemplateWorksheet src, Worksheet dst, int index) {
			// Index 0 keeps the template name, and numbered parts get a suffix, so a template
			// sheet "Report" with index 2 becomes "Report_2".
			dst.Name = index > 0 ? src._worksheet.Name + "_" + index.ToString() : src._worksheet.Name;
			
			if(src._worksheet.AutoFilter.Range != null)
				dst.AutoFilter.Range = src._worksheet.AutoFilter.Range;
			SetPageSetup(src._worksheet.PageSetup, dst.PageSetup);

			// Walks the content columns from _leftColumn to _rightColumn inclusive, inserting a
			// column for each one after the first and copying its style and width. The break is at
			// the end of the body, so the body runs at least once even when _rightColumn is below
			// _leftColumn.
			for(int columnIndex = src._leftColumn;; columnIndex++) {
				if(columnIndex > src._leftColumn)
					dst.Cells.InsertColumn(columnIndex);

				Global.CopyStyle(
					dst.Cells.Columns[columnIndex].Style, 
					src._worksheet.Cells.Columns[columnIndex].Style
					);
				dst.Cells.SetColumnWidth(columnIndex, src._worksheet.Cells.GetColumnWidth(columnIndex));
				if(columnIndex >= src._rightColumn)
					break;
			}
		}

		private DocumentRow[] FillWorksheet(
			TemplateWorksheet templateWorksheet, 
			XmlElement data,
			DocumentRow[] rows, 
			int index,
			ref int startPage) {

			// The first template sheet, or its first numbered part, reuses the blank sheet that a
			// new workbook already contains; every other sheet or part adds a new one.
			Worksheet worksheet = templateWorksheet._worksheet.Index == 0 && index <= 1
				? _workbook.Worksheets[0] 
				: _workbook.Worksheets[_workbook.Worksheets.Add()];

			SetWorksheet(templateWorksheet, worksheet, index);
			// Hides the columns on this document's sheet, so the shared template stays as it was.
			templateWorksheet.HideColumns(data, worksheet);
			
			// Groups runs of consecutive Auto-height rows: if rows 2, 3, 4 and 7 are Auto, the
			// list ends up with spans (2,4) and (7,7). lastAutoFit is only used when the previous
			// row was Auto, and in that case it already holds that row's span.
			ArrayList autoFits = new ArrayList();
			AutoFit lastAutoFit = null;
			int i = 0;
			// List row i is rendered into output row i, and the i <= 65535 bound stops after 65536
			// rows; the remaining rows are returned at the end.
			for(; i < rows.Length && i <= 65535; i++) {
				rows[i].Render(worksheet, i);
				if(rows[i]._templateRow._heightStyle == ExcelHeightStyle.Auto) {
					if(i > 0 && rows[i - 1]._templateRow._heightStyle == ExcelHeightStyle.Auto)
						lastAutoFit.MaxRow = i;
					else
						autoFits.Add(lastAutoFit = new AutoFit(i, i));
				}
			}
			// Auto-fitting runs only after every row is rendered, so it measures the final cell
			// contents across all used columns.
			int currentMinimumColumn = worksheet.Cells.MinColumn;
			int currentMaximumColumn = worksheet.Cells.MaxColumn;
			foreach(AutoFit autoFit in autoFits) {
				worksheet.AutoFitRow(autoFit.MinRow, autoFit.MaxRow, currentMinimumColumn, currentMaximumColumn);
			}
			
			// Fixed rows take the height from their format tag, Auto rows keep the height that
			// AutoFitRow gave them, and any other row copies the template row's height.
			for(i = 0; i < rows.Length && i <= 65535; i++) {
				switch (rows[i]._templateRow._heightStyle) {
					case ExcelHeightStyle.Fixed:
						worksheet.Cells.SetRowHeight(i, rows[i]._templateRow._height);
						break;
					case ExcelHeightStyle.Auto: //Auto fit
						//			Wait for AutoFit
						break;
					default:
						worksheet.Cells.SetRowHeight(i, rows[i]._templateRow._row.Height > 409 ? 409 : rows[i]._templateRow._row.Height); //409 max height
						break;
				}
			}

			int startRow = 0;
			// Page budget: the paper height from GetPaperHeight divided by 10, less the four page
			// margins and one point. An unlisted paper size makes the paper height 0.
			double availableHeight = Global.GetPaperHeight(worksheet) / 10 - worksheet.PageSetup.TopMargin - worksheet.PageSetup.BottomMargin - worksheet.PageSetup.HeaderMargin - worksheet.PageSetup.FooterMargin - _pointTomm;
			double rowsHeight = 0;
			
			// Accumulates row heights, each taken as its height in points less one and multiplied
			// by _pointTomm. Only startPage, startRow and the running total change here; no break
			// is written to the sheet.
			for(i = 0; i < rows.Length && i <= 65535; i++) {
				double currentHeight = (worksheet.Cells.GetRowHeight(i) - 1) * _pointTomm;
				if(rowsHeight + currentHeight > availableHeight) {
					// When row i overflows, this walks back toward startRow for the latest j where
					// a page may start: between two rows with no table style, right after a
					// footer, or at a header that does not follow a header. The new page then
					// holds rows j to i, so their heights become the running total. If no j
					// qualifies, startRow and the total stay as they were.
					for(int j = i; j > startRow; j--) {
						if( (rows[j - 1]._templateRow._tableStyle == ExcelTableStyle.None && rows[j]._templateRow._tableStyle == ExcelTableStyle.None) || 
							(rows[j - 1]._templateRow._tableStyle == ExcelTableStyle.Footer && rows[j]._templateRow._tableStyle != ExcelTableStyle.Footer) ||
							(rows[j - 1]._templateRow._tableStyle != ExcelTableStyle.Header && rows[j]._templateRow._tableStyle == ExcelTableStyle.Header)) {
							startPage = startPage + 1;
							startRow = j;
							currentHeight = 0;
							for(int k = j; k <= i; k++)
								currentHeight = currentHeight + (worksheet.Cells.GetRowHeight(k) - 1) * _pointTomm; 
							rowsHeight = currentHeight;
							break;
						}
					}
				}
				else
					rowsHeight = rowsHeight + currentHeight;
			}	
			// Everything past the first 65536 rows goes back to the constructor, and an empty
			// array ends its loop.
			return rows.Skip(65536).ToArray();
		}

		/// <summary>
		/// Depth-first walk. A range adds each of its rows unless MustBeHidden is true for the
		/// current node. A child element selects nodes with its expression relative to that node
		/// and recurses once per match, so rows come out in template order, repeated for each
		/// matched node. A child element that matches nothing adds no rows.
		/// </summary>
		private DocumentRow[] GetDocumentRows(TemplateElement templateElement, XPathNavigator data) {
			ArrayList result = new ArrayList();

			foreach(object item in templateElement._children) {
				if(item is TemplateRange) {
					TemplateRow[] rows = ((TemplateRange) item)._rows;
					for(int index = 0; index < rows.Length; index++) {
						if(!rows[index].MustBeHidden(data))
							result.Add(new DocumentRow(rows[index], data));
					}
				}
				if(item is TemplateElement) {
					TemplateElement templateChildElement = (TemplateElement) item;
					XPathNodeIterator dataIterator = data.Select(templateChildElement._expression);
					if(dataIterator != null)
						while(dataIterator.MoveNext())
							result.AddRange(GetDocumentRows(templateChildElement, dataIterator.Current.Clone()));
				}
			}
			return (DocumentRow[]) result.ToArray(typeof(DocumentRow));
		}
	}
}
