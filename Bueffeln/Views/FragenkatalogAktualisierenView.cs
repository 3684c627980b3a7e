/*
 * Builds a single-column screen around one long-running action. From top to bottom it holds a
 * formatted theme text, an action button whose label, lock and enabled state come from the model,
 * and a progress bar. Below these are an info text, a fixed iOS hint, and a repair hint with its
 * own repair button. Each text and visibility is driven by a binding path on
 * FragenkatalogAktualisierenViewModel, which SetBindingContext creates with this page, so the
 * model switches between these states by changing properties rather than touching controls.
 */
using Bueffeln.Controls;
using Bueffeln.Converter;
using Bueffeln.ViewModel;

using Xamarin.Forms;
namespace Bueffeln.Views
{
    public class FragenkatalogAktualisierenView : BackgroundViewBase
    {
        protected override View GetContent()
        {
            GetMenuHeaderContent().MenuType = MenuType.Close;
            // Seven auto rows stack theme text, action button, progress bar, info text, iOS hint,
            // repair hint and repair button, top to bottom.
            var contentGrid = new Grid() { RowSpacing = 0 };
            // Because RowSpacing is 0, the gaps between items come only from each child's top
            // margin. That margin is 30 for most items and 20 for the repair hint.
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            // There is one star column, so each item takes the full width and every AddChild call
            // below uses column 0.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // The theme text is bound as FormattedText, so the model supplies formatted spans
            // rather than a plain string.
            contentGrid.AddChild(new Label
            { Margin = new Thickness(30, 30, 30, 0), FontSize = Fonts.DefaultFontSize, HorizontalTextAlignment = TextAlignment.Start, VerticalOptions = LayoutOptions.Center, MinimumHeightRequest = 190 }.Bind(Label.FormattedTextProperty, "Model.ThemaText"), 0, 0);

            // The fixed repair text is only a start value; the bound UpdateButtonText replaces it
            // once the model provides one.
            contentGrid.AddChild(new RoundedButton { Margin = new Thickness(20, 30, 20, 2), Text = BueffelnHelper.Translate("FragenkatalogAktualisieren_RepairDatabaseButton") }
                .Bind(RoundedButton.CommandProperty, "ActionButtonPressedCommand")
                .Bind(RoundedButton.TextProperty, "Model.UpdateButtonText")
                .Bind(RoundedButton.IsLockedProperty, "Model.IsActionButtonLocked")
                .Bind(VisualElement.IsEnabledProperty, "Model.UpdateButtonEnabled"), 1, 0);

            // The progress bar is visible while Model.ProgressBarVisible is true. Its caption and
            // percentage come from ProgressText and PercentProgress.
            contentGrid.AddChild(new BueffelnProgressBar { Margin = new Thickness(0, 30, 0, 0) }
                .Bind(VisualElement.IsVisibleProperty, "Model.ProgressBarVisible")
                .Bind(BueffelnProgressBar.ProgressTextProperty, "Model.ProgressText")
                .Bind(BueffelnProgressBar.PercentProgressProperty, "Model.PercentProgress"), 2, 0);

            // Visibility here follows the same ProgressBarVisible flag passed through
            // NegateBoolConverter rather than a flag of its own, so this text is tied to the
            // progress bar's state. Its colour and formatted content also come from the model.
            contentGrid.AddChild(new Label
            { Margin = new Thickness(30, 30, 30, 0), FontSize = Fonts.DefaultFontSize, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center, MinimumHeightRequest = 190 }
                .Bind(VisualElement.IsVisibleProperty, "Model.ProgressBarVisible", converter: new NegateBoolConverter())
                .Bind(Label.TextColorProperty, "Model.InfoTextColor")
                .Bind(Label.FormattedTextProperty, "Model.InfoText"), 3, 0);

            // The text is translated once, when the view is built, with the default font size.
            // Only the visibility stays bound, to Model.IosInfoLabelVisible.
            contentGrid.AddChild(new Label
            {
                Margin = new Thickness(30, 30, 30, 0),
                FontSize = Fonts.DefaultFontSize,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
                ,
                FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted("FragenkatalogAktualisieren_IosInfoLabelText", Fonts.DefaultFontSize)
            }.Bind(VisualElement.IsVisibleProperty, "Model.IosInfoLabelVisible"), 4, 0);

            // This hint has its own flag, ShowRepairButtonInfoLabel, separate from
            // ShowRepairButton, so the model can show the repair button with or without this text.
            contentGrid.AddChild(new Label
            {
                Margin = new Thickness(30, 20, 30, 0),
                FontSize = Fonts.DefaultFontSize,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                MinimumHeightRequest = 190,
                FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted("FragenkatalogAktualisieren_NeuLadenInfo", Fonts.DefaultFontSize),
            }.Bind(VisualElement.IsVisibleProperty, "Model.ShowRepairButtonInfoLabel"), 5, 0);

            // Repair uses its own command and lock, so it can be locked independently of the
            // action button above.
            contentGrid.AddChild(new RoundedButton { Margin = new Thickness(20, 30, 20, 2), Text = BueffelnHelper.Translate("FragenkatalogAktualisieren_RepairDatabaseButton") }
                .Bind(RoundedButton.CommandProperty, "RepairDatabaseCommand")
                .Bind(RoundedButton.IsLockedProperty, "Model.LockRepairButton")
                .Bind(VisualElement.IsVisibleProperty, "Model.ShowRepairButton"), 6, 0);

            return contentGrid;
        }

        /// <summary>
        /// Every binding path in GetContent resolves against the view model set here.
        /// </summary>
        protected override void SetBindingContext()
        {
            // The view model gets this page, unlike the other views, so it can act on the page
            // itself.
            BindingContext = new FragenkatalogAktualisierenViewModel(this);
        }

    }
}
