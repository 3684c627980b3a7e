/*
 * Shows a scrollable list of Frage_Key rows by using a StackLayout as a bindable layout. Assigning
 * ListViewItems makes that collection the layout's items source, and GetTemplate builds one row
 * per item, binding its colors, number, text and status display to the item. The isPruefungRunning
 * flag passed to the constructor decides the third column's width and content for every row. A tap
 * on a row runs TapCommand with that row's item, and TapCommand forwards it to TapAction.
 * ScrollToAsync expects stackLayout.Children to be in the same order as ListViewItems.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;

namespace Bueffeln.Controls
{
    public class PruefungFragenView : ScrollView
    {
        StackLayout stackLayout;
        

        public PruefungFragenView(bool isPruefungRunning)
        {
            // TapCommand is assigned before any row exists. It is a plain property with no change
            // notification, so replacing it later does not update rows whose bindings already
            // exist.
            TapCommand = new Command(TapEvent);

            stackLayout = new StackLayout()
            {
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackground,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            // The factory captures isPruefungRunning, so every row created later uses the
            // constructor's value.
            var itemTemplate = new DataTemplate(() => GetTemplate(isPruefungRunning));
            BindableLayout.SetItemTemplate(stackLayout, itemTemplate);

            Content = stackLayout;
        }


        private void TapEvent(object obj)
        {
            // obj is the row's binding context, passed in through the "." CommandParameter
            // binding. A context of another type makes the cast throw, and a null context reaches
            // TapAction as null.
            TapAction?.Invoke((Frage_Key)obj);
        }

        public async Task ScrollToAsync(Frage_Key frage)
        {
            // frage must be in ListViewItems, because IndexOf returns -1 otherwise and
            // Children[-1] throws. If ListViewItems is null, the index falls back to 0. For
            // example, an item at position 3 scrolls to Children[3], aligned at the top, without
            // animation.
            await ScrollToAsync(stackLayout.Children[ListViewItems?.IndexOf(frage) ?? 0], ScrollToPosition.Start, false);
        }



        public static readonly BindableProperty ListViewItemsProperty = BindableProperty.Create(
            nameof(ListViewItems), typeof(ObservableCollection<Frage_Key>), typeof(PruefungFragenView),
            propertyChanged: ListViewItemsProperty_Changed);

        public ObservableCollection<Frage_Key> ListViewItems
        {
            get { return (ObservableCollection<Frage_Key>)GetValue(ListViewItemsProperty); }
            set { SetValue(ListViewItemsProperty, value); }
        }


        /// <summary>
        /// This runs on each assignment of a new collection. Adding or removing items in the same
        /// ObservableCollection is tracked by BindableLayout itself.
        /// </summary>
        private static void ListViewItemsProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (PruefungFragenView)bindable;
            BindableLayout.SetItemsSource(control.stackLayout, control.ListViewItems);
        }

        public ICommand TapCommand { get; set; }

        public Action<Frage_Key> TapAction { get; set; }


        private Grid GetTemplate(bool isPruefungRunning)
        {
            // There is one row, with three columns: 50 for the number, star for the question text,
            // and 40 while the exam runs (a 30-wide icon plus a 10 right margin) or 80 for the
            // status dot otherwise.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = GridLength.Star},
                    new ColumnDefinition { Width = new GridLength(isPruefungRunning ? 40 : 80) },
                }
            };

            grid.SetBinding(BackgroundColorProperty, nameof(Frage_Key.ListViewItemBackgroundColor));


            var nrLabel = new Label
            {
                Margin = new Thickness(10, 0, 5, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = Fonts.DefaultFontSize,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            nrLabel.SetBinding(Label.TextColorProperty, nameof(Frage_Key.ListViewItemTextColor));
            // Only on iOS does the font name come from the configuration handler; other platforms
            // keep the default font.
            if (Device.RuntimePlatform == "iOS") {
                nrLabel.FontFamily = BueffelnHelper.GetService<IConfigurationHandler>(true).GetFontName();
            }
            nrLabel.SetBinding(Label.TextProperty, nameof(Frage_Key.Nr));
            grid.Children.Add(nrLabel, 0, 0);


            var frageLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 5),
                FontSize = Fonts.DefaultFontSize,
                VerticalOptions = LayoutOptions.Center
            };
            frageLabel.SetBinding(Label.TextColorProperty, nameof(Frage_Key.ListViewItemTextColor));
            if (Device.RuntimePlatform == "iOS") {
                frageLabel.FontFamily = BueffelnHelper.GetService<IConfigurationHandler>(true).GetFontName();
            }
            frageLabel.SetBinding(Label.TextProperty, nameof(Frage_Key.AusgabeText));
            grid.Children.Add(frageLabel, 1, 0);


            // While the exam runs, the third column shows an "answered" icon; otherwise it shows a
            // dot colored by the question's result.
            if (isPruefungRunning) { 

                var isAnsweredImage = new BueffelnImage
                {
                    WidthRequest = 30,
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                isAnsweredImage.SetBinding(IsVisibleProperty, nameof(Frage_Key.IsFrageBeantwortetIconVisible));
                isAnsweredImage.SetBinding(Image.SourceProperty, nameof(Frage_Key.FrageBeantwortetIcon));
                grid.Children.Add(isAnsweredImage, 2, 0);

            } else {

                var statusGrid = new Grid
                {
                    Margin = new Thickness(5, 0, 10, 0),
                    HeightRequest = 12,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                // A corner radius of 6 is half of the grid's 12 height, which rounds the
                // indicator's ends.
                var statusFrame = new Frame
                {
                    CornerRadius = 6,
                    HasShadow = false
                };
                statusFrame.SetBinding(BackgroundColorProperty, nameof(Frage_Key.QuestionResultColor));
                statusGrid.Children.Add(statusFrame, 0, 0);


                grid.Children.Add(statusGrid, 2, 0);
            
            }


            var sperator = new SeparatorLine(true, true)
            {
                Margin = new Thickness(35, 0)
            };
            grid.AddChild(sperator, 0, 0, 1, 3);



            var tapGestureRecognizer = new TapGestureRecognizer();
            // The source is this view rather than the row's Frage_Key context, because TapCommand
            // lives on the control.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(TapCommand), source: this));
            // "." binds the row's own item, so TapEvent receives the tapped Frage_Key.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            grid.GestureRecognizers.Add(tapGestureRecognizer);

            return grid;
        }
    }
}
