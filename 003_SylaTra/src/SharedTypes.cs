/*
 * Shared types: document edit modes with explicit numeric values, document listener callbacks, a
 * one-way WCF command contract, and the possible outcomes of converting an Office file.
 */
using System;
using System.ServiceModel;

namespace SylaTra
{
    /// <summary>
    /// Values are explicit and not contiguous, and declaration order differs from numeric order
    /// (Mode30 comes after Mode299), so casting an arbitrary int or relying on ordinal position can
    /// produce values outside this list.
    /// </summary>
    public enum DocEditMode
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode4 = 4,
        Mode5 = 5,
        Mode10 = 10,
        Mode11 = 11,
        Mode12 = 12,
        Mode13 = 13,
        Mode14 = 14,
        Mode15 = 15,
        Mode201 = 201,
        Mode202 = 202,
        Mode203 = 203,
        Mode210 = 210,
        Mode211 = 211,
        Mode230 = 230,
        Mode231 = 231,
        Mode232 = 232,
        Mode240 = 240,
        Mode241 = 241,
        Mode242 = 242,
        Mode243 = 243,
        Mode244 = 244,
        Mode245 = 245,
        Mode246 = 246,
        Mode247 = 247,
        Mode299 = 299,
        Mode30 = 30,
        Mode50 = 50,
        Mode51 = 51,
        Mode52 = 52,
    }

    public interface IDocumentListener
    {
        void OnPropertyChanged(SylaTraDocument sender, String name, Object oldValue, Object newValue);
        void OnPageAdded(SylaTraDocument sender, SylaTraPage page);
        void OnPageRemoved(SylaTraDocument sender, SylaTraPage page);
        /// <summary>
        /// The meaning of param1 and param2 depends on name, so implementers must branch on name
        /// before using them.
        /// </summary>
        void OnPageModified(SylaTraDocument sender, SylaTraPage page, String name, Object param1, Object param2);
    }

    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IMessages
    {
        /// <summary>
        /// IsOneWay means the caller doesn't wait for the server to process the text and gets no
        /// reply or fault back from the operation.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ReceiveCommandOnServer(string text);
    }

    /// <summary>
    /// OK is the only success value; each other member names the step at which a conversion
    /// stopped.
    /// </summary>
    public enum ConversionResult
    {
        OK,
        InvalidFilePath,
        InvalidFileExtension,
        UnexpectedError,
        ErrorUnableToInitializeOfficeApp,
        ErrorUnableToOpenOfficeFile,
        ErrorUnableToAccessOfficeInterop,
        ErrorUnableToExportToXps
    }
}
