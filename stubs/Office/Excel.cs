// Stand-in for Microsoft Excel's interop (Microsoft.Office.Interop.Excel). Excel is a host program that cannot be
// had here: a workbook that exists opens, but exporting needs Excel and fails as Office does, with a COMException,
// which LSDocumentConverter reports as ErrorUnableToExportToXps. Only the members LSDocumentConverter calls.
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypeXPS }
    public enum XlFixedFormatQuality { xlQualityStandard }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string source, params object[] options)
        {
            if (!File.Exists(source))
            {
                throw new COMException("Excel cannot find the workbook " + source);
            }
            return new Workbook();
        }
    }

    public class Workbook
    {
        public void ExportAsFixedFormat(XlFixedFormatType fileFormat, string dest, XlFixedFormatQuality quality,
            bool includeDocProps, bool ignorePrintAreas, object option1, object option2, bool openAfterPublish,
            object option3)
        {
            throw new COMException("Microsoft Excel is not installed; cannot export to " + dest);
        }

        public void Close(object option1, object option2, object option3)
        {
        }
    }
}
