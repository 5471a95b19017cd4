/*
 * Reads the layout of one template sheet and answers questions about individual rows. The first
 * used row is the root row. The rightmost column with text in it is the markup column, holding
 * tags and row functions; the column to its left is the format column, and the content runs from
 * the first used column up to two columns left of the markup column. The constructor finds these
 * columns, collects column show() and hide() functions from the root row, and then builds the
 * element tree from the root row's opening tag. Document uses the tree to produce rows, and calls
 * HideColumns on each output sheet.
 */
using System;
using System.Collections;
using System.Xml;
using Aspose.Cells;

namespace ObleDor.Data.Squeezer.Provider.Excel
{
	public class TemplateWorksheet
	{
		internal Template _ownerTemplate;
		internal Worksheet _worksheet;
		internal TemplateElement _rootElement;
		internal int _rootRow;
		internal int _markupColumn;
		internal int _formatColumn;
		internal int _leftColumn;
		internal int _rightColumn;

		/// <summary>
		/// Only text starting with '&lt;' counts as a tag. Surrounding spaces and angle brackets
		/// are stripped, so "&lt; order &gt;" gives "order", "&lt;/order&gt;" gives "/order" and
		/// "&lt;&gt;" gives null.
		/// </summary>
		public string GetMarkupTag(int row) {
			string cellContents = _worksheet.Cells[row, _markupColumn].StringValue;
			if(cellContents == null)
				return null;

			cellContents = cellContents.Trim();
			if(!cellContents.StartsWith("<"))
				return null;

			cellContents = cellContents.TrimStart(' ', '<').TrimEnd(' ', '>');
			if(cellContents.Length == 0)
				return null;

			return cellContents;
		}
		/// <summary>
		/// Returns the trimmed non-tag text in the markup column, such as "show(x)", or null on a
		/// tag row.
		/// </summary>
		public string GetRowFunction(int row) {
			if(GetMarkupTag(row) != null) //Tag Row
				return null;
			
			string cellContents = _worksheet.Cells[row, _markupColumn].StringValue;

			return cellContents == null ? null : cellContents.Trim();
		}

		/// <summary>
		/// Strips spaces and square brackets from both ends without requiring them, so "[header;
		/// height=20]" gives "header; height=20".
		/// </summary>
		public string GetFormatTag(int row) {
			string cellContents = _worksheet.Cells[row, _formatColumn].StringValue;
			if(cellContents == null)
				return null;
			cellContents = cellContents.TrimStart(' ', '[').TrimEnd(' ', ']');
			if(cellContents.Length == 0)
				return null;

			return cellContents;
		}

		/// <summary>
		/// Counts are inclusive: rows 4 to 6 over content columns 0 to 3 give a range 3 rows high
		/// and 4 columns wide.
		/// </summary>
		public Range GetRange(int startRow, int endRow) {
			return _worksheet.Cells.CreateRange(startRow, _leftColumn, endRow - startRow + 1, _rightColumn - _leftColumn + 1);
		}
		
		#region -- Column Functions --

		/// <summary>
		/// Each of these four classes pairs a column or row index with the XPath taken from its
		/// show() or hide() call.
		/// </summary>
		private class ShowColumnFunction {
			public int Column;
			public string XPath;
			public ShowColumnFunction(int column, string xPath) {
				Column = column;
				XPath = xPath;
			}
		}

		private class HideColumnFunction {
			public int Column;
			public string XPath;
			public HideColumnFunction(int column, string xPath) {
				Column = column;
				XPath = xPath;
			}
		}

		private class ShowRowFunction {
			public int Row;
			public string XPath;
			public ShowRowFunction(int row, string xPath) {
				Row = row;
				XPath = xPath;
			}
		}

		private class HideRowFunction {
			public int Row;
			public string XPath;
			public HideRowFunction(int row, string xPath) {
				Row = row;
				XPath = xPath;
			}
		}

		private ArrayList _ShowColumnFunctions = new ArrayList();
		private ArrayList _HideColumnFunctions = new ArrayList();

		private ArrayList _ShowRowFunctions = new ArrayList();
		private ArrayList _HideRowFunctions = new ArrayList();

		/// <summary>
		/// Evaluated against the whole document root, not against any repeated element. A column
		/// whose show() path selects nothing is hidden, and a column whose hide() path selects a
		/// node is hidden. The columns are hidden on the document worksheet dst.
		/// </summary>
		internal void HideColumns(XmlElement data, Worksheet dst) {
			foreach(ShowColumnFunction showColumnFunction in _ShowColumnFunctions) {
				if(data.SelectSingleNode(showColumnFunction.XPath) == null)
					dst.Cells.HideColumn(showColumnFunction.Column);
			}
			foreach(HideColumnFunction hideColumnFunction in _HideColumnFunctions) {
				if(data.SelectSingleNode(hideColumnFunction.XPath) != null)
					dst.Cells.HideColumn(hideColumnFunction.Column);
			}
		}

		/// <summary>
		/// The root row's content cells hold column functions and are not output, since the root
		/// element's ranges begin on the row below it. For example, "show(a); hide(b)" in column 2
		/// records a show path "a" and a hide path "b" for column 2.
		/// </summary>
		private void SetColumnFunctions() {
			for(int checkColumn = _leftColumn; checkColumn <= _rightColumn; checkColumn++) {
				string cellContent = _worksheet.Cells[_rootRow, checkColumn].StringValue;
				if(cellContent != null) {
					string[] parts = cellContent.Split(";".ToCharArray());
					foreach(string function in parts) {
						if(function.Trim().ToLower().StartsWith("show(")) {
							int indexBraceStart = function.IndexOf("(") + 1;
							int indexBraceLength = function.LastIndexOf(")") - indexBraceStart;
							string xPath = function.Substring(indexBraceStart, indexBraceLength);
							_ShowColumnFunctions.Add(new ShowColumnFunction(checkColumn, xPath));
						} else if (function.Trim().ToLower().StartsWith("hide(")) {
							int indexBraceStart = function.IndexOf("(") + 1;
							int indexBraceLength = function.LastIndexOf(")") - indexBraceStart;
							string xPath = function.Substring(indexBraceStart, indexBraceLength);
							_HideColumnFunctions.Add(new HideColumnFunction(checkColumn, xPath));
						}
					}
				}
			}
		}

		/// <summary>
		/// The row functions collected here are not read anywhere; TemplateRow parses its own
		/// show() and hide() expressions.
		/// </summary>
		private void SetRowFunctions() {
			// Tag rows are skipped, because GetRowFunction returns null for them.
			for(int checkRow = _worksheet.Cells.MinRow; checkRow <= _worksheet.Cells.MaxRow; checkRow++) {
				string rowTag = GetRowFunction(checkRow);
				if(rowTag != null) {
					string[] parts = rowTag.Split(";".ToCharArray());
					foreach(string function in parts) {
						if(function.Trim().ToLower().StartsWith("show(")) {
							int indexBraceStart = function.IndexOf("(") + 1;
							int indexBraceLength = function.LastIndexOf(")") - indexBraceStart;
							string xPath = function.Substring(indexBraceStart, indexBraceLength);
							_ShowRowFunctions.Add(new ShowRowFunction(checkRow, xPath));
						} else if (function.Trim().ToLower().StartsWith("hide(")) {
							int indexBraceStart = function.IndexOf("(") + 1;
							int indexBraceLength = function.LastIndexOf(")") - indexBraceStart;
							string xPath = function.Substring(indexBraceStart, indexBraceLength);
							_HideRowFunctions.Add(new HideRowFunction(checkRow, xPath));
						}
					}
				}

			}
		}

		#endregion
		
		internal TemplateWorksheet(Template ownerTemplate, Worksheet worksheet) {
			_ownerTemplate = ownerTemplate;
			_worksheet = worksheet;
			// Finds the markup column by starting at the last used column and stepping left until
			// the root row has non-blank text; reaching the first used column without text throws.
			// With used columns 0 to 5 and markup in column 5, the format column is 4 and the
			// content spans columns 0 to 3.
			_rootRow = worksheet.Cells.MinRow;
			_markupColumn = worksheet.Cells.MaxColumn;
			string checkCell = worksheet.Cells[_rootRow, _markupColumn].StringValue;
			while(checkCell == null || checkCell.Trim().Length == 0) {
				if(_markupColumn <= worksheet.Cells.MinColumn)
					throw new Exception("Unable to locate markup column. Markup column should have an opening tag in row 1.");
				_markupColumn--;
				checkCell = worksheet.Cells[_rootRow, _markupColumn].StringValue;
			}
			_leftColumn = worksheet.Cells.MinColumn;
			_formatColumn = _markupColumn - 1;
			_rightColumn = _markupColumn - 2;
			SetColumnFunctions();
			SetRowFunctions();
			// _rootRow is passed by reference, so after this call it holds the row of the root
			// element's closing tag.
			_rootElement = new TemplateElement(this, null, ref _rootRow);
		}

	}
}
