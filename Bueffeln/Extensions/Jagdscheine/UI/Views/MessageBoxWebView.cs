/*
 * Wraps an HTML fragment in a full page and shows it in a HybridWebView. The page uses the
 * configured question stylesheet and custom font, a fixed background and padding, and a
 * right-aligned footer line.
 */
using Bueffeln.Extensions.Jagdscheine;
using Bueffeln.Controls;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Jagdscheine.UI.Views {
	public class MessageBoxWebView : Bueffeln.Views.ViewBase {
		public MessageBoxWebView(string hinweis) {
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;
			string htmlStyle = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadFrageStyleFromConfig();
			string dynamischeFont = BueffelnHelper.GetService<IFontHandler>().GetHtmlStyleForCustomFont();
			// The font style comes after the question stylesheet, so by CSS cascade its rules win
			// over equal rules in the stylesheet.
			string style = "<style>" + htmlStyle + dynamischeFont + "</style>";
			string htmltext = "<html><head>" + style + "</head><body style=\"background-color: #F8F7F4;\"><div style=\"padding: 15px;\">";
			// The fragment is inserted as markup without escaping, so callers must pass ready
			// HTML.
			htmltext += hinweis;
			htmltext += "<div style=\"text-align:right;\"><p style=\"font-family: Verdana, Arial, Helvetica; font-color:#3333333 ; \"><b>&copy Lernkiste</b></p></div></div></body></html>";

			var hybridWbv = new HybridWebView {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Html = htmltext,
			};
			// The web view is the view's only content and fills the space it is given.
			Content = hybridWbv;
		}
	}
}
