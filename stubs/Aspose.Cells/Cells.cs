// Stand-in for Aspose.Cells over NPOI: the cells, rows and columns of a sheet, in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Aspose.Cells
{
	public class Cells
	{
		private Worksheet _worksheet;
		internal Dictionary<int, Cell> _cells = new Dictionary<int, Cell>();
		internal Dictionary<int, double> _rowHeights = new Dictionary<int, double>();
		internal Dictionary<int, double> _columnWidths = new Dictionary<int, double>();
		internal HashSet<int> _hiddenColumns = new HashSet<int>();
		internal double _standardHeight = 12.75;
		internal double _standardWidth = 8.43;
		public LineCollection<Row> Rows;
		public LineCollection<Column> Columns = new LineCollection<Column>(index => new Column());
		public ArrayList MergedCells = new ArrayList();

		internal Cells(Worksheet worksheet) {
			_worksheet = worksheet;
			Rows = new LineCollection<Row>(index => new Row(this, index));
		}

		/// <summary>
		/// Reading a cell that holds nothing does not make it count as used. Past the .xls
		/// limits, 65536 rows and 256 columns, it throws.
		/// </summary>
		public Cell this[int row, int column] {
			get {
				if(row < 0 || row > 65535 || column < 0 || column > 255)
					throw new ArgumentOutOfRangeException("row", "Cell [" + row + ", " + column + "] is outside an .xls sheet.");
				Cell cell;
				if(!_cells.TryGetValue(Key(row, column), out cell))
					_cells[Key(row, column)] = cell = new Cell(row, column);
				return cell;
			}
		}

		/// <summary>
		/// A cell's key in _cells: its row above its column, which is below 256.
		/// </summary>
		private static int Key(int row, int column) {
			return row << 8 | column;
		}

		/// <summary>
		/// The cells that hold a value or a style.
		/// </summary>
		internal IEnumerable<Cell> Used {
			get { return _cells.Values.Where(cell => cell._value != null || cell._style != null); }
		}

		/// <summary>
		/// The bounds below span the used cells, or are -1 on a sheet without any.
		/// </summary>
		public int MinRow {
			get { return Used.Select(cell => cell.Row).DefaultIfEmpty(-1).Min(); }
		}

		public int MaxRow {
			get { return Used.Select(cell => cell.Row).DefaultIfEmpty(-1).Max(); }
		}

		public int MinColumn {
			get { return Used.Select(cell => cell.Column).DefaultIfEmpty(-1).Min(); }
		}

		public int MaxColumn {
			get { return Used.Select(cell => cell.Column).DefaultIfEmpty(-1).Max(); }
		}

		/// <summary>
		/// Shifts the cells at and right of the column one column to the right.
		/// </summary>
		public void InsertColumn(int columnIndex) {
			foreach(Cell cell in _cells.Values.Where(cell => cell.Column >= columnIndex).OrderByDescending(cell => cell.Column).ToList()) {
				_cells.Remove(Key(cell.Row, cell.Column));
				cell.Column++;
				_cells[Key(cell.Row, cell.Column)] = cell;
			}
		}

		public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns) {
			MergedCells.Add(new CellArea { StartRow = firstRow, StartColumn = firstColumn, EndRow = firstRow + totalRows - 1, EndColumn = firstColumn + totalColumns - 1 });
		}

		public Range CreateRange(int firstRow, int firstColumn, int totalRows, int totalColumns) {
			return new Range { Worksheet = _worksheet };
		}

		/// <summary>
		/// Widths are in characters; a hidden column is 0 wide, and so is one set to 0.
		/// </summary>
		public double GetColumnWidth(int column) {
			double width;
			if(_hiddenColumns.Contains(column))
				return 0;
			return _columnWidths.TryGetValue(column, out width) ? width : _standardWidth;
		}

		public void SetColumnWidth(int column, double width) {
			_columnWidths[column] = width;
		}

		public void HideColumn(int column) {
			_hiddenColumns.Add(column);
		}

		/// <summary>
		/// Heights are in points; a row without a height of its own has the standard height.
		/// </summary>
		public double GetRowHeight(int row) {
			double height;
			return _rowHeights.TryGetValue(row, out height) ? height : _standardHeight;
		}

		public void SetRowHeight(int row, double height) {
			_rowHeights[row] = height;
		}
	}

	public class Cell
	{
		internal string _value;
		internal Style _style;
		public int Row;
		public int Column;

		internal Cell(int row, int column) {
			Row = row;
			Column = column;
		}

		/// <summary>
		/// The text that the cell shows, or null for a cell that holds nothing.
		/// </summary>
		public string StringValue {
			get { return _value; }
		}

		public void PutValue(string value) {
			_value = value;
		}

		/// <summary>
		/// A copy of the cell's style; SetStyle stores a copy of the one given.
		/// </summary>
		public Style GetStyle() {
			return (_style ?? new Style()).Copy();
		}

		public void SetStyle(Style style) {
			_style = style.Copy();
		}
	}

	/// <summary>
	/// The rows or columns of a sheet by index, each made on first use.
	/// </summary>
	public class LineCollection<T>
	{
		internal SortedDictionary<int, T> _lines = new SortedDictionary<int, T>();
		private Func<int, T> _create;

		internal LineCollection(Func<int, T> create) {
			_create = create;
		}

		public T this[int index] {
			get {
				T line;
				if(!_lines.TryGetValue(index, out line))
					_lines[index] = line = _create(index);
				return line;
			}
		}
	}

	public class Row
	{
		private Cells _cells;
		public int Index;
		/// <summary>
		/// The row's own style, edited in place.
		/// </summary>
		public Style Style = new Style();

		internal Row(Cells cells, int index) {
			_cells = cells;
			Index = index;
		}

		public double Height {
			get { return _cells.GetRowHeight(Index); }
		}
	}

	public class Column
	{
		/// <summary>
		/// The column's own style, edited in place.
		/// </summary>
		public Style Style = new Style();
	}

	public class Range
	{
		public Worksheet Worksheet;
	}

	public struct CellArea
	{
		public int StartRow;
		public int StartColumn;
		public int EndRow;
		public int EndColumn;
	}
}
