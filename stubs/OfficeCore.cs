// A plain stand-in for Office's ribbon interfaces (Microsoft.Office.Core), with only the members
// that the add-in and the example call. The host program hands these in; it is not rebuilt here.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }
}
