/*
 * Names the four possible outcomes of a prompt: cancelled, a keyword, nothing, or accepted.
 */
using System.Windows.Forms;
using Bamboo;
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
