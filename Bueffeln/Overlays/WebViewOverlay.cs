/*
 * Shows caller-supplied HTML from the static Html in a HybridWebView and lets the page swap a
 * placeholder for a playable video. When the page calls playVideoAction with a video id, PlayVideo
 * loads the video, its preview image and its file, builds an inline base64 video tag and injects
 * it through the page's changeDivContent. Both static properties must be set before construction,
 * and a non-empty MenuHeaderText replaces the header text.
 */
using System;
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public class WebViewOverlay : OverlayBase
    {
        public static string MenuHeaderText { get; set; }
        public static string Html { get; set; }
        private HybridWebView hybridWebView;

        public WebViewOverlay() : base()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            Grid grid = new Grid();

            hybridWebView = new HybridWebView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Html = WebViewOverlay.Html
            };

            hybridWebView.RegisterAction("playVideoAction", (string data) => { PlayVideo(data); });

            grid.Children.Add(hybridWebView);

            Content = grid;
        }

        private void PlayVideo(string obj)
        {
            Video vid = BueffelnHelper.GetService<IVideoAccess>().GetVideo(obj);
            Bild img = BueffelnHelper.GetService<IBildAccess>().GetVorschauBild(vid);
            Datei dat = BueffelnHelper.GetService<IDateiAccess>().GetDatei(vid.datei_id);

            string videoHtml ="<video class='video' style='max-width:400px;width:100%' poster='data:" + img.ContentType + ";base64," + Convert.ToBase64String(img.Daten) + "' controls autoplay playsinline>" +
                                "<source type='" + dat.ContentType + "' src='data:" + dat.ContentType + ";base64," + Convert.ToBase64String(dat.Daten) + "' />" +
                              "</video>";

            // The target selector is "#vid_" followed by the id, so id "7" gives "#vid_7".
            this.ChangeDivContent("#vid_" + obj, videoHtml);
        }

        private void ChangeDivContent(string id, string html)
        {
            // Escapes both quote kinds so the HTML fits inside the double-quoted JavaScript string
            // literal, and null becomes an empty string.
            string temp = (html ?? "").Replace("\"", "\\\"").Replace("'", "\\'");
            string jsFunction = string.Format("changeDivContent(\"{0}\", \"{1}\");", id, temp);
            hybridWebView.InvokeJS(jsFunction);
        }

        protected override MenuHeaderContent LoadMenuHeaderContent()
        {
            MenuHeaderContent menu = base.LoadMenuHeaderContent();
            if (!string.IsNullOrEmpty(WebViewOverlay.MenuHeaderText))
            {
                menu.HeaderText = WebViewOverlay.MenuHeaderText;
            }
            return menu;
        }
    }
}
