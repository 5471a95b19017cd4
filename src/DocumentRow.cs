/*
 * Pairs a template row with the XPath node it is filled from, so the row can be rendered later
 * against that node.
 */
using System.Xml.XPath;
using Aspose.Cells;

namespace ObleDor.Data.Squeezer.Provider.Excel
{
	internal class DocumentRow {
		internal TemplateRow _templateRow;
		internal XPathNavigator _data;
		internal DocumentRow(TemplateRow templateRow, XPathNavigator data) {
			_templateRow = templateRow;
			_data = data;
		}

		internal XmlSearchResult Render(Worksheet dstWorksheet, int dstRowIndex) {
			return _templateRow.Render(dstWorksheet, dstRowIndex, _data);
		}
	}
}
