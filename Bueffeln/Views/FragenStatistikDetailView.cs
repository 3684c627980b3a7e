/*
 * Builds a page listing per-question statistics: it creates its own view model as binding context
 * and shows a vertical repeater fed from the view model's Model.FragenList, where each item is
 * drawn by a control whose number, id, score, type and text are bound to that item's fields.
 */
using Bueffeln.Controls;
using Bueffeln.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    public class FragenStatistikDetailView : ViewBase
    {
        public FragenStatistikDetailView()
        {
            GetMenuHeaderContent().MenuType = MenuType.HeaderWithBackButtonAndIcon;
            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            // The repeater, once set as Content, inherits this context, so its binding paths below
            // resolve against this view model.
            BindingContext = new FragenStatistikDetailViewModel();
            var repeater = new RepeaterViewLargeDataVertical();
            // Each item's control binds against that item rather than the page's view model.
            repeater.ItemTemplate = new DataTemplate(() =>
            {
                var theView = new FragenStatistikDetailItemControl();
                theView.SetBinding(FragenStatistikDetailItemControl.NrProperty, "Nr");
                theView.SetBinding(FragenStatistikDetailItemControl.OrgIdProperty, "OrgId");
                theView.SetBinding(FragenStatistikDetailItemControl.ScoreProperty, "Score");
                theView.SetBinding(FragenStatistikDetailItemControl.FragentypProperty, "Fragentyp");
                theView.SetBinding(FragenStatistikDetailItemControl.FragenTextProperty, "Frage");
                return theView;
            });

            repeater.SetBinding(RepeaterViewLargeDataVertical.ItemsSourceProperty, "Model.FragenList");
            repeater.SetBinding(RepeaterViewLargeDataVertical.SelectedItemProperty, "TapCommand");
            Content = repeater;
        }
    }
}
