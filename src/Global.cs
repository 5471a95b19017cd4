/*
 * Holds shared helpers: a small table of paper sizes used for page-height estimates, and routines
 * that copy style, border and font settings from template cells, rows and columns onto output
 * ones. The class is abstract, has a protected constructor, and has only static members and a
 * nested type.
 */
using System.Collections;
using Aspose.Cells;

namespace ObleDor.Data.Squeezer.Provider.Excel {
	 abstract class Global {

		#region -- CreatePaperSizes --
		/// <summary>
		/// Whichever argument is larger becomes _height, so _height is always the long side:
		/// Size(210, 297, false) stores 297 as the height and 210 as the width.
		/// </summary>
		internal class Size {
			internal double _height;
			internal double _width;
			internal bool _isInch;
			internal Size(double height, double width, bool isInch) {
				if (height > width) {
					_height = height;
					_width = width;
				} else {
					_height = width;
					_width = height;
				}
				_isInch = isInch;
			}
		}
		
		private static SortedList _paperSizes = CreatePaperSizes();

		/// <summary>
		/// Only A4 and A3 are listed, in millimetres with the long side first; any other paper size
		/// is absent from the table.
		/// </summary>
		private static SortedList CreatePaperSizes() {
			SortedList retVal = new SortedList();
			retVal.Add(PaperSizeType.PaperA4, new Size(297, 210, false));
			retVal.Add(PaperSizeType.PaperA3, new Size(420, 297, false));
			return retVal;
		}

		#endregion
		#region -- GetPaperHeight --
		internal static double GetPaperHeight(Worksheet worksheet) {
			// SortedList returns null for a missing key, so an unlisted paper size yields 0.
			// Portrait takes the long side and any other orientation the short one, so A4
			// landscape gives 210.
			Size size = (Size) _paperSizes[worksheet.PageSetup.PaperSize];
			if(size == null)
				return 0;
			
			double retVal = worksheet.PageSetup.Orientation == PageOrientationType.Portrait ? size._height : size._width;
			if(size._isInch)
				retVal *= 2.54;
			return retVal;
		}
		#endregion
		#region -- SetFont --
		
		private static void SetFont(Font dst, Font src) {
			dst.Color = src.Color;
			dst.IsBold = src.IsBold;
			dst.IsItalic = src.IsItalic;
			dst.IsStrikeout = src.IsStrikeout;
			dst.IsSubscript = src.IsSubscript;
			dst.IsSuperscript = src.IsSuperscript;
			dst.Name = src.Name;
			dst.Size = src.Size;
			dst.Underline = src.Underline;
		}

		#endregion
		#region -- CopyBorder --
		/// <summary>
		/// The colour is copied only for a visible line, so a None border leaves the destination's
		/// colour as it was.
		/// </summary>
		private static void CopyBorder(Border dst, Border src) {
			dst.LineStyle = src.LineStyle;
			if(src.LineStyle != CellBorderType.None)
				dst.Color = src.Color;
		}

		#endregion
		#region -- CopyStyle --
		/// <summary>
		/// Returns dst after filling it, so a caller can pass the result straight to SetStyle.
		/// </summary>
		internal static Style CopyStyle(Style dst, Style src) {
			dst.Name = src.Name;

			dst.BackgroundColor = src.BackgroundColor;
			dst.ForegroundColor = src.ForegroundColor;
			dst.Pattern = src.Pattern;

			CopyBorder(dst.Borders[BorderType.BottomBorder], src.Borders[BorderType.BottomBorder]);
			CopyBorder(dst.Borders[BorderType.LeftBorder], src.Borders[BorderType.LeftBorder]);
			CopyBorder(dst.Borders[BorderType.RightBorder], src.Borders[BorderType.RightBorder]);
			CopyBorder(dst.Borders[BorderType.TopBorder], src.Borders[BorderType.TopBorder]);
			CopyBorder(dst.Borders[BorderType.DiagonalDown], src.Borders[BorderType.DiagonalDown]);
			CopyBorder(dst.Borders[BorderType.DiagonalUp], src.Borders[BorderType.DiagonalUp]);

			dst.Custom = src.Custom;
			dst.IsFormulaHidden = src.IsFormulaHidden;
			dst.IsLocked = src.IsLocked;
			dst.IsTextWrapped = src.IsTextWrapped;
			dst.IndentLevel = src.IndentLevel;
			dst.Number = src.Number;
			dst.RotationAngle = src.RotationAngle;
			dst.ShrinkToFit = src.ShrinkToFit;
			
			SetFont(dst.Font, src.Font);

			dst.HorizontalAlignment = src.HorizontalAlignment;
			dst.VerticalAlignment = src.VerticalAlignment;
				
			return dst;
		}

		#endregion

		protected Global() {
		}
	}
}
