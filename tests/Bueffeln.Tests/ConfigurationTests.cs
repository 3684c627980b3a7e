/*
 * Checks the service registrations against the services XML that EmbeddedResourceHandler loads:
 * every entry's class must exist in the app assembly and implement the interface named as its
 * ConfigKey. Entries under an Override that carries GruppenKz must resolve for each listed group,
 * and the default must resolve for other groups. Resolve calls BueffelnDependencyService.Get
 * through reflection with a Thema that carries only the group code.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Bueffeln.Dtos.Database;
using Bueffeln.Logic;
using Bueffeln.Shared;
using Xunit;

namespace Bueffeln.Tests
{
    public class ConfigurationTests
    {
        static readonly Assembly App = typeof(Bueffeln.Config.Config).Assembly;

        public ConfigurationTests()
        {
            TestApp.Start();
        }

        static object Resolve(string interfaceName, string gruppenKz)
        {
            // Tries the name as a full type name first, then the first interface in the assembly
            // with that simple name.
            var type = App.GetType(interfaceName) ?? App.GetTypes().First(t => t.IsInterface && t.Name == interfaceName);
            return typeof(BueffelnDependencyService).GetMethod(nameof(BueffelnDependencyService.Get))
                .MakeGenericMethod(type).Invoke(null, new object[] { new Thema { GruppenKz = gruppenKz } });
        }

        [Fact]
        public void RegisterServicesRegistersEveryEntryOfServicesXml()
        {
            RegisterServices.Register();

            var entries = new EmbeddedResourceHandler().LoadServicesFromConfig().Descendants().Where(a => a.Attribute("Class") != null).ToList();
            Assert.NotEmpty(entries);
            foreach (var entry in entries)
            {
                var type = App.GetType(entry.Attribute("Class").Value);
                Assert.True(type != null, entry.Attribute("Class").Value);
                Assert.Contains(entry.Attribute("ConfigKey").Value, type.GetInterfaces().Select(a => a.Name));
            }
        }

        [Fact]
        public void GroupOverrideIsResolvedForAThemaOfThatGroupOnly()
        {
            RegisterServices.Register();

            var document = new EmbeddedResourceHandler().LoadServicesFromConfig();
            // The GruppenKz attribute sits on the parent of each class entry, which is why the
            // group codes are taken from entry.Parent.
            foreach (var entry in document.Descendants("Override").Elements().Where(a => a.Attribute("GruppenKz") != null).Elements())
            {
                var key = entry.Attribute("ConfigKey").Value;
                // A comma-separated list, such as "A,B", is checked group by group.
                foreach (var gruppenKz in entry.Parent.Attribute("GruppenKz").Value.Split(','))
                {
                    Assert.Equal(entry.Attribute("Class").Value, Resolve(key, gruppenKz).GetType().FullName);
                }

                // The expected default is the first entry for the key found among overrides
                // without GruppenKz, and then among the Default entries.
                var defaultClass = document.Descendants("Override").Elements().Where(a => a.Attribute("GruppenKz") == null).Elements().Concat(document.Descendants("Default").Elements()).FirstOrDefault(a => a.Attribute("ConfigKey").Value == key)?.Attribute("Class").Value;
                if (defaultClass != null)
                {
                    // Checked only when a default exists; the group code "OHNE-ERWEITERUNG" is
                    // expected to get it.
                    Assert.Equal(defaultClass, Resolve(key, "OHNE-ERWEITERUNG").GetType().FullName);
                }
            }
        }
    }
}
