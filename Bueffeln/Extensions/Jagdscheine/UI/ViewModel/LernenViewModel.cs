/*
 * Builds the Jagdschein learning screen with a two-way mode switch and handles taps that move
 * between fixed-order learning (SQ8_Reihe) and the algorithm used before it. GetModel reads the
 * stored algorithm to choose the initial highlight colours and on/off icons. Each tap handler
 * saves the current algorithm in TempLernalgorithmus and changes the settings object at once. It
 * then shows a Yes/No dialog. Confirming updates the model visuals and resets scores. Cancelling
 * puts back the saved algorithm and recalculates the daily values. Switching into fixed order also
 * stores the previous algorithm as the "LernalgorithmusOrg" setting, which the reverse switch
 * reads back.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Extensions.Jagdscheine.Logic;
using Bueffeln.Extensions.Jagdscheine.UI.Model;
using Bueffeln.Interfaces;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Jagdscheine.UI.ViewModel
{
    public class LernenViewModel : Bueffeln.ViewModel.LernenViewModel
    {
        /// <summary>
        /// Speicher für Lernalgorithmus, solange Reihenfolge lernen aktiv ist
        /// </summary>
        public Lernalgorithmus TempLernalgorithmus { get; set; }

        public LernenViewModel(Views.LernenView view) : base(view)
        {
        }

        /// <summary>
        /// Creates the extension's model but returns it as the base type. The casts inside always
        /// succeed because the object is a LernenModel. Both branches set all five mode properties.
        /// For example, with SQ8_Reihe selected, the fixed-order label is blue and the pdf_on icon
        /// is shown, while the Bueffeln side shows buf_off.
        /// </summary>
        protected override Bueffeln.Model.LernenModel GetModel()
        {
            // Model Lernen View
            var model = new LernenModel() as Bueffeln.Model.LernenModel;
            if (BueffelnHelper.GetService<IDbSettingsHandler>().GetSettings().Lernalgorithmus == Lernalgorithmus.SQ8_Reihe) //nur wenn Reihenfolge Lernen
            {
                (model as LernenModel).ReihenfolgeLernenAktiv = true;
                (model as LernenModel).ColorBueffelnLernsystem = BueffelnHelper.LoadColorFromStyle("DefaultTextColor");
                (model as LernenModel).ColorReihenfolgeLernsystem = BueffelnHelper.LoadColorFromStyle("DefaultTextColorBlue");
                (model as LernenModel).ImgSourceLernsystem = ExtensionResources.LoadStream("icn_mode_buf_off.png").ToImageSource();
                (model as LernenModel).ImgSourceReiheLernen = ExtensionResources.LoadStream("icn_mode_pdf_on.png").ToImageSource();
            }
            else
            {
                (model as LernenModel).ReihenfolgeLernenAktiv = false;
                (model as LernenModel).ColorBueffelnLernsystem = BueffelnHelper.LoadColorFromStyle("DefaultTextColorBlue");
                (model as LernenModel).ColorReihenfolgeLernsystem = BueffelnHelper.LoadColorFromStyle("DefaultTextColor");
                (model as LernenModel).ImgSourceLernsystem = ExtensionResources.LoadStream("icn_mode_buf_on.png").ToImageSource();
                (model as LernenModel).ImgSourceReiheLernen = ExtensionResources.LoadStream("icn_mode_pdf_off.png").ToImageSource();
            }

            return model;
        }

        /// <summary>
        /// Tap commands for the two mode labels. They stay null until InitCommands assigns them.
        /// </summary>
        public ICommand BueffelnLernsystemTappedCommand { get; set; }
        public ICommand ReihenfolgeLernsystemTappedCommand { get; set; }

        protected override void InitCommands()
        {
            // The base commands are created first; the two mode commands are then added alongside
            // them.
            base.InitCommands();
            BueffelnLernsystemTappedCommand = new Command(BueffelnLernsystemTappedEvent);
            ReihenfolgeLernsystemTappedCommand = new Command(ReihenLernsystemTappedEvent);
        }

        /// <summary>
        /// Leaves fixed-order learning. It acts only while that mode is active, so tapping the
        /// already active Bueffeln mode does nothing.
        /// </summary>
        void BueffelnLernsystemTappedEvent()
        {
            var model = this.Model as LernenModel;
            if (model.ReihenfolgeLernenAktiv)
            {
                var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
                var settings = BueffelnHelper.GetService<IDbSettingsHandler>().GetSettings();
                // Holds SQ8_Reihe here so that onCancelAction can put it back.
                TempLernalgorithmus = settings.Lernalgorithmus;
                // The algorithm saved when fixed order was switched on; DorraviaPerfekt is used if
                // none was stored.
                var lernalgorithmus = BueffelnHelper.GetService<IDbSettingsHandler>().GetDbSettingsValue(thema, "LernalgorithmusOrg", Lernalgorithmus.DorraviaPerfekt);
                // If the stored original is itself SQ8_Reihe, DorraviaPerfekt is chosen instead,
                // so leaving fixed order always selects a different algorithm. Any other stored
                // name is parsed case-insensitively, and text that Enum.Parse cannot match makes
                // it throw.
                if (string.Equals(lernalgorithmus, Lernalgorithmus.SQ8_Reihe.ToString(), StringComparison.OrdinalIgnoreCase))
                    settings.Lernalgorithmus = Lernalgorithmus.DorraviaPerfekt;
                else
                    settings.Lernalgorithmus = (Lernalgorithmus)Enum.Parse(typeof(Lernalgorithmus), lernalgorithmus, true);
                // On confirmation, the model switches to the Bueffeln look and the scores are
                // reset inside an overlay under the "LernalgorithmusChanged_resetAction" lock.
                // ReleaseLock is called with the same name once LoadAsync returns.
                Action onOkAction = new Action(() =>
                {
                    model.ReihenfolgeLernenAktiv = false;
                    model.ColorBueffelnLernsystem = BueffelnHelper.LoadColorFromStyle("DefaultTextColorBlue");
                    model.ColorReihenfolgeLernsystem = BueffelnHelper.LoadColorFromStyle("DefaultTextColor");
                    model.ImgSourceLernsystem = ExtensionResources.LoadStream("icn_mode_buf_on.png").ToImageSource();
                    model.ImgSourceReiheLernen = ExtensionResources.LoadStream("icn_mode_pdf_off.png").ToImageSource();
                    OverlayHelper.LoadAsync(() =>
                    {
                        BueffelnHelper.GetService<ILockHandler>().RunInLock("LernalgorithmusChanged_resetAction", () =>
                        {
                            BueffelnHelper.GetService<IScoreHandler>().ResetScores();
                        });
                    });
                    BueffelnHelper.GetService<ILockHandler>().ReleaseLock("LernalgorithmusChanged_resetAction");
                });
                // On cancel, the algorithm reverts to fixed order and only the daily values are
                // recalculated, under a separate lock name. The scores and the model visuals stay
                // unchanged.
                Action onCancelAction = new Action(() =>
                {
                    settings.Lernalgorithmus = TempLernalgorithmus;
                    OverlayHelper.LoadAsync(() =>
                        {
                            BueffelnHelper.GetService<ILockHandler>().RunInLock("LernalgorithmusChanged_noResetAction", () =>
                                {
                                    BueffelnHelper.GetService<IScoreHandler>().RecalculateTageswerte();
                                });
                        });

                    BueffelnHelper.GetService<ILockHandler>().ReleaseLock("LernalgorithmusChanged_noResetAction");
                });
                // The algorithm was changed on the settings object before this dialog, so the two
                // actions either keep that change or roll it back.
                OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, BueffelnHelper.Translate("LernstandReset"), BueffelnHelper.Translate("Msg_Settings_Lernalgorithmus_LernstandReset"), onOkAction, onCancelAction);
            }
        }

        /// <summary>
        /// Enters fixed-order learning. It acts only while that mode is inactive, mirroring
        /// BueffelnLernsystemTappedEvent.
        /// </summary>
        private void ReihenLernsystemTappedEvent()
        {
            var model = this.Model as LernenModel;
            if (!model.ReihenfolgeLernenAktiv)
            {
                var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
                var settings = BueffelnHelper.GetService<IDbSettingsHandler>().GetSettings();
                TempLernalgorithmus = settings.Lernalgorithmus;
                // Stores the current algorithm per thema (obj_id and Gebiet_id) so the reverse
                // switch can restore it. It is written before the dialog, so it is kept whether or
                // not the switch is confirmed.
                BueffelnHelper.GetService<IDbSettingsHandler>().SetDbSettingsValue("LernalgorithmusOrg", settings.Lernalgorithmus.ToString(), thema.obj_id, thema.Gebiet_id);
                settings.Lernalgorithmus = Lernalgorithmus.SQ8_Reihe;
                // On confirmation, the model switches to the fixed-order look and the scores are
                // reset under the same lock name used when leaving fixed order.
                Action onOkAction = new Action(() =>
                {
                    model.ReihenfolgeLernenAktiv = true;
                    model.ColorBueffelnLernsystem = BueffelnHelper.LoadColorFromStyle("DefaultTextColor");
                    model.ColorReihenfolgeLernsystem = BueffelnHelper.LoadColorFromStyle("DefaultTextColorBlue");
                    model.ImgSourceLernsystem = ExtensionResources.LoadStream("icn_mode_buf_off.png").ToImageSource();
                    model.ImgSourceReiheLernen = ExtensionResources.LoadStream("icn_mode_pdf_on.png").ToImageSource();
                    OverlayHelper.LoadAsync(() =>
                    {
                        BueffelnHelper.GetService<ILockHandler>().RunInLock("LernalgorithmusChanged_resetAction", () =>
                        {
                            BueffelnHelper.GetService<IScoreHandler>().ResetScores();
                        });
                    });
                    BueffelnHelper.GetService<ILockHandler>().ReleaseLock("LernalgorithmusChanged_resetAction");
                });
                // On cancel, the previous algorithm is restored and the daily values are
                // recalculated. The model keeps showing the Bueffeln mode.
                Action onCancelAction = new Action(() =>
                {
                    settings.Lernalgorithmus = TempLernalgorithmus;
                    OverlayHelper.LoadAsync(() =>
                        {
                            BueffelnHelper.GetService<ILockHandler>().RunInLock("LernalgorithmusChanged_noResetAction", () =>
                            {
                                BueffelnHelper.GetService<IScoreHandler>().RecalculateTageswerte();
                            });
                        });

                    BueffelnHelper.GetService<ILockHandler>().ReleaseLock("LernalgorithmusChanged_noResetAction");
                });
                OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, BueffelnHelper.Translate("LernstandReset"), BueffelnHelper.Translate("Msg_Settings_Lernalgorithmus_LernstandReset"), onOkAction, onCancelAction);
            }
        }
    }
}
