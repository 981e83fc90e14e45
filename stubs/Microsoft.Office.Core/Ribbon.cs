// Stands in for Office's ribbon interfaces (Microsoft.Office.Core, office.dll): the add-in hands
// its ribbon XML out through IRibbonExtensibility; Office (the host) calls the callbacks the XML
// names with the IRibbonControl clicked and hands IRibbonUI to the onLoad callback.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }
}
