using System.Windows.Forms;
using Bamboo;
using mdPoint = System.Windows.Forms.MouseEventArgs;
namespace Cherry
{
    public enum PromptStatus
    {
        Cancel,
        Keyword,
        None,
        OK
    }
}
