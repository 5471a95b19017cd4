/*
 * Declares the enumerations used by the Excel provider: a three-state search result, and the row
 * height modes and row roles, which are stored as ushort.
 */
namespace ObleDor.Data.Squeezer.Provider.Excel
{
	/// <summary>
	/// Internal by default; None is the zero value, kept apart from NotFound.
	/// </summary>
	enum XmlSearchResult
	{
		None,
		NotFound,
		Found
	}

	public enum ExcelHeightStyle : ushort
	{
		/// <summary>默认高度</summary>
		Default = 0,
		/// <summary>固定高度</summary>
		Fixed = 1,
		/// <summary>自适应高度</summary>
		Auto = 2
	}

	public enum ExcelTableStyle : ushort
	{
		/// <summary>Untagged row</summary>
		None = 0,
		/// <summary>数据表</summary>
		Entity = 0,
		/// <summary>表头</summary>
		Header = 1,
		/// <summary>表尾</summary>
		Footer = 2,
		/// <summary>多表分隔符</summary>
		Delimiter = 3,
		/// <summary>重复表</summary>
		Repeated = 4,
		/// <summary>重复表表头</summary>
		RepeatedHeader = 0,
		/// <summary>重复表表尾</summary>
		RepeatedFooter = 0
	}
}
