/*
 * Marker interface: adds no members to IFrageStateResolver, only a separate type.
 */
namespace Bueffeln
{
    public interface IFrageStateResolver_SwipePoolLetters : IFrageStateResolver
    {
    }
}
