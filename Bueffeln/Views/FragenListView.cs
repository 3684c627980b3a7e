/*
 * Shows questions in a centred two-column grid, with each item a FragenListItemControl bound to
 * the question's id, text, picture, audio and Free fields. The items come from Model.FragenList on
 * the binding context, which the constructor sets through the virtual SetBindingContext.
 */
using Bueffeln.Controls;
using Bueffeln.Dtos;

using Xamarin.Forms;
namespace Bueffeln.Views
{
    public class FragenListView : ViewBase
    {
        public FragenListView()
        {
            GetMenuHeaderContent().MenuType = MenuType.Close;

            // This virtual call runs in the constructor, so an override runs before a derived
            // constructor's body and must not rely on state set there.
            SetBindingContext();


            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            Content = new CollectionView
            {
                HorizontalOptions = LayoutOptions.Center,
                ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical)
                ,
                ItemTemplate = new DataTemplate(() =>
                {
                    var control = new FragenListItemControl();
                    control.SetBinding(FragenListItemControl.FrageIdProperty, "frage_id");
                    control.SetBinding(FragenListItemControl.TextProperty, "Text");
                    control.SetBinding(FragenListItemControl.BildProperty, "Bild");
                    control.SetBinding(FragenListItemControl.AudioProperty, "Audio");
                    control.SetBinding(FragenListItemControl.FreeProperty, "Free");

                    return control;
                })
            }
            .Bind(Xamarin.Forms.ItemsView.ItemsSourceProperty, "Model.FragenList")
            ;
        }

        /// <summary>
        /// An override can supply another view model, which must expose Model.FragenList for the
        /// grid binding.
        /// </summary>
        public virtual void SetBindingContext()
        {
            BindingContext = new ViewModel.FragenListViewModel();
        }
    }
}
