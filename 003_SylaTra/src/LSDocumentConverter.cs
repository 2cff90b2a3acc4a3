/*
 * Turns Office files and note documents into page images, and builds Word, PowerPoint and PDF
 * files from lists of images. Word, Excel and PowerPoint sources are first exported to XPS. For
 * each one, the matching Office application is started over COM, the file is opened and exported,
 * and then the file is closed and the application quit. ConvertToXps picks the exporter by
 * extension and reports the outcome in an OfficeToXpsConversionResult. ConvertOfficeToImg runs a
 * whole job for a DocToImgConvertAgent: it calls ConvertBegin, reports progress through
 * ConvertProgress, renders each XPS page to a JPEG next to the temporary XPS file, and finishes
 * with ConvertEnd.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;
using System.Windows.Xps.Packaging;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace SylaTra
{
    /// <summary>
    /// Outcome of one Office-to-XPS export. The text depends on the case: the output path on
    /// success, the source path or extension for rejected input, and the application name or
    /// exception message on failure.
    /// </summary>
    public class OfficeToXpsConversionResult
    {
        public ConversionResult Result { get; set; }
        public string ResultText { get; set; }
        public Exception ResultError { get; set; }

        /// <summary>
        /// Starts as UnexpectedError with empty text, so a result whose fields are never set still
        /// reads as a failure.
        /// </summary>
        public OfficeToXpsConversionResult()
        {
            this.Result = ConversionResult.UnexpectedError;
            this.ResultText = string.Empty;
        }

        /// <summary>
        /// Constructors chain, each setting one more field after the shorter one has run;
        /// ResultError stays null unless the three-argument form is used.
        /// </summary>
        public OfficeToXpsConversionResult(ConversionResult result) : this()
        {
            this.Result = result;
        }
        public OfficeToXpsConversionResult(ConversionResult result, string resultText)
            : this(result)
        {
            this.ResultText = resultText;
        }

        public OfficeToXpsConversionResult(ConversionResult result, string resultText, Exception exc)
            : this(result, resultText)
        {
            this.ResultError = exc;
        }

    }

    /// <summary>
    /// Callback holder for ConvertOfficeToImg. The caller supplies DocPath and may set Canceled.
    /// The converter writes Progress from 0 to 1, ResultFlag (0 on success, -1 otherwise),
    /// ResultText, ResultError and, on success only, Imgs. The overrides are called as
    /// ConvertBegin, then ConvertProgress repeatedly, then ConvertEnd.
    /// </summary>
    public abstract class DocToImgConvertAgent
    {
        public string DocPath { get; set; }
        public string[] Imgs { get; set; }
        public int ResultFlag { get; set; }
        public string ResultText { get; set; }
        public Exception ResultError { get; set; }
        public double Progress { get; set; }
        /// <summary>
        /// ConvertOfficeToImg reads this at three checkpoints only and never clears it; setting it
        /// during rendering takes effect only after every page has been written.
        /// </summary>
        public bool Canceled { get; set; }

        protected DocToImgConvertAgent()
        {
        }

        public abstract void ConvertBegin();
        public abstract void ConvertProgress();
        public abstract void ConvertEnd();
    }

    public class LSDocumentConverter
    {
        public static void ConvertOfficeToImg(DocToImgConvertAgent agent)
        {
            if (agent == null)
            {
                return;
            }

            // Clears results from any earlier run, so a reused agent starts with Imgs null,
            // progress 0 and flag 0.
            agent.Imgs = null;
            agent.Progress = 0;
            agent.ResultError = null;
            agent.ResultText = null;
            agent.ResultFlag = 0;

            agent.ConvertBegin();
            // An initial report at progress 0 lets the agent show the job as started before the
            // Office export, which can take long.
            agent.ConvertProgress();

            // First checkpoint: ConvertBegin may already have set Canceled. Every early exit below
            // sets Progress to 1 and reports it before ConvertEnd, so a progress display always
            // reaches the end.
            if (agent.Canceled)
            {
                //取消
                agent.Progress = 1;
                agent.ConvertProgress();
                // Flag -1 is shared by cancel and failure; ResultText tells them apart (the cancel
                // text here, the exporter's text or the rendering error text below).
                agent.ResultFlag = -1;
                agent.ResultText = "取消";
                agent.ConvertEnd();
                return;
            }

            // GetTempFileName creates an empty .tmp file and returns its name; only the name with
            // .xps in place of .tmp is used. Because it is non-empty, the exporter writes to it
            // instead of picking another temporary name.
            string resultXPSfile = System.IO.Path.ChangeExtension(System.IO.Path.GetTempFileName(), ".xps");
            OfficeToXpsConversionResult xpsResult = LSDocumentConverter.ConvertToXps(agent.DocPath, ref resultXPSfile);
            
            // Second checkpoint, after the Office export; the XPS file stays in the temp folder.
            if (agent.Canceled)
            {
                //取消
                agent.Progress = 1;
                agent.ConvertProgress();
                agent.ResultFlag = -1;
                agent.ResultText = "取消";
                agent.ConvertEnd();
                return;
            }

            // Export failures are passed on with the exporter's text and exception; the text is
            // the application name or the open error message, depending on which step failed.
            if (xpsResult.Result != ConversionResult.OK)
            {
                //失败
                agent.Progress = 1;
                agent.ConvertProgress();
                agent.ResultFlag = -1;
                agent.ResultText = xpsResult.ResultText;
                agent.ResultError = xpsResult.ResultError;
                agent.ConvertEnd();
                return;
            }

            // The first half of the progress range is given to the export, and the second half is
            // split evenly over the pages.
            agent.Progress = 0.5;
            agent.ConvertProgress();

            string[] imgPaths = null;
            double offsetProgress = agent.Progress;
            double progressPerPage;

            // The package is opened read-only; its fixed document sequence supplies the paginator
            // for both the page count and the pages.
            XpsDocument xpsDoc = new XpsDocument(resultXPSfile, System.IO.FileAccess.Read);
            FixedDocumentSequence sequence = xpsDoc.GetFixedDocumentSequence();
            MemoryStream[] imgms = null;
            try
            {
                int pageCount = sequence.DocumentPaginator.PageCount;
                imgPaths = new string[pageCount];
                // Example: 4 pages give (1 - 0.5) / 4 = 0.125, so progress reads 0.625, 0.75,
                // 0.875 and 1. With 0 pages the division yields infinity but no loop runs, and the
                // job succeeds with an empty Imgs array.
                progressPerPage = (1 - offsetProgress) / pageCount;

                // All pages are fetched from the paginator before any rendering starts.
                DocumentPage[] pages = new DocumentPage[pageCount];

                //获取
                for (int i = 0; i < pageCount; i++)
                {
                    pages[i] = sequence.DocumentPaginator.GetPage(i);
                }

                imgms = new MemoryStream[pages.Count()];
                for (int i = 0; i < pages.Count(); i++)
                {
                    DocumentPage page = pages[i];
                    imgms[i] = new MemoryStream();
                    // Page size is in device-independent units of 1/96 inch, so rendering at 96
                    // dpi makes one unit one pixel: a page of 816 by 1056 units becomes an 816 by
                    // 1056 pixel bitmap, with fractions truncated.
                    RenderTargetBitmap bmp = new RenderTargetBitmap((int)page.Size.Width, (int)page.Size.Height, 96, 96, System.Windows.Media.PixelFormats.Default);
                    bmp.Render(page.Visual);//把VISUAL类型的组件画出来形成位图

                    System.Windows.Media.Imaging.JpegBitmapEncoder jpgEnc = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                    // 100 is the encoder's highest quality setting.
                    jpgEnc.QualityLevel = 100;
                    jpgEnc.Frames.Add(BitmapFrame.Create(bmp));
                    jpgEnc.Save(imgms[i]);

                    {
                        // Images are written next to the XPS file under its name plus .Page_1.jpg,
                        // .Page_2.jpg and so on, numbered from 1.
                        FileStream fsImage = new FileStream(resultXPSfile + ".Page_" + (i + 1) + ".jpg", FileMode.Create);
                        // GetBuffer returns the stream's whole internal array, which can be longer
                        // than the data, so only Length bytes are written.
                        fsImage.Write(imgms[i].GetBuffer(), 0, (int)imgms[i].Length);
                        fsImage.Close();
                        imgms[i].Position = 0; // 原来的流的位置归0，这样写入空间时以正确从0开始

                        imgPaths[i] = resultXPSfile + ".Page_" + (i + 1) + ".jpg";

                        offsetProgress += progressPerPage;
                        agent.Progress = offsetProgress;
                        agent.ConvertProgress();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any rendering or file error ends the job as a failure; images already written
                // stay on disk and Imgs stays null.
                agent.Progress = 1;
                agent.ConvertProgress();
                agent.ResultFlag = -1;
                agent.ResultError = ex;
                agent.ResultText = "生成图片异常";
                agent.ConvertEnd();
                return;
            }
            finally
            {
                // Runs whether rendering finished or not, closing the XPS package and then the
                // per-page streams.
                xpsDoc.Close();
                if (imgms != null)
                {
                    foreach (MemoryStream m in imgms)
                    {
                        m.Close();
                        m.Dispose();
                    }
                }
            }

            // Third checkpoint: a cancel here drops the paths even though every page image is
            // already written.
            if (agent.Canceled)
            {
                //取消
                agent.Progress = 1;
                agent.ConvertProgress();
                agent.ResultFlag = -1;
                agent.ResultText = "取消";
                agent.ConvertEnd();
                return;
            }

            agent.Imgs = imgPaths;

            // Progress is left at its last per-page value, which is 1 up to rounding; with 3
            // pages, three additions of 0.5/3 may land just below 1.
            agent.ResultFlag = 0;
            agent.ResultText = "成功";
            agent.ConvertEnd();
        }

        /// <summary>
        /// Extensions are compared with the lowercased result of Path.GetExtension, so entries must
        /// be lowercase and include the dot.
        /// </summary>
        static List<string> wordExtensions = new List<string>() { ".doc", ".docx" };
        static List<string> excelExtensions = new List<string>() { ".xls", ".xlsx" };
        static List<string> powerpointExtensions = new List<string>() { ".ppt", ".pptx" };

        /// <summary>
        /// Checks that the source file exists and has a supported extension, then hands off to the
        /// matching exporter. resultFilePath is an in/out value: a non-empty value is the
        /// destination, an empty one gets a new temp .xps path, and on success it holds the path
        /// written.
        /// </summary>
        public static OfficeToXpsConversionResult ConvertToXps(string sourceFilePath, ref string resultFilePath)
        {
            OfficeToXpsConversionResult ret = new OfficeToXpsConversionResult(ConversionResult.UnexpectedError);

            if (!IsValidFilePath(sourceFilePath))
            {
                ret.Result = ConversionResult.InvalidFilePath;
                ret.ResultText = sourceFilePath;
                return ret;
            }

            // Lowercasing lets names such as REPORT.DOCX match.
            string extension = System.IO.Path.GetExtension(sourceFilePath).ToLower();
            if (!IsConvertableFilePath(sourceFilePath))
            {
                ret.Result = ConversionResult.InvalidFileExtension;
                ret.ResultText = extension;
                return ret;
            }

            if (wordExtensions.Contains(extension))
            {
                return ConvertFromWord(sourceFilePath, ref resultFilePath);
            }
            else if (excelExtensions.Contains(extension))
            {
                return ConvertFromExcel(sourceFilePath, ref resultFilePath);
            }
            else if (powerpointExtensions.Contains(extension))
            {
                return ConvertFromPowerPoint(sourceFilePath, ref resultFilePath);
            }

            // Reached only if an extension passes IsConvertableExtension without matching a list,
            // which the shared lists rule out; the status stays UnexpectedError.
            return ret;
        }

        /// <summary>
        /// Builds a Word document with one image per page, in array order, and saves it to path.
        /// Returns true only if the save call completed; Word is quit afterwards even when
        /// inserting or saving fails.
        /// </summary>
        public static bool ImagesToDoc(string[] imgs, string path)
        {
            if (string.IsNullOrWhiteSpace(path) || imgs == null || imgs.Length == 0)
            {
                return false;
            }

            try
            {
                // Creating and closing the file first checks that path can be written before Word
                // is started; an existing file is truncated.
                System.IO.File.Create(path).Close();
            }
            catch (Exception ex)
            {
                return false;
            }

            //创建word应用程序

            Microsoft.Office.Interop.Word.Application wordApp = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
            object missing = Type.Missing;

            //创建新Word文档
            Document doc = wordApp.Documents.Add(ref missing, ref missing, ref missing, ref missing);

            //每张图片一页，插在文档末尾，另存为 path
            bool saved = false;
            try
            {
                object collapseEnd = WdCollapseDirection.wdCollapseEnd;
                object pageBreak = WdBreakType.wdPageBreak;
                // Before each image after the first, a page break is added at the end of the
                // content, so image i starts page i+1.
                for (int i = 0; i < imgs.Length; i++)
                {
                    if (i > 0)
                    {
                        // doc.Content spans the whole document; collapsing it to its end gives an
                        // empty range at the very end, where the break or picture goes.
                        Range breakRange = doc.Content;
                        breakRange.Collapse(ref collapseEnd);
                        breakRange.InsertBreak(ref pageBreak);
                    }
                    Range range = doc.Content;
                    range.Collapse(ref collapseEnd);
                    // AddPicture takes its anchor range by reference as an object, hence the boxed
                    // copy.
                    object anchor = range;
                    doc.InlineShapes.AddPicture(imgs[i], ref missing, ref missing, ref anchor);
                }

                object fileName = path;
                // wdFormatDocument writes the Word 97-2003 binary format, whatever extension path
                // has.
                object fileFormat = WdSaveFormat.wdFormatDocument;
                doc.SaveAs2(ref fileName, ref fileFormat);
                saved = true;
            }
            catch (Exception)
            {
            }

            // Cleanup is kept apart from the save, so Word is quit after a failed insert or save
            // too; errors while quitting do not change the returned value.
            try
            {
                object notSave = Type.Missing;
                object originalFile = Type.Missing;
                object originalFormat = Type.Missing;

                wordApp.Quit(ref notSave, ref originalFile, ref originalFormat);

                // ReleaseComObject returns the remaining reference count; the loop keeps releasing
                // until it reports 1 or less.
                do
                {
                } while (Marshal.ReleaseComObject(wordApp) > 1);
                wordApp = null;

                //重新分配内存和清理没有使用的内存
                GC.Collect();
                // The second collect picks up objects whose finalizers ran during the first wait,
                // so COM wrappers held only by them are released as well.
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();

            }
            catch (Exception ex)
            {
                wordApp = null;
            }

            return saved;
        }

        /// <summary>
        /// Builds a presentation with one blank-layout slide per image, sized from the first image,
        /// and saves it to path. Once PowerPoint has started, any error returns false, and
        /// PowerPoint is quit in every case.
        /// </summary>
        public static bool ImagesToPpt(string[] imgs, string path)
        {
            if (string.IsNullOrWhiteSpace(path) || imgs == null || imgs.Length == 0)
            {
                return false;
            }

            //创建PowerPoint应用程序
            Microsoft.Office.Interop.PowerPoint.Application pptApp = (Microsoft.Office.Interop.PowerPoint.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("91493441-5A91-11CF-8700-00AA0060263B")));
            try
            {
                //新演示文稿：幻灯片大小按图片大小（96dpi 像素折算为磅），每张图片一页铺满
                Microsoft.Office.Interop.PowerPoint.Presentation presentation = pptApp.Presentations.Add(MsoTriState.msoFalse);
                // OnLoad reads the whole image at once, so the frame does not keep the file open.
                BitmapFrame firstImg = BitmapFrame.Create(new Uri(imgs[0]), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                // Image size is in 1/96-inch units and slide size in points of 1/72 inch, hence
                // 0.75: a 1920 by 1080 image at 96 dpi gives a 1440 by 810 point slide.
                presentation.PageSetup.SlideWidth = (float)(firstImg.Width * 0.75);
                presentation.PageSetup.SlideHeight = (float)(firstImg.Height * 0.75);
                for (int i = 0; i < imgs.Length; i++)
                {
                    // Slide indexes are 1-based, so i+1 appends. Each picture is embedded rather
                    // than linked and stretched over the whole slide from 0,0, so images with
                    // other proportions than the first are distorted.
                    presentation.Slides.Add(i + 1, Microsoft.Office.Interop.PowerPoint.PpSlideLayout.ppLayoutBlank).Shapes.AddPicture(imgs[i],
                        MsoTriState.msoFalse, MsoTriState.msoTrue, 0, 0, presentation.PageSetup.SlideWidth, presentation.PageSetup.SlideHeight);
                }
                // Only a .ppt extension, in any case, selects the old binary format; any other
                // extension, or none, saves as Open XML.
                presentation.SaveAs(path, System.IO.Path.GetExtension(path).ToLower() == ".ppt"
                    ? Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsPresentation
                    : Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsOpenXMLPresentation);
                presentation.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Runs after the return value is set, so both outcomes quit PowerPoint; the
                // presentation itself is closed only on the success path.
                pptApp.Quit();
                pptApp = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// 每张图片一页 PDF，页面大小按图片大小，另存为 path
        /// </summary>
        public static void ImagesToPdf(string[] imgs, string path)
        {
            // Takes no argument checks: a null array, or an image that cannot be read, throws to
            // the caller before pdf.Save, so no file is written.
            PdfDocument pdf = new PdfDocument();
            foreach (string img in imgs)
            {
                XImage image = XImage.FromFile(img);
                PdfPage page = pdf.AddPage();
                // PointWidth is the pixel width scaled by the image's resolution to 1/72 inch,
                // e.g. 960 pixels at 96 dpi is 720 points, so the image fills the page exactly.
                page.Width = XUnit.FromPoint(image.PointWidth);
                page.Height = XUnit.FromPoint(image.PointHeight);
                using (XGraphics gfx = XGraphics.FromPdfPage(page))
                {
                    gfx.DrawImage(image, 0, 0, image.PointWidth, image.PointHeight);
                }
            }
            pdf.Save(path);
        }

        /// <summary>
        /// 把文档的每一页按屏幕大小画成 PNG，依次写入 dirPath（为空时写入新建的临时文件夹），返回图片路径
        /// </summary>
        public static string[] DocumentToImages(SylaTraDocument document, string dirPath)
        {
            // CreateDirectory does nothing if the folder already exists, so both given and new
            // folders can be written to below.
            if (string.IsNullOrEmpty(dirPath))
            {
                dirPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            }
            System.IO.Directory.CreateDirectory(dirPath);

            // Bitmaps use the primary screen's size in device-independent units, and at 96 dpi one
            // unit is one pixel; a 1920 by 1080 screen at 100 percent scaling gives 1920 by 1080
            // PNGs.
            int notePageWidth = (int)SystemParameters.PrimaryScreenWidth;
            int notePageHeight = (int)SystemParameters.PrimaryScreenHeight;
            Size size = new Size(notePageWidth, notePageHeight);

            // 先用空白页排版一次，背景格线按排好的页面尺寸画出
            SylaTraPageView view = new SylaTraPageView(new SylaTraPage(), 6);
            view.Width = notePageWidth;
            view.Height = notePageHeight;

            // One view is reused for every page; imgs[i] receives the path for page i, and 0 pages
            // give an empty array.
            string[] imgs = new string[document.PageCount];
            for (int i = 0; i < document.PageCount; i++)
            {
                // Layout is forced on every pass, so the view is measured and arranged at screen
                // size before a page is put into it.
                view.Measure(size);
                view.Arrange(new Rect(size));
                view.UpdateLayout();

                // 页面对象同一时间只能显示在一个视图里，所以画的是页面的副本
                view.NotePage = document.GetPage(i).Clone();
                // A second layout pass lays out the newly assigned page before it is drawn into
                // the bitmap.
                view.UpdateLayout();

                // Pbgra32 keeps any transparency of the view in the PNG.
                RenderTargetBitmap rtb = new RenderTargetBitmap(notePageWidth, notePageHeight, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(view);

                // Files are named Page_1.png, Page_2.png and so on; FileMode.Create overwrites
                // files of the same name.
                imgs[i] = System.IO.Path.Combine(dirPath, "Page_" + (i + 1) + ".png");
                using (FileStream fs = new FileStream(imgs[i], FileMode.Create))
                {
                    PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                    pngEncoder.Frames.Add(BitmapFrame.Create(rtb));
                    pngEncoder.Save(fs);
                }
            }
            return imgs;
        }

        /// <summary>
        /// Writes each XPS page as Page_N.jpg into dirPath, overwriting files of the same name.
        /// Returns false for an empty dirPath or any rendering error, and true otherwise; unlike
        /// its siblings it is an instance method.
        /// </summary>
        public bool XpsToImages(string path, string dirPath)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                return false;
            }
            // A trailing backslash lets file names be added by plain concatenation.
            if (dirPath[dirPath.Length - 1] != '\\')
            {
                dirPath += "\\";
            }
            if (!System.IO.Directory.Exists(dirPath))
            {
                System.IO.Directory.CreateDirectory(dirPath);
            }

            // The XPS file is opened before the try, so an error opening path reaches the caller
            // instead of becoming false.
            XpsDocument xpsDoc = new XpsDocument(path, System.IO.FileAccess.Read);
            FixedDocumentSequence sequence = xpsDoc.GetFixedDocumentSequence();
            MemoryStream[] ms = null;
            try
            {
                int pageCount = sequence.DocumentPaginator.PageCount;

                DocumentPage[] pages = new DocumentPage[pageCount];

                //获取
                for (int i = 0; i < pageCount; i++)
                {
                    pages[i] = sequence.DocumentPaginator.GetPage(i);
                }

                ms = new MemoryStream[pages.Count()];
                for (int i = 0; i < pages.Count(); i++)
                {
                    DocumentPage page = pages[i];
                    ms[i] = new MemoryStream();
                    RenderTargetBitmap bmp = new RenderTargetBitmap((int)page.Size.Width, (int)page.Size.Height, 96, 96, System.Windows.Media.PixelFormats.Default);
                    bmp.Render(page.Visual);//把VISUAL类型的组件画出来形成位图

                    System.Windows.Media.Imaging.JpegBitmapEncoder jpgEnc = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                    jpgEnc.QualityLevel = 100;
                    jpgEnc.Frames.Add(BitmapFrame.Create(bmp));
                    jpgEnc.Save(ms[i]);

                    FileStream fs = new FileStream(dirPath + "Page_" + (i + 1) + ".jpg", FileMode.Create);
                    fs.Write(ms[i].GetBuffer(), 0, (int)ms[i].Length);
                    fs.Close();
                    ms[i].Position = 0; // 原来的流的位置归0，这样写入空间时以正确从0开始
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                xpsDoc.Close();
                if (ms != null)
                {
                    foreach (MemoryStream m in ms)
                    {
                        m.Close();
                        m.Dispose();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Renders each XPS page to a JPEG in the temp folder and returns the paths in page order,
        /// or null if rendering fails.
        /// </summary>
        public static string[] XpsToImages2(string path)
        {
            XpsDocument xpsDoc = new XpsDocument(path, System.IO.FileAccess.Read);
            FixedDocumentSequence sequence = xpsDoc.GetFixedDocumentSequence();
            MemoryStream[] ms = null;
            try
            {
                int pageCount = sequence.DocumentPaginator.PageCount;
                

                DocumentPage[] pages = new DocumentPage[pageCount];

                //获取
                for (int i = 0; i < pageCount; i++)
                {
                    pages[i] = sequence.DocumentPaginator.GetPage(i);
                }

                string[] imgPaths = new string[pages.Count()];
                ms = new MemoryStream[pages.Count()];
                for (int i = 0; i < pages.Count(); i++)
                {
                    DocumentPage page = pages[i];
                    ms[i] = new MemoryStream();
                    RenderTargetBitmap bmp = new RenderTargetBitmap((int)page.Size.Width, (int)page.Size.Height, 96, 96, System.Windows.Media.PixelFormats.Default);
                    bmp.Render(page.Visual);//把VISUAL类型的组件画出来形成位图

                    System.Windows.Media.Imaging.JpegBitmapEncoder jpgEnc = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                    jpgEnc.QualityLevel = 100;
                    jpgEnc.Frames.Add(BitmapFrame.Create(bmp));
                    jpgEnc.Save(ms[i]);

                    // GetTempFileName creates an empty .tmp file to reserve a unique name; the
                    // image is written under that name with .jpg instead.
                    string imgPath = System.IO.Path.ChangeExtension(System.IO.Path.GetTempFileName(), ".jpg");
                    FileStream fs = new FileStream(imgPath, FileMode.Create);
                    fs.Write(ms[i].GetBuffer(), 0, (int)ms[i].Length);
                    fs.Close();
                    ms[i].Position = 0; // 原来的流的位置归0，这样写入空间时以正确从0开始
                    imgPaths[i] = imgPath;
                }

                return imgPaths;
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                xpsDoc.Close();
                if (ms != null)
                {
                    foreach (MemoryStream m in ms)
                    {
                        m.Close();
                        m.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for null or empty paths, for paths that name no existing file (File.Exists
        /// is false for directories), and if the check throws.
        /// </summary>
        private static bool IsValidFilePath(string sourceFilePath)
        {
            if (string.IsNullOrEmpty(sourceFilePath))
            {
                return false;
            }

            try
            {
                return File.Exists(sourceFilePath);
            }
            catch (Exception)
            {
                // ignore
            }

            return false;
        }

        /// <summary>
        /// GetExtension returns an empty string for names without an extension, and that matches no
        /// list.
        /// </summary>
        private static bool IsConvertableFilePath(string sourceFilePath)
        {
            string extension = System.IO.Path.GetExtension(sourceFilePath).ToLower();
            return IsConvertableExtension(extension);
        }

        private static bool IsConvertableExtension(string extension)
        {
            return wordExtensions.Contains(extension) || excelExtensions.Contains(extension) || powerpointExtensions.Contains(extension);
        }

        /// <summary>
        /// GetTempFileName creates the .tmp file itself; the returned path has .xps in its place
        /// and names a different file.
        /// </summary>
        public static string GetTempXpsFilePath()
        {
            return System.IO.Path.ChangeExtension(System.IO.Path.GetTempFileName(), ".xps");
        }

        #region ConvertFromWord, PowerPoint, Excel

        /// <summary>
        /// Opens the file in a new Word instance, exports it to XPS at dest and closes both. A
        /// failure to start the app gives ErrorUnableToInitializeOfficeApp. An open that throws or
        /// returns null gives ErrorUnableToOpenOfficeFile, and a failed export gives
        /// ErrorUnableToExportToXps. Anything else, including errors while closing, gives
        /// ErrorUnableToAccessOfficeInterop.
        /// </summary>
        private static OfficeToXpsConversionResult ConvertFromWord(string sourceFilePath, ref string resultFilePath)
        {
            object source = sourceFilePath;
            string dest = string.IsNullOrEmpty(resultFilePath) ? LSDocumentConverter.GetTempXpsFilePath() : resultFilePath;
            // Settings: on-screen optimisation, the whole document (so from and to are unused),
            // and content only. Properties, IRM and Word bookmarks are kept, structure tags are
            // on, fonts that cannot be embedded are drawn as bitmaps, and there is no PDF/A (ISO
            // 19005).
            WdExportFormat fileFormat = Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatXPS;
            bool openAfterExport = false;
            WdExportOptimizeFor optimizeFor = Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForOnScreen;
            WdExportRange range = Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument;
            int from = 0;
            int to = 0;
            WdExportItem item = Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent;
            bool includeDocProps = true;
            bool keepIRM = true;
            WdExportCreateBookmarks createBookmarks = Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks;
            bool docStructureTags = true;
            bool bitmapMissingFonts = true;
            bool useISO19005 = false;

            try
            {
                Microsoft.Office.Interop.Word.Application applicationObject = null;
                Microsoft.Office.Interop.Word.Document document = null;

                try
                {
                    // Start a new instance of the Word application
                    Guid g = new Guid("000209FF-0000-0000-C000-000000000046");
                    // The class is looked up by CLSID; any failure to create it is reported with
                    // the text Word and the exception.
                    Type t = Type.GetTypeFromCLSID(g);
                    applicationObject = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(t);
                }
                catch (Exception exc)
                {
                    return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToInitializeOfficeApp, "Word", exc);
                }

                try
                {
                    try
                    {
                        // Every open option except the file name is Type.Missing, so Word's
                        // defaults apply.
                        object fileName = Type.Missing;
                        object confirmConversions = Type.Missing;
                        object readOnly = Type.Missing;
                        object addToRecentFiles = Type.Missing;
                        object passwordDocument = Type.Missing;
                        object passwordTemplate = Type.Missing;
                        object revert = Type.Missing;
                        object writePasswordDocument = Type.Missing;
                        object writePasswordTemplate = Type.Missing;
                        object format = Type.Missing;
                        object encoding = Type.Missing;
                        object visible = Type.Missing;
                        object openRepair = Type.Missing;
                        object documentDirection = Type.Missing;
                        object noEncodingDialog = Type.Missing;

                        // Try to open the document
                        document = applicationObject.Documents.Open(ref source, ref fileName, ref confirmConversions,
                            ref readOnly, ref addToRecentFiles, ref passwordDocument, ref passwordTemplate,
                            ref revert, ref writePasswordDocument, ref writePasswordTemplate, ref format,
                            ref encoding, ref visible, ref openRepair, ref documentDirection, ref noEncodingDialog);

                    }
                    catch (Exception exc)
                    {
                        return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToOpenOfficeFile, exc.Message, exc);
                    }

                    // A null document means Open returned nothing without throwing; it is reported
                    // as an open failure with empty text.
                    if (document != null)
                    {
                        try
                        {
                            object saveChanges = Type.Missing;
                            document.ExportAsFixedFormat(dest, fileFormat, openAfterExport, optimizeFor,
                                range, from, to, item, includeDocProps, keepIRM, createBookmarks,
                                docStructureTags, bitmapMissingFonts, useISO19005, ref saveChanges);
                        }
                        catch (Exception exc)
                        {
                            return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToExportToXps, "Word", exc);
                        }
                    }
                    else
                    {
                        return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToOpenOfficeFile);
                    }
                }
                finally
                {
                    // This finally also runs on the early returns above, so once Word has started
                    // the document is closed and Word quit on every path. If Close or Quit throws,
                    // that exception replaces the pending return, and the outer catch reports
                    // ErrorUnableToAccessOfficeInterop.
                    if (document != null)
                    {
                        object doNotSaveChanges = Type.Missing;
                        object originalFile = Type.Missing;
                        object originalFormat = Type.Missing;
                        document.Close(ref doNotSaveChanges, ref originalFile, ref originalFormat);
                        document = null;
                    }

                    if (applicationObject != null)
                    {
                        object notSave = Type.Missing;
                        object originalFile = Type.Missing;
                        object originalFormat = Type.Missing;
                        applicationObject.Quit(ref notSave, ref originalFile, ref originalFormat);
                        applicationObject = null;
                    }

                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            catch(Exception ex)
            {
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToAccessOfficeInterop, "Word", ex);
            }

            // Only a finished export gets here; the ref parameter then tells the caller which file
            // was written.
            resultFilePath = dest;
            return new OfficeToXpsConversionResult(ConversionResult.OK, dest);
        }


        /// <summary>
        /// Same steps and result codes as ConvertFromWord, using PowerPoint's object model.
        /// </summary>
        private static OfficeToXpsConversionResult ConvertFromPowerPoint(string sourceFilePath, ref string resultFilePath)
        {
            string source = sourceFilePath;
            string dest = string.IsNullOrEmpty(resultFilePath) ? LSDocumentConverter.GetTempXpsFilePath() : resultFilePath;

            try
            {
                Microsoft.Office.Interop.PowerPoint.Application applicationObject = null;
                Microsoft.Office.Interop.PowerPoint.Presentation document = null;

                try
                {
                    // Start a new instance of the PowerPoint application
                    Guid g = new Guid("91493441-5A91-11CF-8700-00AA0060263B");
                    Type t = Type.GetTypeFromCLSID(g);
                    applicationObject = (Microsoft.Office.Interop.PowerPoint.Application)Activator.CreateInstance(t);
                }
                catch (Exception exc)
                {
                    return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToInitializeOfficeApp, "PowerPoint", exc);
                }

                try
                {
                    // The presentation is opened read-only, as untitled and without a window.
                    try
                    {
                        // Try to open the document
                        document = applicationObject.Presentations.Open(source, MsoTriState.msoTrue, MsoTriState.msoTrue, MsoTriState.msoFalse);
                    }
                    catch (Exception exc)
                    {
                        return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToOpenOfficeFile, exc.Message, exc);
                    }

                    // The export writes slides only, for screen, without frames or hidden slides,
                    // over the whole range. It keeps document properties, IRM settings and
                    // structure tags, draws fonts that cannot be embedded as bitmaps, and uses no
                    // PDF/A.
                    if (document != null)
                    {
                        try
                        {
                            // Export document
                            document.ExportAsFixedFormat(dest,
                                Microsoft.Office.Interop.PowerPoint.PpFixedFormatType.ppFixedFormatTypeXPS,
                                Microsoft.Office.Interop.PowerPoint.PpFixedFormatIntent.ppFixedFormatIntentScreen,
                                MsoTriState.msoFalse,
                                Microsoft.Office.Interop.PowerPoint.PpPrintHandoutOrder.ppPrintHandoutVerticalFirst,
                                Microsoft.Office.Interop.PowerPoint.PpPrintOutputType.ppPrintOutputSlides,
                                MsoTriState.msoFalse,
                                null,
                                Microsoft.Office.Interop.PowerPoint.PpPrintRangeType.ppPrintAll,
                                string.Empty,
                                true,
                                true,
                                true,
                                true,
                                false,
                                Type.Missing);
                        }
                        catch (Exception exc)
                        {
                            return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToExportToXps, "PowerPoint", exc);
                        }
                    }
                    else
                    {
                        return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToOpenOfficeFile);
                    }
                }
                finally
                {
                    // Close document and PowerPoint application
                    if (document != null)
                    {
                        document.Close();
                        document = null;
                    }

                    // PowerPoint's Close and Quit take no arguments; the same path rules as in the
                    // Word finally apply.
                    if (applicationObject != null)
                    {
                        applicationObject.Quit();
                        applicationObject = null;
                    }

                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            catch (Exception exc)
            {
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToAccessOfficeInterop, "PowerPoint", exc);
            }

            resultFilePath = dest;
            return new OfficeToXpsConversionResult(ConversionResult.OK, dest);
        }


        /// <summary>
        /// Same steps and result codes as ConvertFromWord, using Excel's object model.
        /// </summary>
        private static OfficeToXpsConversionResult ConvertFromExcel(string sourceFilePath, ref string resultFilePath)
        {
            string source = sourceFilePath;
            string dest = String.IsNullOrEmpty(resultFilePath) ? LSDocumentConverter.GetTempXpsFilePath() : resultFilePath;
            Excel.XlFixedFormatType fileFormat = Excel.XlFixedFormatType.xlTypeXPS;
            Excel.XlFixedFormatQuality quality = Excel.XlFixedFormatQuality.xlQualityStandard;
            // ignorePrintAreas true exports whole sheets whatever print areas the workbook sets;
            // quality is standard and document properties are included.
            bool ignorePrintAreas = true;
            bool openAfterPublish = false;
            bool includeDocProps = true;

            try
            {
                Excel.Application applicationObject = null;
                Excel.Workbook document = null;

                try
                {
                    // Start a new instance of the Excel application
                    Guid g = new Guid("00024500-0000-0000-C000-000000000046");
                    Type t = Type.GetTypeFromCLSID(g);
                    applicationObject = (Excel.Application)Activator.CreateInstance(t);
                }
                catch (Exception exc)
                {
                    return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToInitializeOfficeApp, "Excel", exc);
                }

                try
                {
                    try
                    {
                        // Try to open the document
                        document = applicationObject.Workbooks.Open(source, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    }
                    catch (Exception exc)
                    {
                        return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToOpenOfficeFile, exc.Message, exc);
                    }


                    // Only the file name is passed to Open, and the export gives no page range, so
                    // every page is written.
                    if (document != null)
                    {
                        try
                        {
                            // Export document
                            document.ExportAsFixedFormat(fileFormat, dest, quality, includeDocProps, ignorePrintAreas, Type.Missing, Type.Missing, openAfterPublish, Type.Missing);
                        }
                        catch (Exception exc)
                        {
                            return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToExportToXps, "Excel", exc);
                        }
                    }
                    else
                    {
                        return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToOpenOfficeFile);
                    }
                }
                finally
                {
                    // Close document and Excel application
                    if (document != null)
                    {
                        document.Close(Type.Missing, Type.Missing, Type.Missing);
                        document = null;
                    }

                    if (applicationObject != null)
                    {
                        applicationObject.Quit();
                        applicationObject = null;
                    }

                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            catch (Exception exc)
            {
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToAccessOfficeInterop, "Excel", exc);
            }

            resultFilePath = dest;
            return new OfficeToXpsConversionResult(ConversionResult.OK, dest);
        }

        #endregion
    }

}
