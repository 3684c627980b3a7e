/*
 * Shows a transparent-header screen whose only content is a ContentViewSelector that switches
 * views by the bound Model.ViewKey; subclasses may supply their own view model.
 */
using Xamarin.Forms;
using Bueffeln.ViewModel;
using Bueffeln.Controls;

namespace Bueffeln.Views
{
    public class WebSyncView : ViewBase
    {
        public WebSyncView()
        {
            SetHeaderTransparent();

            BindingContext = GetViewModel();

            var container = new ContentViewSelector();
            container.SetBinding(ContentViewSelector.KeyProperty,"Model.ViewKey");

            Content = container;
        }

        protected virtual WebSyncViewModel GetViewModel() => new WebSyncViewModel();
    }
}
