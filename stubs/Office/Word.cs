// Stand-in for Microsoft Word's interop (Microsoft.Office.Interop.Word). Word is a host program that cannot be had
// here: a document that exists opens and a new one takes pictures that exist, but exporting or saving needs Word and
// fails as Office does, with a COMException, which LSDocumentConverter reports (ErrorUnableToExportToXps, or false
// from ImagesToDoc). Only the members LSDocumentConverter calls.
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat { wdExportFormatXPS }
    public enum WdExportOptimizeFor { wdExportOptimizeForOnScreen }
    public enum WdExportRange { wdExportAllDocument }
    public enum WdExportItem { wdExportDocumentContent }
    public enum WdExportCreateBookmarks { wdExportCreateWordBookmarks }
    public enum WdCollapseDirection { wdCollapseEnd }
    public enum WdBreakType { wdPageBreak }
    public enum WdSaveFormat { wdFormatDocument }

    public class Application
    {
        public Documents Documents { get; } = new Documents();

        public void Quit(ref object notSave, ref object originalFile, ref object originalFormat)
        {
        }
    }

    public class Documents
    {
        public Document Add(ref object option1, ref object option2, ref object option3, ref object option4)
        {
            return new Document();
        }

        public Document Open(ref object source, ref object fileName, ref object confirmConversions, ref object readOnly,
            ref object addToRecentFiles, ref object passwordDocument, ref object passwordTemplate, ref object revert,
            ref object writePasswordDocument, ref object writePasswordTemplate, ref object format, ref object encoding,
            ref object visible, ref object openRepair, ref object documentDirection, ref object noEncodingDialog)
        {
            if (!File.Exists(source as string))
            {
                throw new COMException("Word cannot find the document " + source);
            }
            return new Document();
        }
    }

    public class Document
    {
        /// <summary>
        /// A new Range each time, whose Collapse and InsertBreak do nothing, unlike Word, where
        /// they act on the document's text.
        /// </summary>
        public Range Content { get { return new Range(); } }

        public InlineShapes InlineShapes { get; } = new InlineShapes();

        public void SaveAs2(ref object fileName, ref object fileFormat)
        {
            throw new COMException("Microsoft Word is not installed; cannot save " + fileName);
        }

        public void ExportAsFixedFormat(string dest, WdExportFormat fileFormat, bool openAfterExport,
            WdExportOptimizeFor optimizeFor, WdExportRange range, int from, int to, WdExportItem item,
            bool includeDocProps, bool keepIRM, WdExportCreateBookmarks createBookmarks, bool docStructureTags,
            bool bitmapMissingFonts, bool useISO19005, ref object saveChanges)
        {
            throw new COMException("Microsoft Word is not installed; cannot export to " + dest);
        }

        public void Close(ref object doNotSaveChanges, ref object originalFile, ref object originalFormat)
        {
        }
    }

    public class Range
    {
        public void Collapse(ref object direction)
        {
        }

        public void InsertBreak(ref object type)
        {
        }
    }

    public class InlineShapes
    {
        /// <summary>
        /// Adds nothing, unlike Word, which inserts the picture at range.
        /// </summary>
        public void AddPicture(string fileName, ref object linkToFile, ref object saveWithDocument, ref object range)
        {
            if (!File.Exists(fileName))
            {
                throw new COMException("Word cannot find the picture " + fileName);
            }
        }
    }
}
