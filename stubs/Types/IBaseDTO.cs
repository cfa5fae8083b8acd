// Stand-in for the maker's Sellerix.Types library, which can't be had: only the marker the protocol uses.
namespace Sellerix.Types.Interfaces
{
    /// <summary>
    /// Marker that every data contract sent over the protocol implements.
    /// </summary>
    public interface IBaseDTO
    {
    }
}
