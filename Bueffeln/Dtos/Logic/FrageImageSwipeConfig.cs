/*
 * Holds a text, a base image string and a DropSection list; the strings start empty and the list
 * starts empty.
 */
using System.Collections.Generic;

namespace Bueffeln.Dtos.Logic
{
	public class FrageImageSwipeConfig
	{
        public string fragentext { get; set; } = "";
        public string baseImage { get; set; } = "";
        public List<DropSection> dropSections { get; set; } = new List<DropSection>();
    }


}
