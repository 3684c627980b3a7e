/*
 * Registers implementation types with BueffelnDependencyService, taken either from caller-supplied
 * elements or from the embedded services configuration, where Override entries can replace Default
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bueffeln.Dtos;
using Bueffeln.Shared;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public static class RegisterServices
    {
        /// <summary>
        /// Without services, the entries of Services.xml; else the given Service elements, for
        /// every group.
        /// </summary>
        public static void Register(List<XElement> services = null)
        {
            // Caller-supplied elements get an empty third item; a missing Class or ConfigKey
            // attribute makes .Value throw.
            foreach (var register in services?.Select(a => new Tuple<string, string, string>(a.Attribute("Class").Value, a.Attribute("ConfigKey").Value, "")) ?? GetBasisServices())
            {
                var type = register.Item1;
                var configKey = register.Item2;

                // Split(',') on an empty string still yields one empty entry, so each tuple is
                // registered at least once.
                foreach (var interfaceName in register.Item3.Split(','))
                {
                    // Type.GetType needs an assembly-qualified name unless the type is in the
                    // calling assembly or mscorlib. An unknown type aborts the run, but entries
                    // registered before it stay registered.
                    var typeOfClass = Type.GetType(type);
                    if (typeOfClass != null)
                    {
                        BueffelnDependencyService.Register(configKey, interfaceName, typeOfClass);
                    }
                    else
                    {
                        throw new NullReferenceException("RegisterServices: Type not found: " + type);
                    }
                }
            }
        }

        private static List<Tuple<string, string, string>> GetBasisServices()
        {
            var document = new EmbeddedResourceHandler().LoadServicesFromConfig();

            // Takes the elements two levels below Override, each carrying its parent's GruppenKz
            // or an empty string.
            var overrideServices = (from xel1 in document.Descendants("Override").OfType<XElement>().Nodes().OfType<XElement>().Nodes().OfType<XElement>()
                                    select new Tuple<string, string, string>(xel1.Attribute("Class").Value, 
                                                                              xel1.Attribute("ConfigKey").Value, 
                                                                                             xel1.Parent.Attribute("GruppenKz")?.Value ?? ""));

            // A Default entry is dropped only when an override has the same ConfigKey and no
            // GruppenKz. A Default A and an Override A in group X are both kept.
            var defaultServices = (from xel in document.Descendants("Default").OfType<XElement>().Nodes().OfType<XElement>()
                                   select new Tuple<string, string, string>(xel.Attribute("Class").Value, 
                                                                            xel.Attribute("ConfigKey").Value, 
                                                                            "")).Where(a => !overrideServices.Any(o => o.Item2 == a.Item2 && o.Item3 == a.Item3));

            return overrideServices.Concat(defaultServices).ToList();
        }
    }
}
