/*
 * Declares building a filter string for a thema id, empty by default.
 */
namespace Bueffeln
{
    public interface IKapitelFilterHandler
    {
        string GetFilter(string themaId = "");
    }
}
