// Stand-in for Microsoft PowerPoint's interop (Microsoft.Office.Interop.PowerPoint). PowerPoint is a host program
// that cannot be had here: a presentation that exists opens, but exporting needs PowerPoint and fails as Office does,
// with a COMException, which LSDocumentConverter reports as ErrorUnableToExportToXps. Only the members it calls.
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpFixedFormatType { ppFixedFormatTypeXPS }
    public enum PpFixedFormatIntent { ppFixedFormatIntentScreen }
    public enum PpPrintHandoutOrder { ppPrintHandoutVerticalFirst }
    public enum PpPrintOutputType { ppPrintOutputSlides }
    public enum PpPrintRangeType { ppPrintAll }

    public class Application
    {
        public Presentations Presentations { get; } = new Presentations();

        public void Quit()
        {
        }
    }

    public class Presentations
    {
        public Presentation Open(string source, MsoTriState option1, MsoTriState option2, MsoTriState option3)
        {
            if (!File.Exists(source))
            {
                throw new COMException("PowerPoint cannot find the presentation " + source);
            }
            return new Presentation();
        }
    }

    public class Presentation
    {
        public void ExportAsFixedFormat(string dest, PpFixedFormatType fileFormat, PpFixedFormatIntent intent,
            MsoTriState option1, PpPrintHandoutOrder handoutOrder, PpPrintOutputType outputType, MsoTriState option2,
            object printRange, PpPrintRangeType rangeType, string option3, bool option4, bool option5, bool option6,
            bool option7, bool option8, object option9)
        {
            throw new COMException("Microsoft PowerPoint is not installed; cannot export to " + dest);
        }

        public void Close()
        {
        }
    }
}
