/*
 * Resolves services for an interface type, one cached instance per group key and interface.
 * Register records implementing types keyed by config key and group key. Get picks the group key
 * from the given or current theme, then looks for a cached instance, then creates one from a
 * registered type of that group. If that fails it falls back to the group-less default, and
 * finally to the Xamarin.Forms DependencyService global instance.
 */
using Bueffeln.Dtos.Database;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Bueffeln.Shared
{
    public static class BueffelnDependencyService
    {
        public static void Register(string configKey, string gruppenKz, Type type)
        {
            lock (_lock)
            {
                // The first registration of a config key and group key pair wins, and later ones
                // with the same pair are ignored. The type's interfaces are captured once here for
                // matching in FindType.
                if (serviceTypes.FirstOrDefault(a => a.ConfigKey == configKey && a.GruppenKz == gruppenKz) == null)
                {
                    serviceTypes.Add(new ServiceType() { ConfigKey = configKey, GruppenKz = gruppenKz, Type = type, ImplementedInterfaces = type.GetTypeInfo().ImplementedInterfaces.ToList() });
                }
            }
        }

        public static T Get<T>(Thema thema = null)
            where T : class
        {
            string gruppenKz = thema?.GruppenKz ?? "";


            if (thema == null)
            {
                // Without a theme, the group key comes from an already created IThemaAccess
                // instance, if there is one; otherwise the empty group key is used.
                var themaAccess = serviceInstances.FirstOrDefault(a => a.Instanz is IThemaAccess)?.Instanz as IThemaAccess;
                if (themaAccess != null)
                {
                    thema= themaAccess.GetThemaDependencyService();
                    gruppenKz = thema?.GruppenKz ?? "";
                }
            }



            T result = null;
            lock (_lock)
            {
                // An instance is created once per group key and interface and then returned on
                // every later call.
                result = serviceInstances.FirstOrDefault(a => a.GruppenKz == gruppenKz && a.Interface == typeof(T))?.Instanz as T;
                // wenn unserer Gruppenkennzeichen nicht in der Instanz liegt, dann integrieren
                if (result == null)
                {
                    var serviceType = FindType<T>(gruppenKz);
                    if (serviceType != null)
                    {
                        result = Activator.CreateInstance(serviceType.Type) as T;
                        serviceInstances.Add(new ServiceInstanz() { GruppenKz = gruppenKz, Interface = typeof(T), Instanz = result });
                    }
                }
                // falls für das Gruppenkennzeichen keine Implementierung vorhanden ist, dann schaue nach einem Standard Service ohne Gruppenkennzeichen
                if (result == null)
                {
                    result = serviceInstances.FirstOrDefault(a => string.IsNullOrEmpty(a.GruppenKz) && a.Interface == typeof(T))?.Instanz as T;
                    if (result == null)
                    {
                        var serviceType = FindType<T>("");
                        if (serviceType != null)
                        {
                            result = Activator.CreateInstance(serviceType.Type) as T;
                            // The default instance is cached under the requested group key, so the
                            // next call for that group finds it in the first lookup. Each group
                            // key therefore gets its own instance.
                            serviceInstances.Add(new ServiceInstanz() { GruppenKz = gruppenKz, Interface = typeof(T), Instanz = result });
                        }
                    }
                }
            }

            if (result == null)
            {
                // Only reached when no registered type matches either the group or the default, or
                // when creation yields null.
                result = DependencyService.Get<T>(DependencyFetchTarget.GlobalInstance);
            }

            return result;
        }

        /// <summary>
        /// The class registered under the interface's own name wins over another class that only
        /// also implements it (a subclass of the registered one, say).
        /// </summary>
        private static ServiceType FindType<T>(string gruppenKz)
        {
            // A null group key in a registration counts as the empty group. Example: if two types
            // in group "" implement IFoo and one was registered as "IFoo", that one is returned.
            var candidates = serviceTypes.Where(a => (a.GruppenKz ?? "") == gruppenKz && a.ImplementedInterfaces.Any(b => b == typeof(T))).ToList();
            return candidates.FirstOrDefault(a => a.ConfigKey == typeof(T).Name) ?? candidates.FirstOrDefault();
        }

        private static ConcurrentBag<ServiceType> serviceTypes = new ConcurrentBag<ServiceType>();
        private static ConcurrentBag<ServiceInstanz> serviceInstances = new ConcurrentBag<ServiceInstanz>();

        private static object _lock = new object();

        private class ServiceInstanz
        {
            public string GruppenKz { get; set; }
            public Type Interface { get; set; }
            public object Instanz { get; set; }
        }
        private class ServiceType
        {
            public string ConfigKey { get; set; }
            public string GruppenKz { get; set; }
            public Type Type { get; set; }
            public List<Type> ImplementedInterfaces { get; set; } = new List<Type>();
        }

    }
}
