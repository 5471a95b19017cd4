// Stand-in for Aspose.Cells over NPOI: cell, row and column styles, in memory.
using System;
using System.Drawing;

namespace Aspose.Cells
{
	/// <summary>
	/// Line styles with the codes of .xls; other codes are kept as they are.
	/// </summary>
	public enum CellBorderType { None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair }

	public enum BorderType { TopBorder, BottomBorder, LeftBorder, RightBorder, DiagonalDown, DiagonalUp }

	/// <summary>
	/// Fill patterns with the codes of .xls; other codes are kept as they are.
	/// </summary>
	public enum BackgroundType { None, Solid }

	/// <summary>
	/// General through Distributed are the horizontal codes of .xls.
	/// </summary>
	public enum TextAlignmentType { General, Left, Center, Right, Fill, Justify, CenterAcross, Distributed, Top, Bottom }

	public enum FontUnderlineType { None, Single, Double }

	/// <summary>
	/// Equal styles print the same text, which saving uses to let them share one .xls style.
	/// An empty colour is automatic.
	/// </summary>
	public record Style
	{
		public string Name;
		public Color BackgroundColor;
		public Color ForegroundColor;
		public BackgroundType Pattern;
		public BorderCollection Borders = new BorderCollection();
		public string Custom;
		public bool IsFormulaHidden;
		public bool IsLocked = true;
		public bool IsTextWrapped;
		public int IndentLevel;
		public int Number;
		public int RotationAngle;
		public bool ShrinkToFit;
		public Font Font = new Font();
		public TextAlignmentType HorizontalAlignment;
		public TextAlignmentType VerticalAlignment = TextAlignmentType.Bottom;

		internal Style Copy() {
			return this with { Borders = Borders.Copy(), Font = Font with { } };
		}
	}

	public record Font
	{
		public Color Color;
		public bool IsBold;
		public bool IsItalic;
		public bool IsStrikeout;
		public bool IsSubscript;
		public bool IsSuperscript;
		public string Name = "Arial";
		public double Size = 10;
		public FontUnderlineType Underline;
	}

	public record Border
	{
		public CellBorderType LineStyle;
		public Color Color;
	}

	public class BorderCollection
	{
		private Border[] _borders = Array.ConvertAll(new int[6], index => new Border());

		public Border this[BorderType borderType] {
			get { return _borders[(int) borderType]; }
		}

		internal BorderCollection Copy() {
			return new BorderCollection { _borders = Array.ConvertAll(_borders, border => border with { }) };
		}

		public override string ToString() {
			return string.Join<Border>(", ", _borders);
		}
	}
}
