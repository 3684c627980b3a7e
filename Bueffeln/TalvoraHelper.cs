/*
 * Shortcut helpers over the dependency service: typed service lookup that records the requested
 * interface in the current-state history, settings and style accessors, translation, and Span
 * creation styled from the current style and configured font. Most helpers resolve their service
 * again on each call rather than holding it.
 */
using System;
using Bueffeln.Dtos.Database;
using Bueffeln.Shared;
using Xamarin.Forms;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Logic;

namespace Bueffeln
{
    public static class BueffelnHelper
    {
        public static T GetService<T>(bool setLastServiceCall = true) where T : class
        {
            // Passing false skips the history entry; the error reports use this so that building a
            // report does not change the state they describe.
            if (setLastServiceCall)
            {
                CurrentStateHandler.SetLastServiceCall(typeof(T).FullName);
            }
            return BueffelnDependencyService.Get<T>();
        }

        public static T GetService<T>(Thema thema, bool setLastServiceCall = true) where T : class
        {
            if (setLastServiceCall)
            {
                CurrentStateHandler.SetLastServiceCall(typeof(T).FullName);
            }
            return BueffelnDependencyService.Get<T>(thema);
        }

        public static Settings GetSettings()
        {
            return GetService<ISettingsHandler>().GetSettings();
        }

        public static DbSettings GetDbSettings()
        {
            return GetService<IDbSettingsHandler>().GetSettings();
        }

        public static Bueffeln.Dtos.Logic.Style GetStyle()
        {
            return GetService<IStyleHandler>().Style;
        }

        public static string Translate(string key)
        {
            try
            {
                return GetService<ILanguageHandler>().Translate(key);
            }
            catch (Exception)
            {
                // Any failure, whether in resolving the language service or in translating, gives
                // the fixed text "fehler" instead of an exception.
                return "fehler";
            }
        }

        /// <summary>
        /// The colour of the Style property with that name; Color.Default when the style has none.
        /// </summary>
        public static Color LoadColorFromStyle(string name)
        {
            var property = typeof(Bueffeln.Dtos.Logic.Style).GetProperty(name);
            // A property that is not of type Color makes the cast throw.
            return property == null ? Color.Default : (Color)property.GetValue(GetStyle());
        }

        public static IConfigurationHandler Config()
        {
            return GetService<IConfigurationHandler>();
        }

        public static Span CreateSpan(double fontSize, string text, bool isBold = false)
        {
            Span span = new Span()
            {
                FontSize = fontSize,
                ForegroundColor = GetStyle().DefaultTextColor,
                Text = text
            };
            // On iOS the configured font name is used directly, on UWP and WPF it is prefixed with
            // the bundled font file path, and other platforms keep the default font.
            if (Device.RuntimePlatform == "iOS")
            {
                span.FontFamily = GetService<IConfigurationHandler>().GetFontName();
            }
            if (Device.RuntimePlatform == "UWP" || Device.RuntimePlatform == "WPF")
            {
                span.FontFamily = "/Assets/Fonts/BueffelnFont.ttf#" + GetService<IConfigurationHandler>().GetFontName();
            }

            if (isBold)
                span.FontAttributes = Xamarin.Forms.FontAttributes.Bold;

            return span;
        }

        public static Span CreateSpan(double fontSize, string text, bool isBold, bool isLink)
        {
            Span span = new Span()
            {
                FontSize = fontSize,
                ForegroundColor = GetStyle().DefaultTextColor,
                Text = text
            };
            if (Device.RuntimePlatform == "iOS")
            {
                span.FontFamily = GetService<IConfigurationHandler>().GetFontName();
            }
            if (Device.RuntimePlatform == "UWP" || Device.RuntimePlatform == "WPF")
            {
                span.FontFamily = "/Assets/Fonts/BueffelnFont.ttf#" + GetService<IConfigurationHandler>().GetFontName();
            }

            if (isBold)
                span.FontAttributes = Xamarin.Forms.FontAttributes.Bold;

            if (isLink)
            {
                // A link gets the style's Frage_RichtigBeantwortet colour and an underline, set
                // after the default text colour above.
                span.TextColor = GetStyle().Frage_RichtigBeantwortet;
                span.TextDecorations = TextDecorations.Underline;
            }

            return span;
        }

        public static T OnPlatform<T>(T ios, T android, T windows)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                return ios;
            }
            else if (Device.RuntimePlatform == "Android")
            {
                return android;
            }
            else
            {
                // Every platform other than iOS and Android gets the windows value.
                return windows;
            }
        }
    }
}
