/*
 * Wraps an HTML fragment in a full page and shows it in a hybrid web view that passes two
 * JavaScript actions back into C#. When a link callback is given and the fragment does not mention
 * playVideoAction, every anchor is rewritten to send its href to the linkClick action instead of
 * navigating. The playVideoAction action loads a video, its preview image and its file through
 * services, then injects an inline video element into the page by script. The page head combines
 * colour variables, the configured question style and the custom font style.
 */
using System;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class MessageBoxWebView : ContentView
    {
        /// <summary>
        /// Kept as a field so ChangeDivContent can run script in the page after construction.
        /// </summary>
        private HybridWebView webView;

        public MessageBoxWebView(string hinweis, Action<string> linkClicked = null)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            HeightRequest = 500;

            // Inserts the onclick handler right after each "<a", e.g. "<a href='x'>" becomes "<a
            // onclick=\"...\" href='x'>", and returns false so the link is not followed.
            if (linkClicked != null && !hinweis.Contains("playVideoAction"))
            {
                hinweis = hinweis.Replace("<a", "<a onclick=\"javascript:invokeCSharpAction('linkClick', this.href); return false;\" ");
            }

            string html = GetHtmlHeader();
            html += "<div style='padding: 15px;'>";
            html += hinweis;
            html += "</div></body></html>";

            webView = new HybridWebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(7, 7),
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackground,
                Html = html
            };
            // Without a callback, linkClick messages arrive but are ignored through the
            // null-conditional call.
            webView.RegisterAction("linkClick", data =>
            {
                linkClicked?.Invoke(data);
            });
            webView.RegisterAction("playVideoAction", data =>
            {
                PlayVideo(data);
            });

            Content = webView;
        }

        private void PlayVideo(string obj)
        {
            string data = obj;

            // The data must have the form "id|bool", e.g. "abc|true" gives video id "abc" and loop
            // true; a missing second part or text other than a boolean throws.
            bool loop = bool.Parse(data.Split('|')[1]);

            Video video = BueffelnHelper.GetService<IVideoAccess>().GetVideo(data.Split('|')[0]);
            Bild bild = BueffelnHelper.GetService<IBildAccess>().GetVorschauBild(video);
            Datei datei = BueffelnHelper.GetService<IDateiAccess>().GetDatei(video.datei_id);

            // The preview image and the video file are embedded as base64 data URIs, so the
            // complete media bytes end up inside the injected markup.
            string html = "<video class='video' " + (loop ? "loop " : "") + "style='max-width:400px;width:100%' poster='data:" + bild.ContentType + ";base64," + Convert.ToBase64String(bild.Daten) + "' controls autoplay playsinline><source type='" + datei.ContentType + "' src='data:" + datei.ContentType + ";base64," + Convert.ToBase64String(datei.Daten) + "' /></video>";

            // The target element is the one with id "vid_" plus the video id, addressed with a "#"
            // prefix, e.g. "#vid_abc".
            ChangeDivContent("#vid_" + data.Split('|')[0], html);
        }

        private string LoadCustomJs()
        {
            return ""
                + String.Format("var isPruefungsmodus = {0};", (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung ? "true" : "false"))
                + String.Format("var multipleChoiceOnlyOneAnswerPossible = {0};", (BueffelnHelper.GetService<IConfigurationHandler>().GetMultipleChoiceOnlyOneAnswerPossible() ? "true" : "false"))
                + String.Format("var withAnimation = {0};", (DeviceInformationHandler.DeviceInformation.CanSwipeAnimation ? "true" : "false"))
                + String.Format("var allowSwipeNextFrage = {0};", (BueffelnHelper.GetService<IConfigurationHandler>().GetHtmlBlaetternMitSwipeErlauben() ? "true" : "false"))
                + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadCustomJsFromConfig();
        }

        /// <summary>
        /// Returns the page up to the opening of the contentDiv container; the first style block
        /// holds the colour variables and the second holds the configured style followed by the
        /// font style.
        /// </summary>
        public string GetHtmlHeader()
        {
            return "<!DOCTYPE html><html><head><meta charset='UTF-8'><meta name='viewport' content='width=device-width, initial-scale=1.0, user-scalable=no'><style>" + GetCustomeCSS() + "</style><style>" + BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadFrageStyleFromConfig() + BueffelnHelper.GetService<IFontHandler>().GetHtmlStyleForCustomFont() + "</style></head><body class='deselect'><div data-role='page' id='contentDiv' class='ui-content'>";
        }

        /// <summary>
        /// Exposes style colours as CSS custom properties, e.g. the green button colour as --green,
        /// so page styles can refer to var(--green).
        /// </summary>
        public string GetCustomeCSS()
        {
            return ":root {"
                + "--black: " + BueffelnHelper.GetStyle().Black.ToHexString() + ";"
                + "--grey: " + BueffelnHelper.GetStyle().Gray.ToHexString() + ";"
                + "--white: " + BueffelnHelper.GetStyle().White.ToHexString() + ";"
                + "--green: " + BueffelnHelper.GetStyle().BueffelnButton_Green.ToHexString() + ";"
                + "--red: " + BueffelnHelper.GetStyle().BueffelnButton_Red.ToHexString() + ";"
                + "--lightGrey: " + BueffelnHelper.GetStyle().LightGray.ToHexString() + ";"
                + "--lightBlue: " + BueffelnHelper.GetStyle().BueffelnButton_Blue.ToHexString() + ";"
                + "--lightGreen: " + BueffelnHelper.GetStyle().LightGreen.ToHexString() + ";"
                + "}";
        }

        private void ChangeDivContent(string id, string html)
        {
            // Double and single quotes are backslash-escaped so the markup fits inside the
            // double-quoted JavaScript argument; null becomes an empty string.
            string escapedHtml = (html ?? "").Replace("\"", "\\\"").Replace("'", "\\\'");

            string script = String.Format("changeDivContent(\"{0}\", \"{1}\");", id, escapedHtml);
            // Expects the page scripts to provide a changeDivContent(id, html) function.
            webView.InvokeJS(script);
        }
    }
}
