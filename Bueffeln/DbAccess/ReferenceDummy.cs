/*
 * Declares an empty public class with no members or behaviour.
 */
namespace Bueffeln.DbAccess
{
    public class ReferenceDummy
    {
    }
}
