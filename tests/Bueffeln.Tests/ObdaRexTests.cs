using System;
using System.IO;
using Bueffeln.Dtos.Database;
using Bueffeln.Platform;
using Xunit;
using ObdaRexConfigurationHandler = Bueffeln.Extensions.ObdaRex.Logic.ConfigurationHandler;

namespace Bueffeln.Tests
{
    public class ObdaRexTests
    {
        const string FreizeitUndNatur = "8b18baca-d7d0-4aee-ac03-3a6c743fc705";

        [Fact]
        public void AreaEntryOfOverrideXmlWinsOverTheDefaultOnlyForTopicsOfThatArea()
        {
            var folder = Path.Combine(Path.GetTempPath(), "bueffeln-obdarex-" + Guid.NewGuid().ToString("N"));
            PlatformInit.Init(folder);
            Bueffeln.Logic.FileHandler.AppDataFolder = folder;
            App.Initialize(null);
            // two topics as the topic-list update stores them: one of the area Override.xml names, one of another area
            BueffelnHelper.GetService<IThemaAccess>().InsertFromWebService(new Thema { obj_id = "T-OR-1", Bezeichnung = "Erste Hilfe", Gebiet_id = FreizeitUndNatur });
            BueffelnHelper.GetService<IThemaAccess>().InsertFromWebService(new Thema { obj_id = "T-OR-2", Bezeichnung = "Geografie", Gebiet_id = "G-ALLGEMEIN" });

            var config = new ObdaRexConfigurationHandler();
            config.ChangeConfigurationThema("T-OR-1");
            Assert.Equal("FREIZEIT2025", config.GetGutscheincode());
            Assert.Equal("BUEFFELN2024", config.GetConfigNodeValue("Gutscheincode"));
            Assert.Equal("Bueffeln.Extensions.ObdaRex.UI.Views.ThemenAuswahlView", config.GetPluginViewAttribute("ThemenAuswahlView", ""));
            Assert.Equal("Bueffeln.Views.LernenView", config.GetPluginViewAttribute("LernenView", ""));

            config.ChangeConfigurationThema("T-OR-2");
            Assert.Equal("BUEFFELN2024", config.GetGutscheincode());
            Assert.Equal("Bueffeln.Views.ThemenAuswahlView", config.GetPluginViewAttribute("ThemenAuswahlView", ""));
        }
    }
}
