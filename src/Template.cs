/*
 * Wraps an Aspose.Cells workbook as a named input template and builds one TemplateWorksheet per
 * worksheet in the constructor. The static constructor sets the Aspose license once, before the
 * type is first used.
 */
using System;
using System.Collections;

using Aspose.Cells;

namespace ObleDor.Data.Squeezer.Provider.Excel
{
	/// <summary>
	/// 表示一个Excel格式的输入模版。
	/// </summary>
	public class Template
	{
		internal string _name;

		/// <summary>
		/// 获取模版的名称。
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		internal Workbook _workbook;
		internal ArrayList _worksheets = new ArrayList();

		static Template()
		{
			//设置Aspose.Cells.dll的Lic文件。
			Aspose.Cells.License license = new License();
			license.SetLicense("Aspose.Total.lic");
		}

		/// <summary>
		/// 实例化Template类。
		/// </summary>
		/// <param name="name">Excel输入模版的名称（一般指文件名，没有扩展名）</param>
		/// <param name="workbook">用于解释输入模版的Aspose.Cells.WorkBook实例。</param>
		public Template(string name, Workbook workbook)
		{
			this._name = name;
			this._workbook = workbook;
			foreach (Worksheet ws in workbook.Worksheets)
			{
				try
				{
					// A worksheet whose TemplateWorksheet throws is skipped silently, so this list
					// can hold fewer entries than the workbook.
					_worksheets.Add(new TemplateWorksheet(this, ws));
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
