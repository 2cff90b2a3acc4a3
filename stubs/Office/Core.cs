// Stand-in for Microsoft Office's shared interop types (Microsoft.Office.Core). Office is a host program that
// cannot be had here; only the values LSDocumentConverter passes to PowerPoint.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoFalse,
        msoTrue
    }
}
