/*
 * Marker interface: adds no members to Interfaces.IFrageHtmlBase, only a separate type.
 */
namespace Bueffeln
{
    public interface IFrageHtmlZuordnung : Interfaces.IFrageHtmlBase
    {
    }
}
