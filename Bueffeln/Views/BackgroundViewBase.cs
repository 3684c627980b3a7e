/*
 * Abstract base for views that draw a background image behind a scrollable content sheet. The
 * constructor chooses the image, makes the header transparent, and builds a two-row grid: a top
 * row holding a rounded edge, whose height follows the background image on every size change, and
 * the subclass content below it. Subclasses provide the binding context and the content through
 * the abstract methods, both of which this constructor calls.
 */
using System;
using System.Threading.Tasks;
using Bueffeln.Controls;
using Bueffeln.Interfaces;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    public abstract class BackgroundViewBase : ViewBase
    {
        private Grid mainGrid;
        private ScrollView scrollView;

        public BackgroundViewBase()
        {
            // Called from the base constructor, so the subclass constructor body has not run yet
            // when SetBindingContext executes.
            this.SetBindingContext();

            // ThemenAuswahlView uses Background.jpg. Container apps use the current topic's banner
            // when the topic has an obj_id, and LernometerBackground.jpg otherwise, which is also
            // the image for every other case.
            if (this.GetType() == typeof(ThemenAuswahlView))
            {
                var background = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Background.jpg");
                this.SetBackgroundImageSource(background);
            }
            else if (BueffelnHelper.GetService<IConfigurationHandler>(true).IsContainerApp())
            {
                Dtos.Database.Thema thema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema(false);
                if (thema.obj_id != null)
                {
                    var background = BueffelnHelper.GetService<IThemaAccess>(true).LoadThemaBanner1(thema.obj_id);
                    this.SetBackgroundImageSource(background);
                }
                else
                {
                    var background = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("LernometerBackground.jpg");
                    this.SetBackgroundImageSource(background);
                }
            }
            else
            {
                 var background = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("LernometerBackground.jpg");
                 this.SetBackgroundImageSource(background);
            }
            this.SetHeaderTransparent();

            this.mainGrid = new Grid() { RowSpacing = 0 };
            this.mainGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            this.mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            this.mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // An 11-unit strip with rounded top corners sits at the bottom of row 0, and its -1
            // bottom margin overlaps the content row by one unit so that no gap shows between
            // them.
            this.mainGrid.Children.Add(new BoxView()
            {
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                CornerRadius = new CornerRadius(10, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 11,
                Margin = new Thickness(0, 0, 0, -1),
                VerticalOptions = LayoutOptions.End
            }, 0, 0);
            this.mainGrid.Children.Add(this.GetContent(), 0, 1);

            this.scrollView = new ScrollView();
            this.scrollView.Content = this.mainGrid;
            this.Content = this.scrollView;
        }

        protected override void OnSizeChanged(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Row 0 takes the height of the background image, or 0 when there is no background
                // image view; the change is made on the main thread.
                GridLength gridLength = this.BackgroundImageView?.GetBackgroundImageHeight(true, false) ?? 0;
                this.mainGrid.RowDefinitions[0].Height = gridLength;
            });
        }

        protected abstract View GetContent();

        protected abstract void SetBindingContext();

        /// <summary>
        /// Scrolls with animation until the element sits at the top of the visible area.
        /// </summary>
        public virtual async Task ScrollToAsync(Element element)
        {
            await this.scrollView.ScrollToAsync(element, ScrollToPosition.Start, true);
        }
    }
}
