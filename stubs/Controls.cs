// Stand-in for the Ramco VirtualWorks runtime's control types (its assemblies can't be had):
// supaddsuppliermain only names them as return types.
namespace Ramco.VW.RT.Web.Controls
{
    public interface IControl
    {
    }

    public interface IGlobalVariable
    {
    }
}
