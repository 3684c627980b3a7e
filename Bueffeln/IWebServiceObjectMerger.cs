/*
 * Updates a database object from a web service object of the same generic type.
 */
namespace Bueffeln
{
    public interface IWebServiceObjectMerger
    {
        void UpdateDbObjectFromWsObject<type>(type dbObject, type wsObject);
    }
}
