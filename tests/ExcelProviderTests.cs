/*
 * Tests ExcelProvider against templates built in memory with the Aspose.Cells classes. Each
 * template sheet carries markup such as "<order>" and "</order>" in its last column around rows of
 * text with bracketed XPath such as "[@id]". Each test runs Transform on an XML string and
 * compares the output's cells, styles, merges, widths, heights and sheet names. Fill, Template,
 * Xml and Transform build the inputs, while Column reads the results and SetBold changes a cell's
 * style. Most tests use a fresh provider; two reuse one template for two documents.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Aspose.Cells;
using Xunit;

namespace ObleDor.Data.Squeezer.Provider.Excel.Tests
{
	public class ExcelProviderTests
	{
		/// <summary>
		/// Fills a template sheet from rows of cells, of which null ones stay empty. The last
		/// column is the markup column and the one before it the format column.
		/// </summary>
		private static Worksheet Fill(Worksheet worksheet, string name, params string[][] rows) {
			worksheet.Name = name;
			// Rows may differ in length, and a null entry is skipped, so that cell holds no value
			// and does not count toward MaxRow or MaxColumn.
			for(int row = 0; row < rows.Length; row++)
				for(int column = 0; column < rows[row].Length; column++)
					if(rows[row][column] != null)
						worksheet.Cells[row, column].PutValue(rows[row][column]);
			return worksheet;
		}

		/// <summary>
		/// The first sheet is named Order, which is the name the tests expect on the output sheet.
		/// </summary>
		private static Workbook Template(params string[][] rows) {
			Workbook workbook = new Workbook();
			Fill(workbook.Worksheets[0], "Order", rows);
			return workbook;
		}

		private static XmlDocument Xml(string text) {
			XmlDocument document = new XmlDocument();
			document.LoadXml(text);
			return document;
		}

		private static Workbook Transform(Workbook template, string data) {
			ExcelProvider provider = new ExcelProvider();
			// OpenTemplate takes a Workbook here; other tests pass a file path or the file's
			// bytes.
			provider.OpenTemplate(template);
			return provider.Transform(Xml(data));
		}

		private static string[] Column(Worksheet worksheet, int column) {
			// Takes MaxRow + 1 entries, one for each row from 0, so a row without text in the
			// column shows as null. A sheet with no used cells has MaxRow -1 and gives an empty
			// array.
			string[] texts = new string[worksheet.Cells.MaxRow + 1];
			for(int row = 0; row < texts.Length; row++)
				texts[row] = worksheet.Cells[row, column].StringValue;
			return texts;
		}

		private static void SetBold(Cell cell) {
			// GetStyle returns a copy, so the change takes effect only through SetStyle.
			Style style = cell.GetStyle();
			style.Font.IsBold = true;
			cell.SetStyle(style);
		}

		/// <summary>
		/// Saving to a temporary file sends the template through the .xls writer and reader before
		/// the provider sees it. The second OpenTemplate replaces the first. The file is deleted
		/// before the second Transform, so that output can come only from the bytes already passed.
		/// The markup rows give no output rows, so template row 1 becomes row 0, and its bold style
		/// and merge over columns 0 to 1 must move with it.
		/// </summary>
		[Fact]
		public void OpenTemplateReadsAFileOrItsBytes() {
			Workbook template = Template(
				new[] { null, null, null, "<order>" },
				new[] { "Order [@id]", null, null, null },
				new[] { null, null, null, "</order>" });
			SetBold(template.Worksheets[0].Cells[1, 0]);
			template.Worksheets[0].Cells.Merge(1, 0, 1, 2);
			string file = Path.GetTempFileName();
			template.Save(file);
			ExcelProvider provider = new ExcelProvider();
			provider.OpenTemplate(file);
			Assert.Equal("Order 7", provider.Transform(Xml("<order id='7'/>")).Worksheets[0].Cells[0, 0].StringValue);
			provider.OpenTemplate(File.ReadAllBytes(file));
			File.Delete(file);
			Worksheet sheet = provider.Transform(Xml("<order id='8'/>")).Worksheets[0];
			Assert.Equal(new[] { "Order", "Order 8" }, new[] { sheet.Name, sheet.Cells[0, 0].StringValue });
			Assert.True(sheet.Cells[0, 0].GetStyle().Font.IsBold);
			Assert.Equal(1, ((CellArea) Assert.Single(sheet.Cells.MergedCells)).EndColumn);
		}

		/// <summary>
		/// Trace: the first item, A, repeats the part block for p1 and p2, and the second item, B,
		/// has no parts. Column 0 is then Order 7, A, - p1, - p2, B and the total, where
		/// sum(item/price) is 2 + 3 = 5 and count(item[price]) is 2. The bold, yellow "[name]" row
		/// lands at output row 4 for B. Row 2 ("- p1") must stay plain. The Lines sheet has only
		/// three columns, so its markup sits in column 2.
		/// </summary>
		[Fact]
		public void TransformRepeatsElementsPerNodeAndCopiesTheLayout() {
			Workbook template = Template(
				new[] { null, null, null, "<order>" },
				new[] { "Order [@id]", null, "[header]", null },
				new[] { null, null, null, "<item>" },
				new[] { "[name]", "[price] EUR", null, null },
				new[] { null, null, null, "<part>" },
				new[] { "- [.]", null, null, null },
				new[] { null, null, null, "</part>" },
				new[] { null, null, null, "</item>" },
				new[] { "Total: [sum(item/price)] EUR for [count(item[price])] items", null, null, null },
				new[] { null, null, null, "</order>" });
			Cells cells = template.Worksheets[0].Cells;
			cells.Merge(1, 0, 1, 2);
			cells.SetColumnWidth(1, 20);
			SetBold(cells[3, 0]);
			cells.Rows[3].Style.ForegroundColor = Color.Yellow;
			Fill(template.Worksheets[template.Worksheets.Add()], "Lines",
				new[] { null, null, "<order>" },
				new[] { "[count(item)] items", null, null },
				new[] { null, null, "</order>" });

			Workbook document = Transform(template, "<order id='7'><item><name>A</name><price>2</price><part>p1</part><part>p2</part></item><item><name>B</name><price>3</price></item></order>");
			Worksheet sheet = document.Worksheets[0];
			Assert.Equal(new[] { "Order 7", "A", "- p1", "- p2", "B", "Total: 5 EUR for 2 items" }, Column(sheet, 0));
			Assert.Equal(new[] { "2 EUR", "3 EUR" }, new[] { sheet.Cells[1, 1].StringValue, sheet.Cells[4, 1].StringValue });
			Assert.True(sheet.Cells[4, 0].GetStyle().Font.IsBold);
			Assert.False(sheet.Cells[2, 0].GetStyle().Font.IsBold);
			Assert.Equal(Color.Yellow, sheet.Cells.Rows[4].Style.ForegroundColor);
			CellArea area = (CellArea) Assert.Single(sheet.Cells.MergedCells);
			Assert.Equal(new[] { 0, 0, 0, 1 }, new[] { area.StartRow, area.StartColumn, area.EndRow, area.EndColumn });
			Assert.Equal(20, sheet.Cells.GetColumnWidth(1));
			Assert.Equal(new[] { "Lines", "2 items" }, new[] { document.Worksheets[1].Name, document.Worksheets[1].Cells[0, 0].StringValue });
		}

		[Fact]
		public void MarkupColumnShowAndHideLeaveRowsOut() {
			Workbook template = Template(
				new[] { null, null, null, "<order>" },
				new[] { "Note", null, null, "show(note)" },
				new[] { "Due", null, null, "show(due)" },
				new[] { "Open", null, null, "hide(paid)" },
				new[] { "Sum", null, null, null },
				new[] { null, null, null, "</order>" });
			// Note stays because note is present. Due is dropped because due is absent. Open is
			// dropped because hide(paid) matches paid. Sum has no condition and always stays.
			Assert.Equal(new[] { "Note", "Sum" }, Column(Transform(template, "<order><note/><paid/></order>").Worksheets[0], 0));
		}

		/// <summary>
		/// Here show and hide sit in the row that holds "&lt;order&gt;" and are expected to act on
		/// whole columns. The first document has secret but no price, so column 0 is hidden by hide
		/// and column 1 by show, and both widths read 0. The second has price but no secret, so
		/// neither column is 0 wide. Both documents come from one provider, so hiding for one must
		/// not carry over to the next.
		/// </summary>
		[Fact]
		public void RootRowShowAndHideHideColumnsOfEachDocumentOnly() {
			Workbook template = Template(
				new[] { "hide(secret)", "show(price)", null, "<order>" },
				new[] { "Name", "Price", null, null },
				new[] { null, null, null, "</order>" });
			ExcelProvider provider = new ExcelProvider();
			provider.OpenTemplate(template);
			Cells hidden = provider.Transform(Xml("<order><secret/></order>")).Worksheets[0].Cells;
			Cells shown = provider.Transform(Xml("<order><price/></order>")).Worksheets[0].Cells;
			Assert.Equal(new double[] { 0, 0 }, new[] { hidden.GetColumnWidth(0), hidden.GetColumnWidth(1) });
			Assert.DoesNotContain(0, new[] { shown.GetColumnWidth(0), shown.GetColumnWidth(1) });
		}

		/// <summary>
		/// Expected heights: row 0 is "[height=auto]" over 50 wrapped characters in a column 10
		/// wide, so it must reach at least four times the template's standard row height and at
		/// most 409. Row 1 gets 30 from its format entry. Row 2's 500 is capped at 409, the .xls
		/// row limit. Row 3 keeps its template height of 20.
		/// </summary>
		[Fact]
		public void FormatColumnSetsRowHeights() {
			Workbook template = Template(
				new[] { null, null, null, "<order>" },
				new[] { "[text]", null, "[height=auto]", null },
				new[] { "Fixed", null, "[header; height=30]", null },
				new[] { "Tall", null, null, null },
				new[] { "Copied", null, null, null },
				new[] { null, null, null, "</order>" });
			Cells cells = template.Worksheets[0].Cells;
			Style wrapped = cells[1, 0].GetStyle();
			wrapped.IsTextWrapped = true;
			cells[1, 0].SetStyle(wrapped);
			cells.SetColumnWidth(0, 10);
			cells.SetRowHeight(3, 500);
			cells.SetRowHeight(4, 20);
			Cells document = Transform(template, "<order><text>" + new string('x', 50) + "</text></order>").Worksheets[0].Cells;
			Assert.InRange(document.GetRowHeight(0), 4 * cells.GetRowHeight(1), 409);
			Assert.Equal(new double[] { 30, 409, 20 }, new[] { document.GetRowHeight(1), document.GetRowHeight(2), document.GetRowHeight(3) });
		}

		/// <summary>
		/// 65540 data rows fill rows 0 to 65535 of the first sheet, which is the .xls limit. The
		/// remaining 4 go on a second sheet, and both sheets take numbered names derived from
		/// Order.
		/// </summary>
		[Fact]
		public void RowsPast65536GoOnNumberedSheets() {
			Workbook template = Template(
				new[] { null, null, null, "<rows>" },
				new[] { null, null, null, "<r>" },
				new[] { "[.]", null, null, null },
				new[] { null, null, null, "</r>" },
				new[] { null, null, null, "</rows>" });
			StringBuilder data = new StringBuilder("<rows>");
			for(int row = 0; row < 65540; row++)
				data.Append("<r>").Append(row).Append("</r>");
			Workbook document = Transform(template, data.Append("</rows>").ToString());
			Assert.Equal(new[] { "Order_1", "Order_2" }, new[] { document.Worksheets[0].Name, document.Worksheets[1].Name });
			Assert.Equal(Enumerable.Range(0, 65536).Select(row => row.ToString()), Column(document.Worksheets[0], 0));
			Assert.Equal(new[] { "65536", "65537", "65538", "65539" }, Column(document.Worksheets[1], 0));
		}

		/// <summary>
		/// After CloseTemplate the provider is expected to fail with exactly
		/// NullReferenceException, since Assert.Throws does not accept a subclass.
		/// </summary>
		[Fact]
		public void CloseTemplateDropsTheTemplate() {
			ExcelProvider provider = new ExcelProvider();
			Assert.Equal("xls", provider.DocumentType);
			provider.OpenTemplate(Template(new[] { null, null, null, "<order>" }, new[] { "x", null, null, null }, new[] { null, null, null, "</order>" }));
			provider.CloseTemplate();
			Assert.Throws<NullReferenceException>(() => provider.Transform(Xml("<order/>")));
		}

		[Fact]
		public void ASheetWithoutMarkupIsLeftOut() {
			// The Notes sheet has no markup column, so only the Order sheet is expected in the
			// output.
			Workbook template = Template(new[] { null, null, null, "<order>" }, new[] { "x", null, null, null }, new[] { null, null, null, "</order>" });
			Fill(template.Worksheets[template.Worksheets.Add()], "Notes", new[] { "plain text" });
			Assert.Equal("Order", ((Worksheet) Assert.Single(Transform(template, "<order/>").Worksheets)).Name);
		}

		/// <summary>
		/// Assert.Throws&lt;Exception&gt; passes only for an exception of exactly the base type.
		/// The message must quote the show expression that failed.
		/// </summary>
		[Fact]
		public void ABadShowXPathThrowsWithItsText() {
			Workbook template = Template(
				new[] { null, null, null, "<order>" },
				new[] { "Note", null, null, "show(count(note))" },
				new[] { null, null, null, "</order>" });
			Assert.Contains("count(note)", Assert.Throws<Exception>(() => Transform(template, "<order/>")).Message);
		}
	}
}
