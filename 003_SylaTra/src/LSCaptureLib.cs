/*
 * Declares static extern methods that bind by entry-point name to functions exported by the native
 * lsavc.dll, so managed callers reach the native code directly through P/Invoke. The bindings come
 * in groups of a start call and a stop call, and the combine, link and convert groups also have a
 * progress query, each returning an int. The class keeps no state of its own, so pairing each
 * start with its stop is left to callers.
 */
using System.Runtime.InteropServices;

namespace SylaTra
{
    public class LSCaptureLib
    {
        /// <summary>
        /// CharSet.Auto marshals every string parameter in these bindings as UTF-16 on Windows
        /// NT-based systems.
        /// </summary>
        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "AVCInitProgram")]
        public static extern int AVCInitProgram();

        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "SetCur")]
        public static extern void SetCur(string FileName);

        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "StartRec")]
        public static extern int StartRec(int Width, int Height, int X, int Y, int OutputWidth, int OutputHeight, string FileName,
            int AudioEnabled, int AudioRate, string VideoFileName, string AudioFileName, float f);

        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "StopRec")]
        public static extern int StopRec();

        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "StartCombine")]
        public static extern int StartCombine(string VideoFileName, string AudioFileName, string OutputFileName, float f);

        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "StopCombine")]
        public static extern int StopCombine();

        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "QueryCombineProgress")]
        public static extern int QueryCombineProgress();

        /// <summary>
        /// The whole list of inputs travels as one string, so its separator format is set by the
        /// native side.
        /// </summary>
        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "StartLink")]
        public static extern int StartLink(string LinkList, string OutputFileName, float f);

        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "StopLink")]
        public static extern int StopLink();

        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "QueryLinkProgress")]
        public static extern int QueryLinkProgress();

        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "ConvertMp4ToFlv")]
        public static extern int ConvertMp4ToFlv(string Mp4FileName, string FlvFileName, float f);

        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "StopConvert")]
        public static extern int StopConvert();
        
        [DllImport("lsavc.dll", CharSet = CharSet.Auto, EntryPoint = "QueryConvertProgress")]
        public static extern int QueryConvertProgress();
    }
}
