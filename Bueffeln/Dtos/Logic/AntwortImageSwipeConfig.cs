/*
 * Uses public fields, not properties; both strings start empty and index starts at -1.
 */
namespace Bueffeln.Dtos.Logic
{
    public class AntwortImageSwipeConfig
    {
        public string draggableImg = "";
        public int index = -1;
        public string replaceImg = "";
    }
}
