/*
 * Builds the topic selection screen as a scrolling five-row grid: logo, separator, welcome
 * control, separator, and a list of topic areas. A ThemenAuswahlViewModel is created with this
 * view and set as the binding context. The welcome control's close command is bound to the view
 * model's ReLoadThemenCellList. The topic list comes from viewModel.Model.ThemenGebiete, with one
 * accordion per area and a ThemenViewCell per topic. Each cell is bound to its item's status
 * properties and to the shared delete and tap commands on the view model. ReloadThemenView swaps
 * out only the list in row 4 and leaves the rows above untouched.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Converter;
using Bueffeln.Dtos.Gui;
using Bueffeln.Extensions.ObdaRex.Controls;
using Bueffeln.Extensions.ObdaRex.Logic;
using Bueffeln.Extensions.ObdaRex.Model;
using Bueffeln.Extensions.ObdaRex.UI.ViewModel;
using Bueffeln.Interfaces;
using Bueffeln.Logic;
using Xamarin.Forms;
using ThemenViewCell = Bueffeln.Extensions.ObdaRex.Controls.ThemenViewCell;

namespace Bueffeln.Extensions.ObdaRex.UI.Views
{
    public class ThemenAuswahlView : Bueffeln.Views.ViewBase
    {
        private readonly ThemenAuswahlViewModel viewModel;
        private readonly Grid layout;
        private readonly BueffelnImage icon;
        /// <summary>
        /// Kept as a field so ReloadThemenView can remove exactly the list it added before
        /// inserting a new one.
        /// </summary>
        private View themenView;
        /// <summary>
        /// One converter instance is shared by every cell the item template creates.
        /// </summary>
        private readonly ByteArrayToImageSourceConverter byteArrayToImageSourceConverter = new ByteArrayToImageSourceConverter();

        public ThemenAuswahlView()
        {
            // The header is set up before the view model exists, so SetHeaderContent must not rely
            // on viewModel.
            SetHeaderContent();
            viewModel = new ThemenAuswahlViewModel(this);
            BindingContext = viewModel;

            // Row 0 starts at 160 until OnSizeChanged replaces it, rows 1 to 3 size to their
            // content, and the star row 4 takes the remaining height for the topic list.
            layout = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition() { Height = 160D},
                    new RowDefinition() { Height = GridLength.Auto},
                    new RowDefinition() { Height = GridLength.Auto},
                    new RowDefinition() { Height = GridLength.Auto},
                    new RowDefinition() { Height = new GridLength(1, GridUnitType.Star)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star)}
                }
            };

            icon = new BueffelnImage()
            {
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Bueffeln_Logo_gross.png"),
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 15, 0, 15)
            };
            layout.Children.Add(icon);

            BoxView separtorLine = new BoxView
            {
                Color = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 1
            };
            layout.Children.Add(separtorLine,0,1);

            WelcomeControl welcomeControl = new WelcomeControl();            
            // The path has no explicit source, so it resolves against the view model set as
            // BindingContext above.
            welcomeControl.SetBinding(WelcomeControl.CloseLoginViewCommandProperty, new Binding("ReLoadThemenCellList"));
            layout.Children.Add(welcomeControl, 0, 2);

            layout.Children.Add(separtorLine,0,3);

            // Must run after viewModel is assigned, because GetThemenView reads
            // viewModel.Model.ThemenGebiete.
            themenView = GetThemenView();
            layout.Children.Add(themenView, 0, 4);

            ScrollView scrollView = new ScrollView();
            scrollView.Content = layout;
            Content = scrollView;
        }

        private void SetHeaderContent()
        {
            MenuHeaderContent menuHeaderContent = GetMenuHeaderContent();
            SetHeaderTransparent();
            // The back button is shown only when the view was reached from the first start setup;
            // otherwise the header keeps its default menu type.
            if (CalledFromConnector.GetCalledFrom(nameof(ThemenAuswahlView)) == CalledFrom.FirstStartsetup)
            {
                menuHeaderContent.MenuType = MenuType.Backbutton;
            }
            menuHeaderContent.HeaderText = BueffelnHelper.Translate(nameof(ThemenAuswahlView));
        }

        protected override async void OnSizeChanged(object sender, EventArgs e)
        {
            // If no GetBackgroundImageHeight delegate is set, the height falls back to 0 and row 0
            // collapses instead of keeping the 160 from the constructor.
            double height = BackgroundImageViewConnector.GetBackgroundImageHeight?.Invoke(true) ?? 0;
            layout.RowDefinitions[0].Height = height;
            icon.Scale = 1.1;
            await Task.Yield();
        }

        /// <summary>
        /// Rebuilds the list from the current ThemenGebiete, so areas added or removed since
        /// construction appear. The old view is removed first so row 4 holds only one list.
        /// </summary>
        public void ReloadThemenView()
        {            
            layout.Children.Remove(themenView);            
            themenView = GetThemenView();
            layout.Children.Add(themenView, 0, 4);
        }
    
        private View GetThemenView() 
        {            
            // Row 0 holds the accordions, the star row 1 fills the remaining space, and row 2
            // keeps the footer image at the bottom.
            Grid grid = new Grid
            {
                BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultBackgroundColor"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                   new RowDefinition() { Height = GridLength.Auto },
                   new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) },
                   new RowDefinition() { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            StackLayout content = new StackLayout
            {
                Spacing = 0
            };

            grid.Children.Add(content, 0, 0);

            // Adds one accordion per area in list order. An empty ThemenGebiete leaves only the
            // footer.
            foreach (GebietModel gebietModel in viewModel.Model.ThemenGebiete)
            {
                AccordionListView accordionListView = new AccordionListView
                {
                    BackgroundColor = BueffelnHelper.LoadColorFromStyle("UnterkapitelBackgroundColor"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // These bindings name gebietModel as their source, so they do not depend on the
                // accordion's BindingContext.
                accordionListView.SetBinding(AccordionListView.ListViewItemsProperty, new Binding(nameof(GebietModel.Themen), source: gebietModel));
                accordionListView.SetBinding(AccordionListView.HeaderTextProperty, new Binding(nameof(GebietModel.Gebiet) + "." + nameof(GebietModel.Gebiet.Bezeichnung), source: gebietModel));
                accordionListView.SetBinding(AccordionListView.IconProperty, new Binding(nameof(GebietModel.Icon), source: gebietModel));
                // The template builds a new cell for each list item. Bindings without a source
                // resolve against that item.
                accordionListView.ListViewItemTemplate =
                    new DataTemplate(() =>
                    {
                        ThemenViewCell themenViewCell = new ThemenViewCell();

                        themenViewCell.SetBinding(ThemenViewCell.TextProperty, new Binding(nameof(ThemenItemModel.Thema) + "." + nameof(ThemenItemModel.Thema.Bezeichnung)));
                        // The item's Icon is converted by the shared converter, which by its name
                        // maps a byte array to an image source.
                        themenViewCell.SetBinding(ThemenViewCell.IconProperty, new Binding("Icon", converter: byteArrayToImageSourceConverter));
                        themenViewCell.SetBinding(ThemenViewCell.StatusIconProperty, new Binding("StatusIcon"));
                        themenViewCell.SetBinding(ThemenViewCell.StatusProperty, new Binding("Status"));
                        themenViewCell.SetBinding(ThemenViewCell.StatusColorProperty, new Binding("StatusColor"));
                        themenViewCell.SetBinding(ThemenViewCell.IconTextProperty, new Binding("IconText"));
                        themenViewCell.SetBinding(ThemenViewCell.IconTextColorProperty, new Binding("IconTextColor"));
                        themenViewCell.SetBinding(ThemenViewCell.DeleteContentProperty, new Binding("DeleteContent"));
                        // Both command bindings use the view model as their source, so every cell
                        // in every area calls the same two commands.
                        themenViewCell.SetBinding(ThemenViewCell.DeleteContentCommandProperty, new Binding(nameof(ThemenAuswahlViewModel.DeleteContentCommand), source: viewModel));
                        themenViewCell.SetBinding(ThemenViewCell.TapCommandProperty, new Binding(nameof(ThemenAuswahlViewModel.TapItemCommand), source: viewModel));

                        return themenViewCell;
                    });
                content.Children.Add(accordionListView);
            }            
            // Placed in row 2, below the star row, so the footer stays at the bottom even when the
            // list is short.
            grid.Children.Add(new FooterImage(), 0, 2);
            return grid;            
        }
    }
}
