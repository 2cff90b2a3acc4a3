// Stand-in for Microsoft PowerPoint's interop (Microsoft.Office.Interop.PowerPoint). PowerPoint is a host program
// that cannot be had here: a presentation that exists opens and a new one takes slides with pictures that exist, but
// exporting or saving needs PowerPoint and fails as Office does, with a COMException, which LSDocumentConverter
// reports (ErrorUnableToExportToXps, or false from ImagesToPpt). Only the members it calls.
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
    public enum PpSlideLayout { ppLayoutBlank }
    public enum PpSaveAsFileType { ppSaveAsPresentation, ppSaveAsOpenXMLPresentation }

    public class Application
    {
        public Presentations Presentations { get; } = new Presentations();

        public void Quit()
        {
        }
    }

    public class Presentations
    {
        public Presentation Add(MsoTriState withWindow)
        {
            return new Presentation();
        }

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
        public PageSetup PageSetup { get; } = new PageSetup();

        public Slides Slides { get; } = new Slides();

        public void SaveAs(string fileName, PpSaveAsFileType fileFormat)
        {
            throw new COMException("Microsoft PowerPoint is not installed; cannot save " + fileName);
        }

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

    public class PageSetup
    {
        public float SlideWidth { get; set; }
        public float SlideHeight { get; set; }
    }

    public class Slides
    {
        /// <summary>
        /// Index and layout are ignored and no slide is kept, unlike PowerPoint, which inserts the
        /// slide at index.
        /// </summary>
        public Slide Add(int index, PpSlideLayout layout)
        {
            return new Slide();
        }
    }

    public class Slide
    {
        public Shapes Shapes { get; } = new Shapes();
    }

    public class Shapes
    {
        /// <summary>
        /// Adds nothing, unlike PowerPoint, which places the picture on the slide.
        /// </summary>
        public void AddPicture(string fileName, MsoTriState linkToFile, MsoTriState saveWithDocument, float left,
            float top, float width, float height)
        {
            if (!File.Exists(fileName))
            {
                throw new COMException("PowerPoint cannot find the picture " + fileName);
            }
        }
    }
}
