/*
 * Describes one template row: its table style and height style from the format column, optional
 * show() or hide() XPath conditions from the markup column, and one TemplateCell per content
 * column. GetDocumentRows calls MustBeHidden for each data node, and DocumentRow later calls
 * Render to fill the output row.
 */
using System;
using System.Globalization;
using System.Xml.XPath;
using Aspose.Cells;

namespace ObleDor.Data.Squeezer.Provider.Excel
{
	internal class TemplateRow
	{
		internal TemplateRange _ownerRange;
		internal ExcelHeightStyle _heightStyle;
		internal double _height;
		internal 	ExcelTableStyle _tableStyle ;
		internal Row _row;
		internal TemplateCell[] _cells;
		

		#region -- HideFunctions --

		private XPathExpression _ShowFunctionXPathExpression;
		private string ShowFunctionXPath;
		private XPathExpression _HideFunctionXPathExpression;
		private string HideFunctionXPath;

		/// <summary>
		/// The row is hidden when its show path selects no node or its hide path selects at least
		/// one; with neither path, it is shown. An evaluation error is rethrown, wrapped with the
		/// show path text if there is one, otherwise with the hide path text.
		/// </summary>
		internal bool MustBeHidden(XPathNavigator data) {
			XPathExpression showExpression = ShowFunctionXPathExpression(data);
			XPathExpression hideExpression = HideFunctionXPathExpression(data);
			try {
				return showExpression != null  && data.Select(showExpression).Count == 0
					|| hideExpression != null && data.Select(hideExpression).Count  > 0;
			} catch(Exception e) {
				if(ShowFunctionXPath != null)
					throw new Exception(ShowFunctionXPath + "\r\n", e);
				else
					if(HideFunctionXPath != null)
					throw new Exception(HideFunctionXPath + "\r\n", e);
				else 
					throw;
			}
	}

		/// <summary>
		/// Compiles the path on first use and caches it, so later calls reuse it whatever navigator
		/// they pass. Returns null when the row has no show() condition;
		/// HideFunctionXPathExpression works the same way for hide().
		/// </summary>
		internal XPathExpression ShowFunctionXPathExpression(XPathNavigator data) {
			if(_ShowFunctionXPathExpression == null && ShowFunctionXPath != null)
				_ShowFunctionXPathExpression = data.Compile(ShowFunctionXPath);
			return _ShowFunctionXPathExpression;
		}
		
		internal XPathExpression HideFunctionXPathExpression(XPathNavigator data) {
			if(_HideFunctionXPathExpression == null && HideFunctionXPath != null)
				_HideFunctionXPathExpression = data.Compile(HideFunctionXPath);
			return _HideFunctionXPathExpression;
		}
		

		#endregion

		internal XmlSearchResult Render(Worksheet dstWorksheet, int dstRowIndex, XPathNavigator data) {
			XmlSearchResult result = XmlSearchResult.None;
		
			// Each template cell goes to the same column index in output row dstRowIndex. Results
			// combine as in TemplateCell.Render: the first result is kept unless a later one is
			// Found.
			foreach(TemplateCell cell in _cells) {
				XmlSearchResult current = cell.Render(
					dstWorksheet,
					dstWorksheet.Cells[dstRowIndex, cell._columnIndex],
					data
					);
				if(result == XmlSearchResult.None || current == XmlSearchResult.Found)
					result = current;
			}

			Global.CopyStyle(
				dstWorksheet.Cells.Rows[dstRowIndex].Style, 
				_ownerRange._range.Worksheet.Cells.Rows[_row.Index].Style
				);
			return result;
		}

		internal TemplateRow(TemplateRange ownerRange, int rowIndex) {
			_ownerRange = ownerRange;
			_row = ownerRange._range.Worksheet.Cells.Rows[rowIndex];
			
			string rowMarkup = ownerRange._ownerElement._ownerWorksheet.GetFormatTag(rowIndex);
			if(rowMarkup != null) {
				// Tags are separated by semicolons and compared in lower case, and a later tag
				// overrides an earlier one. "Repeated head" and "repeated foot" both map to
				// Entity. For example, "entity; height=20" gives Entity with a Fixed height of 20,
				// and "height=auto" gives Auto.
				foreach(string tag in rowMarkup.Split(';')) {
					switch(tag.Trim().ToLower()) {
						case "header":
							_tableStyle = ExcelTableStyle.Header;
							continue;
						case "footer":
							_tableStyle = ExcelTableStyle.Footer;
							continue;
						case "entity":
							_tableStyle = ExcelTableStyle.Entity;
							continue;
						case "delimiter":
							_tableStyle = ExcelTableStyle.Delimiter;
							continue;
						case "repeated head":
							_tableStyle = ExcelTableStyle.Entity;
							continue;
						case "repeated foot":
							_tableStyle = ExcelTableStyle.Entity;
							continue;
						default:
							// Splits only at the first '='; a tag without '=', or with a key other
							// than height, is skipped. Inside the nested switch, continue moves on
							// to the next tag, while break falls through to the Fixed assignment.
							// The value is parsed with the invariant culture, so "12.5" needs a
							// dot and a non-number throws.
							string[] option = tag.ToLower().Split(new char[] { '=' }, 2);
							if(option.Length == 1)
								continue;
							switch(option[0].Trim()) {
								case "height":
									if(option[1].Trim() == "auto") {
										_heightStyle = ExcelHeightStyle.Auto;
										continue;
									}
									break;
								default:
									continue;
							}
							_heightStyle = ExcelHeightStyle.Fixed;
							_height = double.Parse(option[1].Trim(), CultureInfo.InvariantCulture);
							break;
					}
				}
			}
			string functionMarkup = ownerRange._ownerElement._ownerWorksheet.GetRowFunction(rowIndex);
			if(functionMarkup != null) {
				string[] parts = functionMarkup.Split(";".ToCharArray());
				foreach(string function in parts) {
				// The path is the text between the first '(' and the last ')', so "show(a/b[c])"
				// gives "a/b[c]". A later show() or hide() in the same cell replaces an earlier
				// one.
				if(function.Trim().ToLower().StartsWith("show(")) {
						int indexBraceStart = function.IndexOf("(") + 1;
						int indexBraceLength = function.LastIndexOf(")") - indexBraceStart;
						ShowFunctionXPath = function.Substring(indexBraceStart, indexBraceLength);
					} else if (function.Trim().ToLower().StartsWith("hide(")) {
						int indexBraceStart = function.IndexOf("(") + 1;
						int indexBraceLength = function.LastIndexOf(")") - indexBraceStart;
						HideFunctionXPath = function.Substring(indexBraceStart, indexBraceLength);
					}
				}
			}


			// One cell for each content column, from _leftColumn to _rightColumn inclusive.
			_cells = new TemplateCell[ownerRange._ownerElement._ownerWorksheet._rightColumn - ownerRange._ownerElement._ownerWorksheet._leftColumn + 1];
			
			for(int index = 0; index < _cells.Length; index++) {
				_cells[index] = new TemplateCell(
					this,
					ownerRange._ownerElement._ownerWorksheet._leftColumn + index
					);
			}
		}
	}
}
