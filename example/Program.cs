using System;
using System.Xml;

namespace ObleDor.Data.Squeezer.Provider.Excel.Example
{
	/// <summary>
	/// Turns an XML document into a workbook: example TEMPLATE.xls DATA.xml OUT.xls
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args) {
			if(args.Length != 3) {
				Console.Error.WriteLine("usage: example TEMPLATE.xls DATA.xml OUT.xls");
				return 2;
			}
			ExcelProvider provider = new ExcelProvider();
			provider.OpenTemplate(args[0]);
			XmlDocument data = new XmlDocument();
			data.Load(args[1]);
			provider.Transform(data).Save(args[2]);
			Console.WriteLine("Wrote " + args[2]);
			return 0;
		}
	}
}
