/*
 * Parses one template cell into literal pieces, bracketed expression pieces and its merge span,
 * and renders those pieces into an output cell. The constructor reads the template cell once.
 * Render is called once per output row and appends each piece's text in order.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Aspose.Cells;

namespace ObleDor.Data.Squeezer.Provider.Excel
{
	internal class TemplateCell
	{
		internal int _columnSpan = 1;
		internal int _rowSpan = 1;

		internal TemplateRow _ownerRow;
		internal int _columnIndex;
		internal Cell _cell;
		internal TemplateText[] _texts;

		/// <summary>
		/// Matches a span whose brackets balance, so "[a] x [b]" gives two spans and
		/// "[item[1]/name]" one.
		/// </summary>
		static Regex _expressionRegex = new Regex(@"\[(?>[^\[\]]+|\[(?<open>)|\](?<-open>))*(?(open)(?!))\]", RegexOptions.Compiled);

		/// <summary>
		/// The cell's result is the first piece's result, replaced by any later Found: [None,
		/// NotFound, Found] ends as Found, while [NotFound, None] stays NotFound.
		/// </summary>
		public XmlSearchResult Render(Worksheet dstWorksheet, Cell dst, XPathNavigator data) {
			XmlSearchResult result = XmlSearchResult.None;
			
			if(_texts != null) {
				foreach(TemplateText text in _texts) {
					XmlSearchResult current = text.Render(dst, data);
					if(result == XmlSearchResult.None || current == XmlSearchResult.Found)
						result = current;
				}
			}
			if(_rowSpan > 1 || _columnSpan > 1)
				dstWorksheet.Cells.Merge(dst.Row, dst.Column, _rowSpan, _columnSpan);
			
			dst.SetStyle(Global.CopyStyle(dst.GetStyle(), _cell.GetStyle()));
			return result;
		}


		public TemplateCell(TemplateRow ownerRow, int columnIndex) {
			_ownerRow = ownerRow;
			_columnIndex = columnIndex;
			_cell = ownerRow._ownerRange._range.Worksheet.Cells[ownerRow._row.Index, columnIndex];
			// Splits the text around bracket spans: "Total: [sum(x)] EUR" becomes the literal
			// "Total: ", the expression "sum(x)" with its brackets stripped, and the literal "
			// EUR". A cell with no text keeps _texts null.
			if(_cell.StringValue != null && _cell.StringValue.Length > 0) {
				ArrayList texts = new ArrayList();
				int lastPosition = 0;
				Match m = _expressionRegex.Match(_cell.StringValue);
				while(m.Success) {
					if(m.Index > lastPosition)
						texts.Add(new TemplateText(this, lastPosition, m.Index - lastPosition));
					texts.Add(new TemplateText(this, m.Value.Substring(1, m.Value.Length - 2)));
					lastPosition = m.Index + m.Length;
					m = m.NextMatch();
				}
				if(lastPosition < _cell.StringValue.Length)
					texts.Add(new TemplateText(this, lastPosition, _cell.StringValue.Length - lastPosition));
				
				_texts = (TemplateText[]) texts.ToArray(typeof(TemplateText));
			}
			
			// Only a merged area whose top-left corner is this cell sets the spans; the other
			// cells inside that area keep a span of 1 by 1.
			foreach(CellArea templateCellArea in ownerRow._ownerRange._range.Worksheet.Cells.MergedCells) {
				if(templateCellArea.StartColumn == _cell.Column && templateCellArea.StartRow == _cell.Row) {
					_columnSpan = templateCellArea.EndColumn - templateCellArea.StartColumn + 1;
					_rowSpan = templateCellArea.EndRow - templateCellArea.StartRow + 1;
				}
			}
		}
	}
}
