/*
 * Builds one tagged block of the template from the markup column. The tag at currentRow becomes
 * _expression, plain rows between tags become TemplateRange children, and nested opening tags
 * become child elements.
 */
using System;
using Aspose.Cells;
using System.Collections;

namespace ObleDor.Data.Squeezer.Provider.Excel
{
	internal class TemplateElement
	{
		internal TemplateWorksheet _ownerWorksheet;
		internal TemplateElement _parent;
		internal string _expression;
		internal ArrayList _children = new ArrayList();

		/// <summary>
		/// Leaves currentRow on the closing tag, so the caller resumes below it. Tags at rows 0
		/// &lt;a&gt;, 3 &lt;b&gt;, 5 &lt;/b&gt; and 7 &lt;/a&gt; give Range(1,2), element b holding
		/// Range(4,4), then Range(6,6). The scan stops only at a tag row, and the name after the
		/// slash is not compared with the opening tag.
		/// </summary>
		internal TemplateElement(TemplateWorksheet ownerWorksheet, TemplateElement parent, ref int currentRow) {
			_ownerWorksheet = ownerWorksheet;
			_parent = parent;
			_expression = ownerWorksheet.GetMarkupTag(currentRow);
			int currentMarkupRow = currentRow + 1;
			string tagName = ownerWorksheet.GetMarkupTag(currentMarkupRow);
			while(true) {
				while(tagName == null) {
					currentMarkupRow++;
					tagName = ownerWorksheet.GetMarkupTag(currentMarkupRow);
				}
				if(currentMarkupRow > currentRow + 1)
					_children.Add(new TemplateRange(this, currentRow + 1, currentMarkupRow - 1));
				currentRow = currentMarkupRow;
				if(tagName.StartsWith("/"))
					return;
				_children.Add(new TemplateElement(ownerWorksheet, this, ref currentRow));
				currentMarkupRow = currentRow + 1;
				tagName = ownerWorksheet.GetMarkupTag(currentMarkupRow);
			}
		}
	}
}
