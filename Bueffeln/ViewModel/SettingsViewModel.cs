/*
 * Builds the settings screen model: the option icons from embedded resources, platform-dependent
 * visibility flags, the stored settings, and the learning-algorithm picker. Changing the picker's
 * selection is mapped back to a stored algorithm, with confirmation for two of the three modes,
 * followed by a background score recalculation. Two commands drop the cached current question or
 * reset all scores after a confirmation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Bueffeln.Controls;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Enums;
using Bueffeln.Model;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    public class SettingsViewModel
    {
        public SettingsModel Model { get; private set; }

        public SettingsViewModel()
        {
            // Commands are created before the model, so they already exist when the model is
            // built.
            InitCommands();

            Model = new SettingsModel();
            Model.AutomatischesFragenUpdate_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_fragenkatalogaktualisierung.png");
            Model.Sound_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_sound.png");
            // The read-aloud option reuses the sound icon.
            Model.VorleseFunktion_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_sound.png");
            Model.Vibration_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_vibrating.png");
            Model.LernleisteAnzeigen_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_lernleisteanzeigen.png");
            Model.VibrationVisible = BueffelnHelper.GetService<IVibrationHandler>(true).DeviceSupportsVibration();
            Model.DatatransferMobile_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_mobiledaten.png");
            // Mobile data transfer is hidden on desktop devices, and the compact question view is
            // shown only on iOS.
            Model.DatatransferMobileVisible = (Device.Idiom != TargetIdiom.Desktop);
            Model.KompakteFragenansichtVisible = (Device.RuntimePlatform == Device.iOS);
            Model.GemerkteFragenLernenRandomEnabled_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_gemerkte_zufaellig.png");
            Model.FalscheAntwortHervorheben_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_falsche_hervorheben.png");
            Model.KompakteFragenansichtEnabled_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_fontsize.png");
            Model.Lernalgorithmus_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_lernmodus.png");
            Model.AntwortReihenfolgeBeibehalten_Icon = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Settings.icn_options_fragenreihenfolge_behalten.png");

            Model.Settings = BueffelnHelper.GetSettings();
            Model.DbSettings = BueffelnHelper.GetDbSettings();

            // Maps the stored algorithm to its translated picker text; any value outside the three
            // known cases shows "-".
            switch (Model.DbSettings.Lernalgorithmus)
            {
                case Lernalgorithmus.Intensiv:
                    Model.Lernalgorithmus_SelectedItem = BueffelnHelper.Translate("Settings_Lernalgorithmus_IntensivesLernen");
                    break;
                case Lernalgorithmus.Schnell:
                    Model.Lernalgorithmus_SelectedItem = BueffelnHelper.Translate("Settings_Lernalgorithmus_SchnellesLernen");
                    break;
                case Lernalgorithmus.Reihenfolge:
                    Model.Lernalgorithmus_SelectedItem = BueffelnHelper.Translate("Settings_Lernalgorithmus_ReihenfolgeLernen");
                    break;
                default:
                    Model.Lernalgorithmus_SelectedItem = "-";
                    break;
            }

            Model.Lernalgorithmus_ItemList = new List<string>() {
                BueffelnHelper.Translate("Settings_Lernalgorithmus_IntensivesLernen"),
                BueffelnHelper.Translate("Settings_Lernalgorithmus_SchnellesLernen"),
                BueffelnHelper.Translate("Settings_Lernalgorithmus_ReihenfolgeLernen")
            };

            // The handler is attached only after Lernalgorithmus_SelectedItem has been set, so
            // filling in the initial value does not run LernalgorithmusChanged.
            Model.PropertyChanged += Model_PropertyChanged;
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Model.Lernalgorithmus_SelectedItem))
            {
                LernalgorithmusChanged();
            }
        }

        /// <summary>
        /// Maps the selected text back to an algorithm by comparing it with the translated names.
        /// For "Schnell" and "Reihenfolge", only the Yes callback stores the mode and recalculates,
        /// so declining leaves DbSettings unchanged. Any other text stores Intensiv and
        /// recalculates without asking.
        /// </summary>
        void LernalgorithmusChanged()
        {
            if (Model.Lernalgorithmus_SelectedItem == BueffelnHelper.Translate("Settings_Lernalgorithmus_SchnellesLernen"))
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, "Lernalgorithmus Wechsel", "Im dem Modus " + BueffelnHelper.Translate("Settings_Lernalgorithmus_SchnellesLernen") + " kann dein Lernstand nicht synchronisiert werden, möchtest du trotzdem fortfahren ?", () =>
                {
                    Model.DbSettings.Lernalgorithmus = Lernalgorithmus.Schnell;
                    RecalculateScores();
                });

            }
            else if (Model.Lernalgorithmus_SelectedItem == BueffelnHelper.Translate("Settings_Lernalgorithmus_ReihenfolgeLernen"))
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, "Lernalgorithmus Wechsel", "Im dem Modus " + BueffelnHelper.Translate("Settings_Lernalgorithmus_ReihenfolgeLernen") + " kann dein Lernstand nicht synchronisiert werden, möchtest du trotzdem fortfahren ?", () =>
                {
                    Model.DbSettings.Lernalgorithmus = Lernalgorithmus.Reihenfolge;
                    RecalculateScores();
                });
            }
            else
            {
                Model.DbSettings.Lernalgorithmus = Lernalgorithmus.Intensiv;
                RecalculateScores();
            }

            // Runs without waiting for the confirmation, so the cached question is dropped even if
            // the user declines.
            FrageModel.CurrentFrageModel = null;
        }

        /// <summary>
        /// The scores are kept per algorithm, so they are recalculated once the new one is stored.
        /// </summary>
        void RecalculateScores()
        {
            // The recalculation runs through OverlayHelper.LoadAsync, and the question scores are
            // recalculated before the daily values.
            OverlayHelper.LoadAsync(() =>
            {
                BueffelnHelper.GetService<IScoreHandler>(true).RecalculateFragenScores();
                BueffelnHelper.GetService<IScoreHandler>(true).RecalculateTageswerte();
            }, null);
        }

        public ICommand ClearLernenCacheCommand { get; set; }
        public ICommand ResetScoresCommand { get; set; }

        private void InitCommands()
        {
            ClearLernenCacheCommand = new Command(ClearLernenCacheEvent);
            ResetScoresCommand = new Command(ResetScoresEvent);
        }

        private void ClearLernenCacheEvent(object obj)
        {
            FrageModel.CurrentFrageModel = null;
        }

        /// <summary>
        /// Both answers clear Model.IsLernstandResetLock: Cancel clears it directly, and OK clears
        /// it after the reset finishes inside the lock.
        /// </summary>
        private void ResetScoresEvent(object obj)
        {
            Action yesAnswer = () =>
            {
                OverlayHelper.LoadAsync(() =>
                {
                    // The reset and the clearing of the cached question run under the lock key
                    // "ResetScoresEvent", inside the background load.
                    BueffelnHelper.GetService<ILockHandler>(true).RunInLock("ResetScoresEvent", () =>
                    {
                        BueffelnHelper.GetService<IScoreHandler>(true).ResetScores();

                        FrageModel.CurrentFrageModel = null;
                        Model.IsLernstandResetLock = false;
                    });
                }, null);
            };

            OverlayHelper.ShowMessagebox(MessageBoxType.OkCancel, BueffelnHelper.Translate("LernstandReset"), BueffelnHelper.Translate("Msg_LernstandReset"), yesAnswer, () =>
            {
                Model.IsLernstandResetLock = false;
            });
        }
    }
}
