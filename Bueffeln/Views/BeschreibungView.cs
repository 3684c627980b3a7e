/*
 * Shows a full-size hybrid web view whose HTML is bound to Model.Html of a description view model
 * created in the constructor.
 */
using Xamarin.Forms;
namespace Bueffeln.Views
{
    public class BeschreibungView : ViewBase
    {
        public BeschreibungView()
        {
            BindingContext = new ViewModel.BeschreibungPageViewModel();
            Content = new Bueffeln.Controls.HybridWebView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand }
            .Bind(Controls.HybridWebView.HtmlProperty, "Model.Html");
        }
    }
}
