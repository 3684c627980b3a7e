/*
 * Shows a scrollable list of exam results, one small grid per entry, under a menu header that
 * offers only a back action. The constructor sets a new PruefungErgebnisViewModel as binding
 * context and binds a RepeaterView to its Model.Pruefungsergebnisse collection. The repeater
 * builds each entry from the DataTemplate, whose bindings read name, colour and counts from the
 * context each generated grid receives. The ScrollView wraps the repeater so a long list can
 * scroll.
 */
using Bueffeln.Controls;
using Bueffeln.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.Views
{
    public class PruefungErgebnisView: ViewBase
    {
        public PruefungErgebnisView()
        {
            GetMenuHeaderContent().MenuType = MenuType.BackOnly;
            // The context is set on the page before the repeater is created, and the repeater
            // inherits it once it becomes the page's content.
            BindingContext = new PruefungErgebnisViewModel();
            var repeater = new RepeaterView();
            repeater.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("Model.Pruefungsergebnisse"));
            // The factory runs once for every grid the repeater creates, so each entry gets its
            // own labels rather than sharing instances.
            repeater.ItemTemplate = new DataTemplate(() =>
                    {
                        // The 15-unit top margin spaces entries apart, since the grid itself has
                        // no row spacing.
                        var result = new Grid()
                        {
                            RowSpacing= 0,
                           Margin =new Thickness(0,15,0,0)
                        };

                        // Rows from top: name 22, question count 42, pass mark 22, correct answers
                        // 22, then 16 for the separator.
                        result.RowDefinitions.Add(new RowDefinition { Height = 22 });
                        result.RowDefinitions.Add(new RowDefinition { Height = 42 });
                        result.RowDefinitions.Add(new RowDefinition { Height = 22 });
                        result.RowDefinitions.Add(new RowDefinition { Height = 22 });
                        result.RowDefinitions.Add(new RowDefinition { Height = 16 });


                        // Column 0 takes the captions, column 1 is a fixed 50 for the
                        // right-aligned numbers, and column 2 is a 15-unit gap on the right that
                        // holds no control of its own.
                        result.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        result.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                        result.ColumnDefinitions.Add(new ColumnDefinition { Width = 15 });
                        var name = new Label()
                        {
                            Margin = new Thickness(15,0,0,0),
                            FontSize = Fonts.SmallFontSize,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Start
                        };
                        // Unlike the page-level binding, these paths have no "Model." prefix, so
                        // they read straight from each entry's own binding context.
                        name.SetBinding(Label.TextProperty, new Binding("Name"));
                        // The name's text colour comes from the entry's HeaderColor, so each
                        // result can show its own colour.
                        name.SetBinding(Label.TextColorProperty, new Binding("HeaderColor"));
                        result.AddChild(name, 0, 0, 1, 2);

                        result.Children.Add(new Label()
                        {
                            Margin = new Thickness(15, 0, 0, 0),
                            FontSize = Fonts.SmallFontSize,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Start,
                            Text = BueffelnHelper.Translate("Pruefungsmodus_AnzahlFragen")
                        }, 0, 1);
                        // End alignment keeps the count flush against the right edge of the
                        // 50-wide column 1, in line with the numbers in the rows below.
                        var anzahlFragen = new Label()
                        {
                            FontSize = Fonts.SmallFontSize,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.End,
                        };
                        anzahlFragen.SetBinding(Label.TextProperty, new Binding("AnzahlFragen"));
                        result.Children.Add(anzahlFragen, 1, 1);
                        result.Children.Add(new Label()
                        {
                            Margin = new Thickness(15, 0, 0, 0),
                            FontSize = Fonts.SmallFontSize,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Start,
                            Text = BueffelnHelper.Translate("Pruefungsmodus_BestandenBei")
                        }, 0, 2);
                        var bestandenBei = new Label()
                        {
                            FontSize = Fonts.SmallFontSize,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.End,
                        };
                        bestandenBei.SetBinding(Label.TextProperty, new Binding("BestandenBei"));
                        result.Children.Add(bestandenBei, 1, 2);
                        result.Children.Add(new Label()
                        {
                            Margin = new Thickness(15, 0, 0, 0),
                            FontSize = Fonts.SmallFontSize,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Start,
                            Text = BueffelnHelper.Translate("Pruefungsmodus_RichtigBeantwortet")
                        }, 0, 3);
                        var richtigBeantwortet = new Label()
                        {
                            FontSize = Fonts.SmallFontSize,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.End,
                        };
                        richtigBeantwortet.SetBinding(Label.TextProperty, new Binding("RichtigBeantwortet"));
                        result.Children.Add(richtigBeantwortet, 1, 3);
                        // The separator is inset 30 units on each side and closes each entry, so
                        // consecutive results are visually divided.
                        var line =new SeparatorLine(true, true);
                        line.Margin =new Thickness(30, 0, 30, 0);
                        result.AddChild(line, 4, 0, 1, 3);
                        return result;
                    });
            // The bottom padding of 15 keeps the last entry's separator off the screen edge when
            // scrolled to the end.
            Content = new ScrollView()
            {
                BackgroundColor= BueffelnHelper.GetStyle().DefaultBackgroundColor,
                Padding = new Thickness(0, 0, 0, 15),
                Content = repeater
            };
        }
    }
}
