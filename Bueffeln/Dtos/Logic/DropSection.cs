/*
 * Five public integer fields, each starting at -1 until assigned.
 */
namespace Bueffeln.Dtos.Logic
{
    public class DropSection
    {
        public int index = -1;
        public int height = -1;
        public int width = -1;
        public int top = -1;
        public int left = -1;
    }

}
