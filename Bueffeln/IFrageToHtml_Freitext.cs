/*
 * Marker interface: adds no members to IFrageToHtml, only a separate type.
 */
namespace Bueffeln
{
    public interface IFrageToHtml_Freitext : IFrageToHtml
    {
    }
}
