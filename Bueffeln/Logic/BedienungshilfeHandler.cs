/*
 * Builds the list of help entries from an XML document supplied by the embedded-resource service.
 * Each BedienungshilfeItem element becomes one entry with a header, a text and an image. The first
 * entry headed LBL_LERNSYNC is dropped when the configuration turns off the learning-state sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bueffeln.Dtos.Gui;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class BedienungshilfeHandler : IBedienungshilfeHandler
    {
        public List<Bedienungshilfe> LoadBedienungshilfe()
        {
            var doc = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadBedienungshilfeFromConfig();

            // Every item needs Header, Text and Picture attributes, because a missing attribute
            // makes Value throw. Line feeds in the text are turned into spaces.
            var items = doc.Descendants("BedienungshilfeItem").Select(a => new Bedienungshilfe
            {
                HeaderText = a.Attribute("Header").Value,
                Text = a.Attribute("Text").Value.Replace("\n", " "),
                Picture =BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig(a.Attribute("Picture").Value)
            }).ToList();

            if (!BueffelnHelper.GetService<IConfigurationHandler>().ShowLernstandSync())
            {
               var lernstandInfo =  items.FirstOrDefault(a => a.HeaderText == "LBL_LERNSYNC");
                if(lernstandInfo!=null)
                    items.Remove(lernstandInfo);
            }

            return items;
        }
    }
}
