/*
 * Declares generic update, insert, and delete-by-id calls for web service data.
 */
namespace Bueffeln
{
    public interface IFragenkatalogUpdateAccessBase
    {
        void UpdateFromWebService<T>(T obj);
        void InsertFromWebService(object obj);
        void DeleteFromWebService(string objId);
    }
}
