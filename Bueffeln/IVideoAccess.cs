/*
 * Fetches a Video either by parent object id plus file name or by its own id, and counts a Thema's
 * videos.
 */
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface IVideoAccess : IFragenkatalogUpdateAccessBase
    {
        Video GetVideo(string parentObjId, string filename);
        Video GetVideo(string objId);

        int GetAnzahlAlleVideos(string themaId);
    }
}
