/*
 * Keeps one shared, process-wide CurrentState snapshot of what the app is doing, for diagnostic
 * reports. The static constructor creates it and its two history lists before any setter runs. The
 * Set and Add methods update it as screens, service lookups and network checks happen, and each
 * swallows its own errors. GetCurrentStateString reads the snapshot back, plus a few live service
 * values, as one line per value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos.Gui;
using Xamarin.Forms;

namespace Bueffeln
{
    public static class CurrentStateHandler
    {
        public static CurrentState CurrentState { get; set; }

        static CurrentStateHandler()
        {
            // The lists must exist here because the Set methods only ever insert into them and
            // never create them.
            CurrentState = new CurrentState();
            CurrentState.LastServiceCallHistory = new List<string>();
            CurrentState.LastViewKeylHistory = new List<string>();
            // MinValue makes the first AddDebugInfo call start a fresh text instead of appending
            // to an older one.
            CurrentState.DebugInfoStart = DateTime.MinValue;
        }

        public static void AddDebugInfo(string info)
        {
            try
            {
                if (!string.IsNullOrEmpty(info))
                {
                    // Entries are joined only while the previous entry is less than a minute old.
                    // Example: "a" at t=0s and "b" at t=30s give "a :: b", while "c" at t=120s
                    // replaces everything with "c".
                    if (CurrentState.DebugInfoStart > DateTime.Now.AddMinutes(-1))
                    {
                        CurrentState.DebugInfo += " :: " + info;
                    }
                    else
                    {
                        CurrentState.DebugInfo = info;
                    }

                    // The window is measured from the latest entry, so a steady stream of entries
                    // keeps extending the same text.
                    CurrentState.DebugInfoStart = DateTime.Now;
                }
            }
            catch (Exception)
            {
                // kann man nix machen einfach schlucken
            }
        }

        public static void SetLastServiceCall(string service)
        {
            CurrentState.LastServiceCall = service;
            try
            {
                // These four service names are left out of the history, so only other lookups fill
                // its ten slots.
                var anzeigen = new string[] { "Bueffeln.IEmbeddedResourceHandler", "Bueffeln.IConfigurationHandler", "Bueffeln.IStyleHandler", "Bueffeln.ILanguageHandler" };
                if (!anzeigen.Contains(service))
                {
                    // Newest first: the list is inserted at index 0, and when an 11th entry
                    // arrives the oldest one at index 10 is dropped, so at most ten remain.
                    CurrentState.LastServiceCallHistory.Insert(0, service);
                    if (CurrentState.LastServiceCallHistory.Count > 10)
                    {
                        CurrentState.LastServiceCallHistory.RemoveAt(10);
                    }
                }
            }
            catch (Exception)
            {
                // kann man nix machen einfach schlucken
            }

        }

        public static void SetLastViewKey(string viewKey)
        {
            CurrentState.ViewKey = viewKey;
            try
            {
                // Uses the same newest-first, ten-entry cap as the service history, and repeats of
                // the same key are kept.
                CurrentState.LastViewKeylHistory.Insert(0, viewKey);
                if (CurrentState.LastViewKeylHistory.Count > 10)
                {
                    CurrentState.LastViewKeylHistory.RemoveAt(10);
                }
            }
            catch (Exception)
            {
                // kann man nix machen einfach schlucken
            }
        }

        public static void SetNetworkValues()
        {
            // "Error" remains as the value whenever one of the network queries below throws.
            CurrentState.ConnectionUsed = "Error";
            try
            {
                CurrentState.WifiEnabled = Bueffeln.BueffelnHelper.GetService<INetworkHandler>().IsWiFiEnabled();
                CurrentState.MobileDataEnabled = Bueffeln.BueffelnHelper.GetService<INetworkHandler>().IsMobileEnabled();
                CurrentState.IsConnected = Bueffeln.BueffelnHelper.GetService<INetworkHandler>().IsInternetAvailable();

                string connectionUsed = "None";
                if (CurrentState.IsConnected && CurrentState.MobileDataEnabled)
                {
                    connectionUsed = "MobileData";
                }

                // Wifi is checked last, so it wins when both Wifi and mobile data are enabled
                // while connected. With no connection the value stays "None".
                if (CurrentState.IsConnected && CurrentState.WifiEnabled)
                {
                    connectionUsed = "Wifi";
                }

                CurrentState.ConnectionUsed = connectionUsed;
            }
            catch (Exception)
            {
                // kann man nix machen einfach schlucken
            }
        }

        public static string GetCurrentStateString()
        {
            string result = "";
            if (CurrentState != null)
            {
                result += "ViewKey: " + CurrentState.ViewKey + System.Environment.NewLine;
                result += "OverlayViewKey: " + CurrentState.OverlayViewKey + System.Environment.NewLine;
                result += "CurrentFrageId: " + CurrentState.CurrentFrageId + System.Environment.NewLine;
                result += "LastServiceCall: " + CurrentState.LastServiceCall + System.Environment.NewLine;
                try
                {
                    result += "LastViewKey: " + CurrentState.ViewKey + System.Environment.NewLine;
                    // Aggregate throws on an empty history; the catch then drops only this line,
                    // because the LastViewKey line has already been appended.
                    result += "LastViewKeyHistory: " + CurrentState.LastViewKeylHistory.Aggregate((i, j) => i + ";" + j) + System.Environment.NewLine;
                }
                catch (Exception)
                {
                    // kann man nix machen einfach schlucken
                }
                try
                {
                    // This lookup uses the default argument, so building the report also records
                    // IFrageReihenfolgeHandler as the last service call.
                    result += "HasInitData: " + BueffelnHelper.GetService<IFrageReihenfolgeHandler>().HasInitData.ToString() + System.Environment.NewLine;
                }
                catch (Exception)
                {
                    // kann man nix machen einfach schlucken
                }

                result += "IsMenuOpen: " + CurrentState.IsMenuOpen.ToString() + System.Environment.NewLine;
                result += "IsOverlayOpen: " + CurrentState.IsOverlayOpen.ToString() + System.Environment.NewLine;

                // The label is written before the lookup, so a failing lookup leaves the label
                // with an empty value.
                result += "AnzahlStarts: ";
                try
                {
                    result += BueffelnHelper.GetService<ISettingsHandler>(false).GetSettings().AnzahlStarts.ToString();
                }
                catch { }

                result += System.Environment.NewLine;
                result += "IsConnected: " + CurrentState.IsConnected.ToString() + System.Environment.NewLine;
                result += "WifiEnabled: " + CurrentState.WifiEnabled.ToString() + System.Environment.NewLine;
                result += "MobileDataEnabled: " + CurrentState.MobileDataEnabled.ToString() + System.Environment.NewLine;
                result += "ConnectionUsed: " + CurrentState.ConnectionUsed + System.Environment.NewLine;
                try
                {
                    // Shows debug text only while its latest entry is under a minute old, which is
                    // the same window AddDebugInfo uses.
                    if (CurrentState.DebugInfoStart > DateTime.Now.AddMinutes(-1))
                    {
                        result += "DebugInfo: " + CurrentState.DebugInfo + System.Environment.NewLine;
                    }
                }
                catch (Exception)
                {
                    // kann man nix machen einfach schlucken
                }

                result += "Uptime [min]: ";
                try
                {
                    // A stored start date that is not after 2000-01-01 is treated as unset and
                    // reported as "0".
                    if (BueffelnHelper.GetService<ISettingsHandler>(false).GetSettings().LastAppStart > new DateTime(2000, 1, 1))
                    {
                        result += (DateTime.Now - BueffelnHelper.GetService<ISettingsHandler>(false).GetSettings().LastAppStart).TotalMinutes.ToString();
                    }
                    else
                    {
                        result += "0";
                    }
                }
                catch { }
                result += System.Environment.NewLine;
            }
            return result;
        }
    }
}
