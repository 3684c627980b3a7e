/*
 * Builds the start screen as a FlipView of four pages. The first page shows a welcome image over a
 * label, the next two each show one label, and the last page is the base class's own start layout.
 * The welcome image's margin follows layoutMarginTop and layoutMarginLeft, which are reapplied on
 * resize. SetMarginTopAndLeft runs whenever the flip view changes size. On UWP a tap anywhere on
 * the flip view moves to the next page.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Logic;
using Bueffeln.Extensions.ObdaRex.UI.ViewModel;
using Bueffeln.Logic;
using Bueffeln.Views;
using Xamarin.Forms;
using static Bueffeln.Controls.FlipView;
using View = Xamarin.Forms.View;
using Bueffeln.Extensions.ObdaRex.Controls;
using Bueffeln.Extensions.ObdaRex.Model;
using Bueffeln.Controls;
using Bueffeln.Extensions.ObdaRex.Logic;
using Bueffeln.Converter;
using Bueffeln.Interfaces;

namespace Bueffeln.Extensions.ObdaRex.UI.Views
{
    public class StartView : Bueffeln.Views.StartView
    {
        /// <summary>
        /// Overrides the base start layout. The base version is still reached, but only as the
        /// fourth page through GetSubView4.
        /// </summary>
        protected override View GetBaseLayout()
        {
            // The order of Views is the page order. FlipViewIndex(0, false) starts the flip view
            // on the first page, the welcome image.
            FlipView flipview = new FlipView
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundImage = ExtensionResources.LoadImageSource("AppStart.jpg"),
                BackgroundImageSourceSize = new Size(4000, 1000),
                ViewSpacing = 10,
                Views =
                {
                    GetSubView1(), GetSubView2(), GetSubView3(), GetSubView4()
                },
                ViewIndex = new FlipViewIndex(0, false)
            };

            // Each size change of the flip view calls SetMarginTopAndLeft, so the margins can be
            // recomputed for the new size.
            flipview.SizeChanged += delegate 
            {
                SetMarginTopAndLeft();
            };

            // Only UWP gets this recognizer, and there a tap calls Next with autoflow set. Other
            // platforms add no gesture here.
            if (Device.RuntimePlatform == "UWP")
            {
                TapGestureRecognizer swipeLeftGR = new TapGestureRecognizer();
                swipeLeftGR.Tapped += delegate 
                {
                    flipview.Next(autoflow: true);
                };
                flipview.GestureRecognizers.Add(swipeLeftGR);

            }
            return flipview;
        }

        private StackLayout GetSubView1()
        {
            StackLayout stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            Image img = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = ExtensionResources.LoadImageSource("Willkommens_Schriftzug.png")
            };
            stackLayout.Children.Add(img);

            // The margin is read from layoutMarginTop and layoutMarginLeft on every resize of this
            // page. It therefore uses their values at that moment, not at construction.
            stackLayout.SizeChanged += delegate
            {
                img.Margin = new Thickness { Top = layoutMarginTop, Left = layoutMarginLeft };
            };

            // EndAndExpand moves the label to the bottom of the page, below the image at the top.
            View label = GetLabel("StartView_Bueffeln");
            label.VerticalOptions = LayoutOptions.EndAndExpand;
            stackLayout.Children.Add(label);

            return stackLayout;
        }

        /// <summary>
        /// Builds a page with one label pinned to the bottom by EndAndExpand. It matches
        /// GetSubView3 except for the text key.
        /// </summary>
        private ContentView GetSubView2()
        {
            return new ContentView
            {
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Children =
                    {
                        GetLabel("StartView_Probelernen")
                    }
                }
            };
        }

        private ContentView GetSubView3()
        {
            return new ContentView
            {
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Children =
                    {
                        GetLabel("StartView_ZurueckAuswahl")
                    }
                }
            };
        }

        /// <summary>
        /// The last page is the layout the base class would have shown on its own.
        /// </summary>
        private View GetSubView4()
        {
            return base.GetBaseLayout();
        }
    }
}
