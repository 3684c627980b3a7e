/*
 * Builds a legal-information page with three accordion header buttons stacked in an absolute
 * layout and one shared web view that shows the HTML of whichever section is expanded. Each
 * button's ExpandCommand passes a bool. Expanding a section collapses the other two, recomputes
 * the layout and rebinds the web view's Html to the matching view-model property.
 * SetAbsoluteLayout places the web view directly below the expanded header, pushes the remaining
 * headers below it, and pins two shadows and a separator line to the web view's edges. The layout
 * is recomputed on every size change because the positions depend on the buttons' measured
 * heights.
 */
using System;
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.ViewModel;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Bueffeln.Views
{
    public class RechtlichesView : ViewBase
    {
        private AccordionItemHeaderButton impressumButton;
        private AccordionItemHeaderButton datenschutzButton;
        private AccordionItemHeaderButton agbButton;
        private HybridWebView webView;
        private SeparatorLine line;
        private FooterSchatten startSchatten;
        private FooterSchatten endSchatten;
                
        public RechtlichesView()
        {
            SetHeaderContent();

            BindingContext = GetViewModel();
            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            var layout = new AbsoluteLayout();

            impressumButton = new AccordionItemHeaderButton()
            {
                HeaderText = BueffelnHelper.Translate("Impressum"),
                IsExpanded = true,
                ExpandCommand = new Command(impressumButton_Clicked),
                HeightRequest = 70,
            };

            // Impressum gets fixed bounds at the top: y 0, full proportional width and a height of
            // 70. SetAbsoluteLayout never moves this button, so it stays first whatever is
            // expanded.
            layout.Children.Add(impressumButton, new Rectangle(0, 0, 1, impressumButton.HeightRequest), AbsoluteLayoutFlags.WidthProportional);

            datenschutzButton = new AccordionItemHeaderButton()
            {
                HeaderText = BueffelnHelper.Translate("Datenschutz"),
                ExpandCommand = new Command(datenschutzButton_Clicked),
                HeightRequest = 70,
              
            };

            // No bounds are set here; SetAbsoluteLayout assigns them once OnSizeChanged runs.
            layout.Children.Add(datenschutzButton);
            AbsoluteLayout.SetLayoutFlags(datenschutzButton, AbsoluteLayoutFlags.WidthProportional);


            agbButton = new AccordionItemHeaderButton()
            {
                HeaderText = BueffelnHelper.Translate("AGB"),
                ExpandCommand = new Command(agbButton_Clicked),
                HeightRequest = 70,
            };


            layout.Children.Add(agbButton);
            AbsoluteLayout.SetLayoutFlags(agbButton, AbsoluteLayoutFlags.WidthProportional);

            webView = new HybridWebView();
            // The initial binding matches the Impressum section, which starts expanded.
            webView.SetBinding(HybridWebView.HtmlProperty, new Binding("Model.ImpressumHtml"));
            

            layout.Children.Add(webView);
            AbsoluteLayout.SetLayoutFlags(webView, AbsoluteLayoutFlags.WidthProportional);

            startSchatten = new FooterSchatten()
            {
                IsVisible = true,                
            };

            layout.Children.Add(startSchatten);
            AbsoluteLayout.SetLayoutFlags(startSchatten, AbsoluteLayoutFlags.WidthProportional);

            // The 180° rotation flips this shadow so it can sit at the web view's bottom edge.
            endSchatten = new FooterSchatten()
            {
                IsVisible = true,
                Rotation = 180
            };

            layout.Children.Add(endSchatten);
            AbsoluteLayout.SetLayoutFlags(endSchatten, AbsoluteLayoutFlags.WidthProportional);


            line = new SeparatorLine(true, true);


            layout.Children.Add(line);
            AbsoluteLayout.SetLayoutFlags(line, AbsoluteLayoutFlags.WidthProportional);

            // When opened from the profile view, the page starts on Datenschutz instead. The
            // handler call collapses Impressum and rebinds the HTML. The flag is then reset, so
            // later visits default to Impressum again.
            if (CalledFromConnector.GetCalledFrom("MessageBoxSupportView") == CalledFrom.ProfileView)
            {
                datenschutzButton.IsExpanded = true;
                datenschutzButton_Clicked(true);
                CalledFromConnector.SetCalledFrom("MessageBoxSupportView", CalledFrom.Unknown);
            }

            Content = layout;

        }

        /// <summary>
        /// Subclasses can override this to supply another RechtlichesViewModel instance as
        /// BindingContext.
        /// </summary>
        protected virtual RechtlichesViewModel GetViewModel()
        {
            return new RechtlichesViewModel();
        }

        private void SetHeaderContent()
        {
            // Opened from the first start page, the header shows a close control; from anywhere
            // else it shows a back control.
            if (CalledFromConnector.GetCalledFrom("RechtlichesView") == CalledFrom.FirstStartpage)
            {
                GetMenuHeaderContent().MenuType = MenuType.Close;
            }
            else
            {
                GetMenuHeaderContent().MenuType = MenuType.Back;
            }

        }

        /// <summary>
        /// Button heights are only known after measuring, so every size change repositions all
        /// sections.
        /// </summary>
        protected override void OnSizeChanged(object sender, EventArgs e)
        {
            SetAbsoluteLayout();
        }

        /// <summary>
        /// obj is the expanded state sent by the button; anything that is not a bool is ignored. On
        /// collapse, the layout is recomputed only when no section remains open, because expanding
        /// another section already recomputes it.
        /// </summary>
        private void datenschutzButton_Clicked(object obj)
        {
            if (obj is bool)
            {
                var isExpand = (bool)obj;
                if(isExpand)
                {
                    agbButton.IsExpanded = false;
                    impressumButton.IsExpanded = false;
                    SetAbsoluteLayout();
                    webView.SetBinding(HybridWebView.HtmlProperty, new Binding("Model.DatenschutzHtml"));
                }
                else
                {
                    if (!agbButton.IsExpanded && !impressumButton.IsExpanded)
                    {
                        SetAbsoluteLayout();
                    }
                }

            }
        }

        /// <summary>
        /// Mirrors the Datenschutz handler: expanding shows Model.AgbHtml and collapses the other
        /// two sections.
        /// </summary>
        private void agbButton_Clicked(object obj)
        {
            if (obj is bool)
            {
                var isExpand = (bool)obj;

                if (isExpand)
                {
                    datenschutzButton.IsExpanded = false;
                    impressumButton.IsExpanded = false;
                    SetAbsoluteLayout();
                    webView.SetBinding(HybridWebView.HtmlProperty, new Binding("Model.AgbHtml"));
                }
                else
                {
                    if (!datenschutzButton.IsExpanded && !impressumButton.IsExpanded)
                    {
                        SetAbsoluteLayout();
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the other handlers for the first section and restores the Model.ImpressumHtml
        /// binding.
        /// </summary>
        private void impressumButton_Clicked(object obj)
        {

            if (obj is bool)
            {
                var isExpand = (bool)obj;
                if (isExpand)
                {
                    agbButton.IsExpanded = false;
                    datenschutzButton.IsExpanded = false;
                    SetAbsoluteLayout();
                    webView.SetBinding(HybridWebView.HtmlProperty, new Binding("Model.ImpressumHtml"));
                }
                else
                {
                    if (!agbButton.IsExpanded && !datenschutzButton.IsExpanded)
                    {
                        SetAbsoluteLayout();
                    }
                }

            }
        }

        /// <summary>
        /// Example with Height 800, HeaderHeight 60 and buttons 70 high on a non-iOS device:
        /// webViewHeight = 800 − 210 − 60 = 530. If Impressum is expanded, the web view sits at y
        /// 70, Agb at 600 and Datenschutz at 670. If Agb is expanded, Agb is at 70, the web view at
        /// 140 and Datenschutz at 670. If Datenschutz is expanded, Agb is at 70, Datenschutz at 140
        /// and the web view at 210.
        /// </summary>
        private void SetAbsoluteLayout()
        {
            double headerViewHeight = BueffelnHelper.GetStyle().HeaderHeight;
            double impressumViewHeight = impressumButton.Height + agbButton.Height + datenschutzButton.Height;
            // On iOS with major version above 11, a further 35 units are subtracted; with the
            // example above the web view shrinks to 495.
            double webViewHeight = Height - impressumViewHeight - headerViewHeight - (Device.RuntimePlatform == "iOS" && DeviceInfo.Version.Major > 11 ?  35 : 0);

            double agbPositionY = 0;
            double datenschutzPositionY = 0;
            double webViewPositionY = 0;

            if (impressumButton.IsExpanded)
            {
                webViewPositionY = impressumButton.Height;
                agbPositionY = webViewPositionY + webViewHeight;
                datenschutzPositionY = agbPositionY + agbButton.Height;
                endSchatten.IsVisible = true;
                webView.IsVisible = true;
            }
            else
            {
                if (agbButton.IsExpanded)
                {
                    agbPositionY = impressumButton.Height;
                    webViewPositionY = agbPositionY + agbButton.Height;
                    datenschutzPositionY = webViewPositionY + webViewHeight;
                    endSchatten.IsVisible = true;
                    webView.IsVisible = true;
                }
                else
                {
                    if (datenschutzButton.IsExpanded)
                    {
                        agbPositionY = impressumButton.Height;
                        datenschutzPositionY = agbPositionY + agbButton.Height;
                        webViewPositionY = datenschutzPositionY + datenschutzButton.Height;
                        // Datenschutz is the last header, so nothing follows the web view and the
                        // bottom shadow is hidden.
                        endSchatten.IsVisible = false;
                        webView.IsVisible = true;
                    }
                    else
                    {
                        // With every section collapsed, the headers stack at 0, 70 and 140. The
                        // web view is hidden but still given bounds below them.
                        agbPositionY = impressumButton.Height;
                        datenschutzPositionY = agbPositionY + agbButton.Height;
                        webViewPositionY = datenschutzPositionY + datenschutzButton.Height;
                        endSchatten.IsVisible = true;
                        webView.IsVisible = false;
                    }

                    
                }
            }

            // Only Agb and Datenschutz are repositioned; Impressum keeps its fixed bounds from the
            // constructor.
            AbsoluteLayout.SetLayoutBounds(agbButton, new Rectangle(0, agbPositionY, 1, agbButton.Height));
            AbsoluteLayout.SetLayoutBounds(datenschutzButton, new Rectangle(0, datenschutzPositionY, 1, datenschutzButton.Height));

            AbsoluteLayout.SetLayoutBounds(webView, new Rectangle(0, webViewPositionY, 1, webViewHeight));
            // The start shadow overlays the top of the web view, and the end shadow ends exactly
            // at the web view's bottom edge.
            AbsoluteLayout.SetLayoutBounds(startSchatten, new Rectangle(0, webViewPositionY, 1, startSchatten.HeightRequest));
            AbsoluteLayout.SetLayoutBounds(endSchatten, new Rectangle(0, webViewPositionY + webViewHeight - endSchatten.HeightRequest, 1, endSchatten.HeightRequest));

            // The separator is one unit high and occupies the web view's last row.
            AbsoluteLayout.SetLayoutBounds(line, new Rectangle(0, webViewPositionY + webViewHeight - 1, 1, 1));
            

        }

    }
}
