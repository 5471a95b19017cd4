// Stand-in for Aspose.Cells over NPOI, written from the calls that this project makes: it keeps a
// workbook in memory, and NPOI reads and writes it as an .xls file (see Xls.cs). It is not the
// paid component and has no licensed mode: License.SetLicense accepts no licence.
// Kept in memory only, as NPOI does not write them here: Style.Name, and any colour that the
// .xls palette lacks (the nearest palette colour is saved). Cell values are kept as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Aspose.Cells
{
	public class Workbook
	{
		public WorksheetCollection Worksheets = new WorksheetCollection();
		public WorkbookSettings Settings = new WorkbookSettings();

		/// <summary>
		/// A new workbook holds one empty sheet.
		/// </summary>
		public Workbook() {
			Worksheets.Add();
		}

		/// <summary>
		/// Reads an .xls file.
		/// </summary>
		public Workbook(Stream stream) {
			Xls.Load(this, stream);
		}

		public void Save(string fileName) {
			using(FileStream stream = File.Create(fileName))
				Xls.Save(this, stream);
		}
	}

	public class WorkbookSettings
	{
		public bool IsHScrollBarVisible = true;
		public bool IsVScrollBarVisible = true;
	}

	public class WorksheetCollection : IEnumerable
	{
		internal List<Worksheet> _worksheets = new List<Worksheet>();

		public Worksheet this[int index] {
			get { return _worksheets[index]; }
		}

		/// <summary>
		/// Appends an empty sheet named "Sheet&lt;n&gt;" and returns its index.
		/// </summary>
		public int Add() {
			_worksheets.Add(new Worksheet(this, "Sheet" + (_worksheets.Count + 1)));
			return _worksheets.Count - 1;
		}

		public IEnumerator GetEnumerator() {
			return _worksheets.GetEnumerator();
		}
	}

	public class Worksheet
	{
		private WorksheetCollection _owner;
		public string Name;
		public Cells Cells;
		public PageSetup PageSetup = new PageSetup();
		public AutoFilter AutoFilter = new AutoFilter();

		internal Worksheet(WorksheetCollection owner, string name) {
			_owner = owner;
			Name = name;
			Cells = new Cells(this);
		}

		/// <summary>
		/// The sheet's position in its workbook.
		/// </summary>
		public int Index {
			get { return _owner._worksheets.IndexOf(this); }
		}

		/// <summary>
		/// Sets each row's height from the text of its cells in the given columns: every line
		/// break, and every column width of wrapped text, adds a line, whose height follows the
		/// font size. A row without text gets the standard height.
		/// </summary>
		public void AutoFitRow(int startRow, int endRow, int startColumn, int endColumn) {
			for(int row = startRow; row <= endRow; row++) {
				double height = 0;
				for(int column = startColumn; column <= endColumn; column++) {
					Cell cell = Cells[row, column];
					double width = Cells.GetColumnWidth(column);
					if(cell.StringValue == null || width == 0)
						continue;
					Style style = cell._style ?? new Style();
					double lines = 0;
					foreach(string line in cell.StringValue.Split('\n'))
						lines += style.IsTextWrapped ? Math.Max(1, Math.Ceiling(line.Length * style.Font.Size / 10 / width)) : 1;
					height = Math.Max(height, lines * style.Font.Size * 1.275);
				}
				Cells.SetRowHeight(row, height == 0 ? Cells._standardHeight : Math.Min(height, 409));
			}
		}
	}

	public class AutoFilter
	{
		/// <summary>
		/// The filtered area, such as "A1:C1", or null.
		/// </summary>
		public string Range;
	}

	public enum PageOrientationType { Portrait, Landscape }

	/// <summary>
	/// Paper size codes as in .xls; other codes are kept as they are.
	/// </summary>
	public enum PaperSizeType { PaperA3 = 8, PaperA4 = 9 }

	public enum PrintOrderType { DownThenOver, OverThenDown }

	public enum PrintCommentsType { PrintNoComments, PrintInPlace, PrintSheetEnd }

	/// <summary>
	/// In the order of the .xls print setup.
	/// </summary>
	public enum PrintErrorsType { PrintErrorsDisplayed, PrintErrorsBlank, PrintErrorsDash, PrintErrorsNA }

	/// <summary>
	/// Margins are in centimetres; a header or footer section is 0 (left), 1 (centre) or 2 (right).
	/// </summary>
	public class PageSetup
	{
		internal string[] _headers = new string[3];
		internal string[] _footers = new string[3];
		public bool BlackAndWhite;
		public bool CenterHorizontally;
		public bool CenterVertically;
		public int FitToPagesTall = 1;
		public int FitToPagesWide = 1;
		public int Zoom = 100;
		public PageOrientationType Orientation;
		public PaperSizeType PaperSize = PaperSizeType.PaperA4;
		public PrintOrderType Order;
		public double TopMargin = 2.5;
		public double BottomMargin = 2.5;
		public double LeftMargin = 2;
		public double RightMargin = 2;
		public double HeaderMargin = 1.3;
		public double FooterMargin = 1.3;
		public bool PrintDraft;
		/// <summary>
		/// 0 numbers the pages automatically.
		/// </summary>
		public int FirstPageNumber;
		public string PrintArea;
		public PrintCommentsType PrintComments;
		public PrintErrorsType PrintErrors;
		public bool PrintGridlines;
		public bool PrintHeadings;
		public string PrintTitleColumns;
		public string PrintTitleRows;

		public string GetHeader(int section) {
			return _headers[section];
		}

		public void SetHeader(int section, string headerScript) {
			_headers[section] = headerScript;
		}

		public string GetFooter(int section) {
			return _footers[section];
		}

		public void SetFooter(int section, string footerScript) {
			_footers[section] = footerScript;
		}
	}

	/// <summary>
	/// The stand-in has no licensed mode: SetLicense reads no key and accepts no licence, and
	/// what the stand-in does without one is all that it does.
	/// </summary>
	public class License
	{
		public void SetLicense(string licenseName) {
		}
	}
}
