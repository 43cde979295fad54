// Stands in for office (Microsoft.Office.Core), the interop declarations of the type library
// shared by the Office programs. Declarations only: the one enum that CalroNex passes to and
// reads from PowerPoint.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoTriStateMixed = -2
    }
}
