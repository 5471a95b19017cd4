/*
 * Represents one piece of a template cell's text: either a literal slice of the cell's string or
 * an XPath expression. Render evaluates an expression piece against the current data node and
 * appends the text to the output cell.
 */
using Aspose.Cells;
using System.Xml.XPath;
using System.Text;

namespace ObleDor.Data.Squeezer.Provider.Excel
{
	public class TemplateText
	{
		internal TemplateCell _ownerCell;
		internal int _startIndex;
		internal int _length;
		/// <summary>
		/// null if it is a string
		/// </summary>
		internal string _expression;

		/// <summary>
		/// An empty node-set gives NotFound. A non-empty one gives Found and the concatenated
		/// values of all its nodes. Any other result, such as a number or a boolean, is appended
		/// through ToString and reports None. Text is added after whatever the cell already holds,
		/// so the pieces of one cell join in order, and empty text writes nothing.
		/// </summary>
		internal XmlSearchResult Render(Cell dst, XPathNavigator data) {
			XmlSearchResult retVal = XmlSearchResult.None;
			
			StringBuilder str = new StringBuilder();
			if(_expression == null) {
				str.Append(_ownerCell._cell.StringValue.Substring(_startIndex, _length));
			} else {
				object evaluate = data.Evaluate(_expression);
				if(evaluate == null)
					return XmlSearchResult.None;
				if(evaluate is XPathNodeIterator) {
					XPathNodeIterator iterator = (XPathNodeIterator) evaluate;
					if(iterator.Count == 0)
						return XmlSearchResult.NotFound;
					retVal = XmlSearchResult.Found;
					while(iterator.MoveNext()) {
						if(iterator.Current.Value != null)
						str.Append(iterator.Current.Value);
					}
				}
				else
					str.Append(evaluate.ToString());
			}
			if(str.Length > 0) {
				if(dst.StringValue != null) 
					dst.PutValue(dst.StringValue + str.ToString());
				else
					dst.PutValue(str.ToString());
			}
			return retVal;
		}
		
		internal TemplateText(TemplateCell ownerCell, int startIndex, int length) {
			_ownerCell = ownerCell;
			_startIndex = startIndex;
			_length = length;
		}

		internal TemplateText(TemplateCell ownerCell, string expression) {
			_ownerCell = ownerCell;
			_expression = expression;
		}
	}
}
