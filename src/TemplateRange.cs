/*
 * Holds the template rows from startRow to endRow inclusive, each turned into a TemplateRow;
 * _range covers those rows across the content columns, and the rows read their cells through it.
 */
using System;
using Aspose.Cells;

namespace ObleDor.Data.Squeezer.Provider.Excel
{
	internal class TemplateRange {
		internal TemplateElement _ownerElement;
		internal Range _range;
		internal TemplateRow[] _rows;

		internal TemplateRange(TemplateElement ownerElement, int startRow, int endRow) {
			_ownerElement = ownerElement;
			_range = ownerElement._ownerWorksheet.GetRange(startRow, endRow);
			_rows = new TemplateRow[endRow - startRow + 1];
			for(int contentRow = 0; contentRow + startRow <= endRow; contentRow++) {
				_rows[contentRow] = new TemplateRow(this, contentRow + startRow);
			}
		}
	}
}
