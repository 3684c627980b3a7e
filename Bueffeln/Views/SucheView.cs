/*
 * Builds a scrolling search page of four collapsible list sections: search results, wrongly
 * answered questions, remembered questions and updated questions. Every section and every row gets
 * its data and commands from one SucheViewModel. The constructor creates that view model, makes it
 * the page's BindingContext, and stacks the sections in a fixed order. Each factory method makes a
 * FoldingListView that uses the shared row template and binds its items, expanded state and header
 * to "Model.*" paths. Each one also adds a footer whose tap runs a view-model command. Three
 * sections also pass a ChangeFooterColor callback that recolors their footer from an expanded
 * flag.
 */
using Bueffeln.Controls;
using Bueffeln.Converter;
using Bueffeln.Logic;
using Bueffeln.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    public class SucheView : ViewBase
    {
        /// <summary>
        /// Assigned once in the constructor. The row template also reads this field as an explicit
        /// binding source, so it has to be set before any list row is created.
        /// </summary>
        private SucheViewModel viewModel;

        public SucheView()
        {
            // Created before any section is built, so that every string-path binding below (for
            // example "Model.ResultList" or "SearchCommand") has a context to resolve against.
            // Child elements inherit this context.
            viewModel = new SucheViewModel();
            BindingContext = viewModel;

            // Main Layout

            var scrollView = new ScrollView
            {
                Margin = 0,
                Padding = 0,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor
            };

            // The sections go into a vertical stack wrapped by the ScrollView, so the whole page
            // scrolls as one column and not section by section.
            var mainLayout = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor
            };

            scrollView.Content = mainLayout;

            // Suchergebnisse

            var listview = CreateSuchergebnisse();

            // The order of these Add calls sets the on-screen order from top to bottom: search
            // results, wrong answers, remembered and then updated questions.
            mainLayout.Children.Add(listview);

            // Falsche Fragen

            var list = this.CreateFalscheFragen();

            mainLayout.Children.Add(list);

            // Gemerkte Fragen

            var list_GemerkteFragen = this.CreateGemerkteFragen();

            mainLayout.Children.Add(list_GemerkteFragen);

            // Aktualisierte Fragen

            var list_AktualisierteFragen = this.CreateAktualisierteFragen();

            mainLayout.Children.Add(list_AktualisierteFragen);

            mainLayout.Children.Add(new BoxView());

            // Final Content

            Content = scrollView;
        }

        /// <summary>
        /// Unlike the other three sections, this one is built with false as the second constructor
        /// argument. It binds no header text and sets no ChangeFooterColor callback. In return it
        /// wires search text plus search and clear commands. Its footer keeps a fixed light-gray
        /// background and black text.
        /// </summary>
        public FoldingListView CreateSuchergebnisse()
        {
            var accordionItem = new FoldingListView(GetListViewItemTemplate(), false)
            {
                IsBlackCollapseIcon = true,
            };

            // Items, expanded state and search text bind below Model, while the two commands bind
            // straight to properties of the view model itself.
            accordionItem.SetBinding(FoldingListView.ListViewItemsProperty, new Binding(path: "Model.ResultList"));
            accordionItem.SetBinding(AccordionItem.IsExpandedProperty, new Binding(path: "Model.IsSuchergebnisseExpanded"));
            accordionItem.SetBinding(FoldingListView.ListSearchTextProperty, new Binding(path: "Model.SearchText"));
            accordionItem.SetBinding(FoldingListView.ListSearchCommandProperty, new Binding(path: "SearchCommand"));
            accordionItem.SetBinding(FoldingListView.ClearSearchCommandProperty, new Binding(path: "ClearSearchCommand"));

            // Footer

            var FooterOuterFrame_LernenButton = new Frame
            {
                BorderColor = BueffelnHelper.GetStyle().LightGray,
                BackgroundColor = BueffelnHelper.GetStyle().LightGray,
                CornerRadius = 0,
                HasShadow = false
            };

            // This label's color is not bound and no callback changes it, so the text stays black
            // whatever the expanded state.
            var Footer_LernenButton = new Label
            {
                Text = BueffelnHelper.Translate("Lernen"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize
            };

            // Add Label To CardView

            FooterOuterFrame_LernenButton.Content = Footer_LernenButton;

            // Add Tap-Event To CardView

            var tap_footer1 = new TapGestureRecognizer();
            // The gesture recognizer inherits the page's BindingContext, so this path resolves to
            // a command on the SucheViewModel. Tapping anywhere on the frame starts it.
            tap_footer1.SetBinding(TapGestureRecognizer.CommandProperty, 
                new Binding(path: "SuchergebnisseLernenCommand"));
            FooterOuterFrame_LernenButton.GestureRecognizers.Add(tap_footer1);

            // The frame is handed to the FoldingListView as its footer. Here no color callback is
            // set, so the footer is never recolored.
            accordionItem.FooterContent_FoldingListView = FooterOuterFrame_LernenButton;

            return accordionItem;
        }

        /// <summary>
        /// The header color, line color and header text come from the style and the model. These
        /// are the same colors that the footer callback below applies when the section is expanded.
        /// </summary>
        FoldingListView CreateFalscheFragen()
        {
            var accordionItem = new FoldingListView(GetListViewItemTemplate(), true)
            {
                IsBlackCollapseIcon = false,
                Padding = new Thickness(0, 10, 0, 0),
                HeaderColor = BueffelnHelper.GetStyle().SucheView_FalscheFragen_Background_HeaderColor,
                HeaderColorLine = BueffelnHelper.GetStyle().SucheView_FalscheFragen_Background_HeaderColorLine,
                HeaderTextColor = Color.White
            };

            accordionItem.SetBinding(FoldingListView.HeaderTextProperty, new Binding(path: "Model.HeaderText_FalscheFragen"));
            accordionItem.SetBinding(FoldingListView.ListViewItemsProperty, new Binding(path: "Model.FalscheFragen"));
            accordionItem.SetBinding(AccordionItem.IsExpandedProperty, new Binding("Model.IsFalscheFragenExpanded"));

            // The callback only acts when the given ContentView holds a Frame whose content is a
            // Label, which is the footer built below; any other shape is left alone. Example: with
            // IsExpanded true the frame takes the wrong-answer header color and the label turns
            // white. With false the frame turns white and the label black. It returns true in
            // every case.
            accordionItem.ChangeFooterColor = new System.Func<ContentView, bool, bool>((ContentView view, bool IsExpanded) => {

                if(view != null && view?.Content != null && view?.Content is Frame)
                {
                    if((view?.Content as Frame)?.Content != null && (view?.Content as Frame)?.Content is Label)
                    {
                        (view?.Content as Frame).BackgroundColor = IsExpanded ? BueffelnHelper.GetStyle().SucheView_FalscheFragen_Background_HeaderColor : Color.White;
                        (((view?.Content as Frame)?.Content as Label)).TextColor = IsExpanded ? Color.White : Color.Black;
                    }
                }

                return true;
            });

            // Footer

            var FooterOuterFrame_LernenButton = new Frame
            {
                BorderColor = Color.LightGray,
                CornerRadius = 0,
                HasShadow = false
            };

            var Footer_LernenButton = new Label
            {
                Text = BueffelnHelper.Translate("Lernen"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize
            };

            // The Black set in the initializer is only the value before the binding applies. Once
            // bound, the text color follows Model.ButtonTextColor_FalscheFragen, and the
            // ChangeFooterColor callback also writes TextColor directly.
            Footer_LernenButton.SetBinding(Label.TextColorProperty, 
                new Binding("Model.ButtonTextColor_FalscheFragen"));

            // Add Label To CardView

            FooterOuterFrame_LernenButton.Content = Footer_LernenButton;

            // Add Tap-Event To CardView

            var tap_footer1 = new TapGestureRecognizer();
            // The command bound here is the one specific to wrongly answered questions, so tapping
            // the footer starts learning from this list.
            tap_footer1.SetBinding(TapGestureRecognizer.CommandProperty, 
                new Binding(path: "FalschBeantworteteFragenLernenCommand"));
            FooterOuterFrame_LernenButton.GestureRecognizers.Add(tap_footer1);

            accordionItem.FooterContent_FoldingListView = FooterOuterFrame_LernenButton;

            return accordionItem;
        }

        /// <summary>
        /// Same pattern as the wrong-answer section, but the footer is a two-button Grid, a learn
        /// button and a reset button. That is why the color callback has to walk the grid's
        /// children and not read a single Frame.
        /// </summary>
        FoldingListView CreateGemerkteFragen()
        {
            var accordionItem = new FoldingListView(GetListViewItemTemplate(), true)
            {
                IsBlackCollapseIcon = false,
                Padding = new Thickness(0, 10, 0, 0),
                HeaderColor = BueffelnHelper.GetStyle().SucheView_GemerkteFragen_Background_HeaderColor,
                HeaderColorLine = BueffelnHelper.GetStyle().SucheView_GemerkteFragen_Background_HeaderColorLine,
                HeaderTextColor = Color.White
            };

            accordionItem.SetBinding(FoldingListView.HeaderTextProperty, new Binding(path: "Model.HeaderText_GemerkteFragen"));
            accordionItem.SetBinding(FoldingListView.ListViewItemsProperty, new Binding(path: "Model.GemerkteFragen"));
            accordionItem.SetBinding(AccordionItem.IsExpandedProperty, new Binding("Model.IsGemerkteFragenExpanded"));

            accordionItem.ChangeFooterColor = new System.Func<ContentView, bool, bool>((ContentView view, bool IsExpanded) => {

                // Each Frame child of the grid that holds a Label gets recolored, and other
                // children are skipped. Example: with IsExpanded true both the learn and the reset
                // frame take the remembered-questions header color with white text. With false
                // both turn white with black text.
                if(view != null && view?.Content != null && view?.Content is Grid)
                {
                    foreach(var item in (view.Content as Grid).Children)
                    {
                        if(item != null && item is Frame && (item as Frame)?.Content != null && (item as Frame)?.Content is Label)
                        {
                            (item as Frame).BackgroundColor = IsExpanded ? BueffelnHelper.GetStyle().SucheView_GemerkteFragen_Background_HeaderColor : Color.White;
                            ((((item as Frame)?.Content as Label))).TextColor = IsExpanded ? Color.White : Color.Black;
                        }
                    }
                }

                return true;
            });

            // Footer

            var Footer_Grid = new Grid
            {
                ColumnSpacing = 0
            };

            // One star row and two star columns split the footer width evenly between the two
            // buttons. ColumnSpacing 0 makes their borders meet with no gap.
            Footer_Grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Star
            });

            Footer_Grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Star
            });

            Footer_Grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Star
            });

            // Links

            var FooterOuterFrame_LernenButton = new Frame
            {
                BorderColor = Color.LightGray,
                CornerRadius = 0,
                HasShadow = false
            };

            var Footer_LernenButton = new Label
            {
                Text = BueffelnHelper.Translate("Lernen"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize
            };

            // The learn label and the reset label bind to the same model property, so their text
            // colors always change together.
            Footer_LernenButton.SetBinding(Label.TextColorProperty, 
                new Binding("Model.ButtonTextColor_GemerkteFragen"));

            // Add Label To CardView

            FooterOuterFrame_LernenButton.Content = Footer_LernenButton;

            // Add Tap-Event To CardView

            var tap_footer1 = new TapGestureRecognizer();
            tap_footer1.SetBinding(TapGestureRecognizer.CommandProperty, 
                new Binding(path: "GemerkteFragenLernenCommand"));
            FooterOuterFrame_LernenButton.GestureRecognizers.Add(tap_footer1);

            // Grid.Add(0, 0)

            Footer_Grid.Children.Add(FooterOuterFrame_LernenButton, 0, 0);

            // Rechts

            var FooterOuterFrame_EntmerkenButton = new Frame(){
                BorderColor = Color.LightGray,
                CornerRadius = 0,
                HasShadow = false
            };

            var Footer_EntmerkenButton = new Label
            {
                Text = BueffelnHelper.Translate("Zuruecksetzen"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize
            };

            Footer_EntmerkenButton.SetBinding(Label.TextColorProperty, 
                new Binding("Model.ButtonTextColor_GemerkteFragen"));

            // Add Label To CardView

            FooterOuterFrame_EntmerkenButton.Content = Footer_EntmerkenButton;

            // Add Tap-Event To CardView

            var tap_footer2 = new TapGestureRecognizer();
            // The right-hand button runs the reset command for remembered questions, unlike the
            // left one, which starts learning.
            tap_footer2.SetBinding(TapGestureRecognizer.CommandProperty, 
                new Binding(path: "GemerkteFragenZuruecksetzenCommand"));
            FooterOuterFrame_EntmerkenButton.GestureRecognizers.Add(tap_footer2);

            // Grid.Add(1, 0)

            Footer_Grid.Children.Add(FooterOuterFrame_EntmerkenButton, 1, 0);

            // Final

            accordionItem.FooterContent_FoldingListView = Footer_Grid;

            return accordionItem;
        }

        /// <summary>
        /// Here the header uses the BueffelnButton_Blue style color, and the footer callback reuses
        /// that same color, so an expanded footer matches the header.
        /// </summary>
        FoldingListView CreateAktualisierteFragen()
        {
            var accordionItem = new FoldingListView(GetListViewItemTemplate(), true)
            {
                IsBlackCollapseIcon = false,
                Padding = new Thickness(0, 10, 0, 0),
                HeaderColor = BueffelnHelper.GetStyle().BueffelnButton_Blue,
                HeaderColorLine = BueffelnHelper.GetStyle().SucheView_AktualisierteFragen_Background_HeaderColorLine,
                HeaderTextColor = Color.White
            };

            accordionItem.SetBinding(FoldingListView.HeaderTextProperty, new Binding(path: "Model.HeaderText_AktualisierteFragen"));
            accordionItem.SetBinding(FoldingListView.ListViewItemsProperty, new Binding(path: "Model.AktualisierteFragen"));
            // The expanded state binds to Model.IsAktualisierteExpanded. This path is spelled
            // differently from the Is…FragenExpanded paths of the other sections, and the model's
            // property has to carry exactly this name.
            accordionItem.SetBinding(AccordionItem.IsExpandedProperty, new Binding("Model.IsAktualisierteExpanded"));

            accordionItem.ChangeFooterColor = new System.Func<ContentView, bool, bool>((ContentView view, bool IsExpanded) => {

                // Same single-Frame check and recoloring as in the wrong-answer section, only with
                // the blue style color. Footers of any other shape are left unchanged.
                if(view != null && view?.Content != null && view?.Content is Frame)
                {
                    if((view?.Content as Frame)?.Content != null && (view?.Content as Frame)?.Content is Label)
                    {
                        (view?.Content as Frame).BackgroundColor = IsExpanded ? BueffelnHelper.GetStyle().BueffelnButton_Blue : Color.White;
                        (((view?.Content as Frame)?.Content as Label)).TextColor = IsExpanded ? Color.White : Color.Black;
                    }
                }

                return true;
            });

            // Footer

            var FooterOuterFrame_LernenButton = new Frame
            {
                BorderColor = Color.LightGray,
                CornerRadius = 0,
                HasShadow = false
            };

            var Footer_LernenButton = new Label
            {
                Text = BueffelnHelper.Translate("Lernen"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Fonts.SmallFontSize
            };

            // As in the other sections, the bound color replaces the initial Black once the
            // binding resolves.
            Footer_LernenButton.SetBinding(Label.TextColorProperty, 
                new Binding("Model.ButtonTextColor_AktualisierteFragen"));

            // Add Label To CardView

            FooterOuterFrame_LernenButton.Content = Footer_LernenButton;

            // Add Tap-Event To CardView

            var tap_footer1 = new TapGestureRecognizer();
            tap_footer1.SetBinding(TapGestureRecognizer.CommandProperty, 
                new Binding(path: "AktualisierteFragenLernenCommand"));
            FooterOuterFrame_LernenButton.GestureRecognizers.Add(tap_footer1);

            accordionItem.FooterContent_FoldingListView = FooterOuterFrame_LernenButton;

            return accordionItem;
        }

        /// <summary>
        /// Each call returns a new DataTemplate, so every section gets its own template instance.
        /// The lambda runs once for each list row that is created.
        /// </summary>
        private DataTemplate GetListViewItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // The row layout has one star row and two columns: an Auto column sized to the
                // OrgId text and a star column that gives the rest of the width to AusgabeText.
                // The 20-unit horizontal padding indents both from the edges.
                var mainDataTemplateContent = new Grid()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 5,
                    Padding = new Thickness(20, 0)
                };

                mainDataTemplateContent.RowDefinitions.Add(new RowDefinition()
                {
                    Height = GridLength.Star
                });

                mainDataTemplateContent.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = GridLength.Auto
                });

                mainDataTemplateContent.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = GridLength.Star
                });

                // Inside a row the BindingContext is the list item, so the background comes from
                // that item's ListViewItemBackgroundColor and not from the view model.
                mainDataTemplateContent.SetBinding(Grid.BackgroundColorProperty, new Binding(path: "ListViewItemBackgroundColor"));

                var tap = new TapGestureRecognizer();
                // The row's context is the item, which has no TapCommand, so the binding names the
                // page's view model as its source. The path "." passes the tapped item itself as
                // the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(path: "TapCommand", source: viewModel));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(path: "."));
                mainDataTemplateContent.GestureRecognizers.Add(tap);

                var firstItem = new Label
                {
                    FontSize = Fonts.DefaultFontSize,
                    Padding = new Thickness(0, 5),
                    VerticalOptions = LayoutOptions.Start
                };
                // The OrgId label aligns to the top (Start), while the text label beside it is
                // vertically centered. In multi-line rows the id therefore stays on the first
                // line.
                firstItem.SetBinding(Label.TextProperty, new Binding(path: "OrgId"));

                mainDataTemplateContent.Children.Add(firstItem, 0, 0);

                var secondItem = new Label
                {
                    FontSize = Fonts.DefaultFontSize,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0, 5)
                };
                secondItem.SetBinding(Label.TextProperty, new Binding(path: "AusgabeText"));

                mainDataTemplateContent.Children.Add(secondItem, 1, 0);

                var separatorLine = new SeparatorLine(true, true)
                {
                    Margin = new Thickness(40, 0)
                };
                // NegateBoolConverter inverts the item's flag: IsLastItem true gives IsVisible
                // false. So no separator is drawn under the last row of a list, while every other
                // row shows one.
                separatorLine.SetBinding(Label.IsVisibleProperty, new Binding(path: "IsLastItem")
                {
                    Converter = new NegateBoolConverter()
                });

                // The separator is placed in the row's first cell with span arguments 1 and 2, so
                // it lies over the same single row as the two labels.
                mainDataTemplateContent.AddChild(separatorLine, 0, 0, 1, 2);

                return mainDataTemplateContent;
            });
        }
    }
}
