/*
 * Builds a closable detail page whose menu header gets the translated "Info" title, with a
 * full-size hybrid web view rendering HTML bound to Model.Html of its own view model.
 */
using Bueffeln.ViewModel;

using Xamarin.Forms;

namespace Bueffeln.Views
{
    public class FrageDetailView : ViewBase
    {
        public FrageDetailView()
        {
            var viewHeaderText = BueffelnHelper.Translate("Info");

            // The header object is changed in place, and the view keeps no reference to it.
            var HeaderContent = GetMenuHeaderContent();
            HeaderContent.MenuType = MenuType.Close;
            HeaderContent.HeaderText = viewHeaderText;

            BindingContext = new FrageDetailViewModel();
            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            Content = new Bueffeln.Controls.HybridWebView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand }
            .Bind(Controls.HybridWebView.HtmlProperty , "Model.Html");
        }
    }
}
