// Stand-in for the outside RichTextBoxToolBar library (assembly RichTextBoxToolBar), which no registry serves:
// the text edit window places it above its RichTextBox and calls nothing on it.
using System.Windows.Controls;

namespace RichTextBoxToolBar
{
    public class RichTextBoxToolBar : ToolBar
    {
    }
}
