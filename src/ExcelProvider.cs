/*
 * Entry point: a template is loaded from a file, a byte array or a workbook, and Transform then
 * fills it from an XML document and returns the new workbook. OpenTemplate must be called before
 * Transform, and CloseTemplate sets the template back to null.
 */
using System.IO;
using System.Xml;
using Aspose.Cells;
using System.Threading;

namespace ObleDor.Data.Squeezer.Provider.Excel
{
	public class ExcelProvider
	{
		private Template _template;
		public Workbook Transform(XmlDocument data) {
			return new Document(_template, data.DocumentElement)._workbook;
		}

		public void OpenTemplate(string fileName) {
			byte[] fileBytes;
			using(FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				fileBytes = new byte[fs.Length];
				fs.Read(fileBytes, 0, fileBytes.Length);
			}
			OpenTemplate(fileBytes);
		}
		public void OpenTemplate(byte[] fileBytes) {
			OpenTemplate(new Workbook(new MemoryStream(fileBytes)));
		}
		public void OpenTemplate(Workbook workbook) {
			_template = new Template(null, workbook);
		}

		public void Dispose(){
		}

		public string DocumentType {
			get {
				return "xls";
			}
		}

		public void Print(string printer) {
		}


		/// <summary>
		/// Returns the first offset at which pattern occurs in inBytes, or -1 if it does not occur.
		/// For example, {1,2,3,2,3} with {2,3} gives 1. An empty pattern gives -1, because the
		/// inner loop never runs.
		/// </summary>
		private int Find(byte[] inBytes, byte[] pattern) {
			for(int i = 0; i <= inBytes.Length - pattern.Length; i++) {
				for(int j = 0; j < pattern.Length; j++) {
					if(inBytes[i + j] != pattern[j])
						break;
					if(j == pattern.Length - 1)
						return i;
				}
			}
			return -1;
		}
		public void CloseTemplate() {
			_template = null;
		}

		public ExcelProvider() {
		}
		
		internal static AutoResetEvent _LoadSaveSync = new AutoResetEvent(true);
	}
}
