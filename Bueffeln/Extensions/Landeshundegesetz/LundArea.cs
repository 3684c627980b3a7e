/*
 * Builds the chapter selection UI for the settings screen and the topic screen when there is more
 * than one chapter. SettingsViewModel wraps each chapter in a KapitelAuswahlModel that is checked
 * when its id is in the stored selection. When none is selected, it checks and stores all of them.
 * LoadKapitelauswahl turns that list into a grid of checkbox rows whose taps run
 * KapitelTappedCommand, which flips IsChecked and adds or removes the id through
 * KapitelFilterHandler. SettingsView and ThemaView each show that grid behind their extension
 * button, and ThemaView adds shadows and a separator line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Bueffeln.Controls;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Extensions.Landeshundegesetz.Logic;
using Bueffeln.Extensions.Landeshundegesetz.UI;
using Bueffeln.Logic;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Landeshundegesetz
{
    public class Constants
    {
        /// <summary>
        /// Settings key under which KapitelFilterHandler stores the comma-separated selected
        /// chapter ids.
        /// </summary>
        public const string KEY_KAPITELLIST_AUSWAHL = "LandeshundegesetzListeKapitelLernen";
    }

    public static class ReferenceDummy
    {
        public static void UseAssembly()
        {

        }
    }
}

namespace Bueffeln.Extensions.Landeshundegesetz.UI
{


    /// <summary>
    /// One row of the chapter selection, with its label, description, checked state and the chapter
    /// it stands for.
    /// </summary>
    public class KapitelAuswahlModel : DtoBase
    {
        private string text;
        public string Text
        {
            get { return text; }
            set
            {
                this.RaisePropertyChanged(value, ref text);
            }
        }

        private string beschreibung;
        public string Beschreibung
        {
            get { return beschreibung; }
            set
            {
                this.RaisePropertyChanged(value, ref beschreibung);
            }
        }

        private bool ischecked;
        public bool IsChecked
        {
            get { return ischecked; }
            set
            {
                this.RaisePropertyChanged(value, ref ischecked);
            }
        }

        /// <summary>
        /// Kept so a tap can read the chapter's obj_id when updating the stored selection.
        /// </summary>
        private Kapitel kapitelObj;

        public Kapitel KapitelObj
        {
            get { return kapitelObj; }
            set { this.RaisePropertyChanged(value, ref this.kapitelObj); }
        }

    }
}

namespace Bueffeln.Extensions.Landeshundegesetz.UI
{
    public class SettingsView : Bueffeln.Views.SettingsView
    {
        /// <summary>
        /// Shows the chapter selection behind a visible extension button headed "Kapitelauswahl"
        /// only when more than one chapter exists; otherwise the base content is returned.
        /// </summary>
        public override Grid LoadExtensionContent(string aktivesThemaId)
        {

            var kapitelList = BueffelnHelper.GetService<IKapitelAccess>(true).GetFullKapitelList(false);
            if (kapitelList.Count > 1)
            {
                extensionButton.HeaderText = "Kapitelauswahl";
                extensionButton.IsVisible = true;

                return LoadKapitelauswahl(aktivesThemaId);
            }
            else
            {
                return base.LoadExtensionContent(aktivesThemaId);
            }
        }

        /// <summary>
        /// Each call creates a new SettingsViewModel, so the rows reflect the selection stored at
        /// that moment.
        /// </summary>
        public static Grid LoadKapitelauswahl(string aktivesThemaId)
        {
            SettingsViewModel viewModel = new SettingsViewModel();

            Grid themaAuswahlGrid = new Grid();
            //Headline
            themaAuswahlGrid.RowDefinitions.Add(new RowDefinition() { Height = 25 });
            //Beschreibung
            themaAuswahlGrid.RowDefinitions.Add(new RowDefinition() { Height = 25 });

            //ColumnDefinition
            themaAuswahlGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            var grid = themaAuswahlGrid;


            // The grid starts with a 25-high first row and a 25-high last row. Each chapter
            // inserts an auto-sized row at index 1, which keeps the 25-high row last. With 3
            // chapters there are 5 rows, the chapters fill rows 1 to 3, and row 4 stays the
            // 25-high row.
            foreach (var kapitelObj in viewModel.KapitelAuswahlList)
            {
                grid.RowDefinitions.Insert(1, new RowDefinition() { Height = GridLength.Auto });
                // AutoCheck is off and IsChecked is bound one way, so the checkbox does not toggle
                // itself; the displayed state changes only through KapitelTappedEvent updating the
                // model.
                SettingsItem_CheckBox kapitelAuswahlTappedView = new SettingsItem_CheckBox() { Text = kapitelObj.Text, Description = kapitelObj.Beschreibung, AutoCheck = false };
                kapitelAuswahlTappedView.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("IsChecked", BindingMode.OneWay, source: kapitelObj));
                kapitelAuswahlTappedView.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("KapitelTappedCommand", source: viewModel));
                kapitelAuswahlTappedView.CommandParameter = kapitelObj;
                // The row is one past the chapter's position in the list, leaving row 0 for the
                // headline.
                grid.Children.Add(kapitelAuswahlTappedView, 0, 1 + viewModel.KapitelAuswahlList.IndexOf(kapitelObj));

            }

            return grid;
        }
    }
}

namespace Bueffeln.Extensions.Landeshundegesetz.UI
{
    public class SettingsViewModel
    {
        #region Constructors

        /// <summary>
        /// Loads the chapters of the configured topic and builds the selection rows only when there
        /// is more than one chapter; otherwise KapitelAuswahlList stays null.
        /// </summary>
        public SettingsViewModel()
        {
            InitCommands();
            //Singleton-Instanz initial befüllen damit wir auch auf undefinierte Benutzereinstellungen reagieren können
            var settingsHandler = BueffelnHelper.GetService<ISettingsHandler>(true);

            var configurationThema = BueffelnHelper.GetService<IConfigurationHandler>(true).ConfigurationThema;
            var kapitelList = BueffelnHelper.GetService<IKapitelAccess>(true).GetFullKapitelList(false, configurationThema);
            if (kapitelList.Count > 1)
            {
                var selectedIds = Logic.KapitelFilterHandler.GetKapitelIds();
                KapitelAuswahlList = kapitelList.Select(a => new KapitelAuswahlModel() { Text = a.Bezeichnung, Beschreibung = "Alle Fragen für das Kapitel \"" + a.Bezeichnung + "\" lernen", IsChecked = selectedIds.Contains(a.obj_id), KapitelObj = a }).ToList();
                // If the stored selection matches no chapter, every chapter is checked and saved,
                // so nothing is left unselected.
                if (KapitelAuswahlList.Count(a => a.IsChecked) == 0)
                {
                    foreach (KapitelAuswahlModel itemVm in KapitelAuswahlList)
                    {
                        itemVm.IsChecked = true;
                        Logic.KapitelFilterHandler.SetKapitelId(itemVm.KapitelObj.obj_id);
                    }
                }
            }
        }
        #endregion Constructors

        #region Properties
        public List<KapitelAuswahlModel> KapitelAuswahlList { get; set; }

        public ICommand KapitelTappedCommand { get; set; }

        #endregion Properties

        public static object _lock = new object();

        #region Methods

        private void InitCommands()
        {
            KapitelTappedCommand = new Command(KapitelTappedEvent);
        }

        /// <summary>
        /// The cast expects the KapitelAuswahlModel passed as CommandParameter in
        /// LoadKapitelauswahl. The checked state and the stored id list are flipped together so
        /// they stay in step.
        /// </summary>
        private void KapitelTappedEvent(object obj)
        {
            KapitelAuswahlModel vm = (KapitelAuswahlModel)obj;
            if (vm.IsChecked)
            {
                vm.IsChecked = false;
                Logic.KapitelFilterHandler.SetKapitelId(vm.KapitelObj.obj_id, true);
            }
            else
            {
                vm.IsChecked = true;
                Logic.KapitelFilterHandler.SetKapitelId(vm.KapitelObj.obj_id);
            }
        }
        #endregion Methods
    }
}

namespace Bueffeln.Extensions.Landeshundegesetz.UI
{
    public class ThemaView : Bueffeln.Views.ThemaView
    {
        /// <summary>
        /// When the configured topic has more than one chapter, the topic screen reuses the
        /// settings chapter grid and adds edge decoration; otherwise it returns the base expand
        /// content.
        /// </summary>
        protected override Grid LoadExtensionExpandContent()
        {
            var configurationThema = BueffelnHelper.GetService<IConfigurationHandler>(true).ConfigurationThema;
            var kapitelList = BueffelnHelper.GetService<IKapitelAccess>(true).GetFullKapitelList(false, configurationThema);
            if (kapitelList.Count > 1)
            {
                extensionButton.HeaderText = "Kapitelauswahl";
                extensionButton.IsVisible = true;
                var kapitelAuswahlView = SettingsView.LoadKapitelauswahl(viewModel.CurrentThema.obj_id);
                var footerSchatten = new FooterSchatten() { IsVisible = true, VerticalOptions = LayoutOptions.Start };
                // A shadow aligned to the top of the grid spans all columns.
                kapitelAuswahlView.AddChild(footerSchatten, 0, 0, 1, kapitelAuswahlView.ColumnDefinitions.Count);

                // A second shadow, turned by 180 degrees and aligned to the bottom, is placed in
                // the last row, RowDefinitions.Count - 1.
                var oberSchatten = new FooterSchatten() { IsVisible = true, VerticalOptions = LayoutOptions.End, Rotation = 180 };
                kapitelAuswahlView.AddChild(oberSchatten, kapitelAuswahlView.RowDefinitions.Count - 1, 0, 1, kapitelAuswahlView.ColumnDefinitions.Count);
                // A one-unit line in the style's separator color sits at the bottom of that same
                // last row, across all columns.
                kapitelAuswahlView.AddChild(new BoxView() { HeightRequest = 1, BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"), VerticalOptions = LayoutOptions.End }, kapitelAuswahlView.RowDefinitions.Count - 1, 0, 1, kapitelAuswahlView.ColumnDefinitions.Count);
                return kapitelAuswahlView;
            }
            else
            {
                return base.LoadExtensionExpandContent();
            }
        }
    }
}
