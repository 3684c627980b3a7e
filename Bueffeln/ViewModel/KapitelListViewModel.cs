/*
 * Builds a flat list of chapter rows, each followed by hidden child rows, and turns a tap into one
 * of several actions. A tap can open the purchase screen, open a topic info overlay, expand or
 * collapse a chapter, or start a question session. Purchase state is first computed locally and
 * then refined by an asynchronous store check, which clears the cart flag on chapters already
 * bought. The static UpdateScore action lets other code rebuild the list and its height.
 */
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Bueffeln.Menu;
using Bueffeln.Overlays;
using Bueffeln.Views;

namespace Bueffeln.ViewModel
{
    public class KapitelListViewModel
    {
        /// <summary>
        /// Set by the most recently constructed instance; calling it rebuilds that instance's rows,
        /// which replaces the collection and resets every expansion.
        /// </summary>
        public static Action UpdateScore { get; private set; }

        public KapitelListViewModel()
        {
            Model = new KapitelListModel();

            LoadKapitelCellList();
            InitCommands();

            UpdateScore = () =>
            {
                LoadKapitelCellList();
            };
        }

        public KapitelListModel Model { get; set; }

        public ICommand KapitelTappedCommand { get; set; }

        public ICommand GemerkteFragenLernenCommand { get; set; }

        public ICommand AlleFragenLernenCommand { get; set; }

        private void InitCommands()
        {
            KapitelTappedCommand = new Command(KapitelTappedEvent);
            GemerkteFragenLernenCommand = new Command(GemerkteFragenLernenEvent);
            AlleFragenLernenCommand = new Command(AlleFragenLernenEvent);
        }

        /// <summary>
        /// Loads all questions of the topic in normal mode and opens the question view. The header
        /// shows the trial text only in a container app without the full version on a paid topic;
        /// otherwise it is empty.
        /// </summary>
        private void AlleFragenLernenEvent(object obj)
        {
            BueffelnHelper.GetService<ILockHandler>().RunInLock("LernenCommandEvent", new Action(() =>
            {
                BueffelnHelper.GetService<IFrageReihenfolgeHandler>().LoadFragen((string)null);

                BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Normal;
                MenuHelper.ThrowMenuItemCalledEvent(nameof(FrageView), BueffelnHelper.Config().IsContainerApp() 
                                                                        && !BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion() 
                                                                        && !BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos() ? BueffelnHelper.Translate("Probelernen") : "");
            }));
        }

        private void GemerkteFragenLernenEvent(object obj)
        {
            BueffelnHelper.GetService<ILockHandler>().RunInLock("GemerkteFragenLernenEvent", new Action(() =>
            {
                var currentSettings = BueffelnHelper.GetService<ISettingsHandler>().GetSettings();
                var themaId = currentSettings.AktivesThemaId;
                // Only questions of the active topic that are still bookmarked are used; with none,
                // an error box is shown and no session starts.
                List<GemerkteFrage> gemerkteFragen = BueffelnHelper.GetService<IGemerkteFrageAccess>().GetGemerkteFragenForSync(themaId).Where(a => a.IsGemerkt).ToList();
                if (gemerkteFragen.Count > 0)
                {
                    BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.GemerktLernen;

                    // Only the question id is carried into each key; the order handler is given
                    // this explicit list instead of loading from a chapter.
                    List<Frage_Key> fragenListeGemerkteFragen = gemerkteFragen.Select(a => new Frage_Key { obj_id = a.frage_id }).ToList();

                    // When the setting is off, the bookmark order returned by the access layer is
                    // kept.
                    if (BueffelnHelper.GetSettings().GemerkteFragenLernenRandomEnabled)
                    {
                        fragenListeGemerkteFragen = fragenListeGemerkteFragen.Scramble();
                    }

                    BueffelnHelper.GetService<IFrageReihenfolgeHandler>().SetFragenListe(fragenListeGemerkteFragen);
                    MenuHelper.ThrowMenuItemCalledEvent(nameof(FrageView), BueffelnHelper.Translate("GemerkteFragenLernenHeader"));
                    return;
                }

                OverlayHelper.ShowMessagebox(MessageBoxType.Error, BueffelnHelper.Translate("KeineGemerktenFragen_Headline"), BueffelnHelper.Translate("KeineGemerktenFragen_Text"));
            }));
        }

        /// <summary>
        /// The checks run in priority order. A cart row whose chapter has an in-app id opens the
        /// purchase view. Any other cart row that passes CheckOpenThemaView opens the topic
        /// overlay. A sub-chapter row loads its questions, and a chapter with sub-chapters toggles
        /// its expansion and returns. A plain chapter loads its questions, and a row with neither
        /// loads all questions. Every loading branch ends in normal mode on the question view.
        /// </summary>
        private void KapitelTappedEvent(object obj)
        {
            var selectedKapitelCell = (KapitelCellContent)obj;
     
            if (CheckOpenKapitelKaufView(selectedKapitelCell))
            {
                // A fresh shared purchase model receives the tapped chapter; the purchase view
                // model reads the chapter from that shared model.
                KapitelKaufModel.CurrentKapitelKaufModel = new KapitelKaufModel();

                KapitelKaufModel.CurrentKapitelKaufModel.Kapitel = selectedKapitelCell.Kapitel;
                // Records this list as the caller of the purchase view before navigating there.
                CalledFromConnector.SetCalledFrom(nameof(KapitelKaufView), CalledFrom.KapitelListView);

                MenuHelper.ThrowMenuItemCalledEvent(nameof(KapitelKaufView), BueffelnHelper.GetService<IThemaAccess>().GetThema().Bezeichnung);
                return;
            }
            else if (CheckOpenThemaView(selectedKapitelCell))
            {
                CalledFromConnector.SetCalledFrom(nameof(ThemaInfoView), CalledFrom.KapitelListView);

                OverlayHelper.ThrowShowOverlayCalledEvent(nameof(ThemaInfoOverlay));
                return;
            }
            else if (selectedKapitelCell.Unterkapitel != null)
            {
                BueffelnHelper.GetService<IFrageReihenfolgeHandler>().LoadFragen(selectedKapitelCell.Unterkapitel);
            }
            else if (selectedKapitelCell.Kapitel != null)
            {
                if (selectedKapitelCell.HasUnterkapitel)
                {
                    // The children are the rows of the same chapter object whose HasUnterkapitel
                    // flag is false, meaning the whole-chapter row and the sub-chapter rows. The
                    // chapter row itself has the flag set, so it is excluded. Matching is by
                    // reference, which works because LoadUnterkapitel receives the same chapter
                    // instance.
                    var unterkapitel = Model.KapitelCellList.Where(a => a.Kapitel == selectedKapitelCell.Kapitel && !a.HasUnterkapitel).ToList();

                    var sichtbareUnterkapitel = unterkapitel.Any(a => a.IsVisible);

                    // Any visible child means the chapter is open, so this tap collapses it. The
                    // header gets its default colours back and all children are hidden.
                    if (sichtbareUnterkapitel)
                    {
                        selectedKapitelCell.IstNichtAufgeklappt = true;
                        selectedKapitelCell.BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;
                        selectedKapitelCell.TextColor = BueffelnHelper.GetStyle().DefaultTextColor;

                        foreach (var itemToChange in unterkapitel)
                        {
                            itemToChange.IsVisible = false;
                        }

                        MessagingCenter.Send<KapitelListViewModel>(this, "invokeBackScroll");
                    }
                    else
                    {
                        // This gives accordion behaviour: other expandable chapter headers are
                        // reset to default style, and the visible sub-chapter and whole-chapter
                        // rows of other chapters are hidden. Plain chapter rows without children
                        // stay visible.
                        var otherKapitelCell = Model.KapitelCellList.Where(a => a.Kapitel != selectedKapitelCell.Kapitel);
                        foreach (var kapitelCell in otherKapitelCell)
                        {
                            if (kapitelCell.HasUnterkapitel)
                            {
                                kapitelCell.IstNichtAufgeklappt = true;
                                kapitelCell.BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;
                                kapitelCell.TextColor = BueffelnHelper.GetStyle().DefaultTextColor;
                            }
                            else if (kapitelCell.IsVisible == true && (kapitelCell.Unterkapitel != null || kapitelCell.IsGanzesKapitelLernen))
                            {
                                kapitelCell.IsVisible = false;
                            }
                        }

                        selectedKapitelCell.IstNichtAufgeklappt = false;

                        // The open chapter header is highlighted with the green button colour and
                        // the light text colour.
                        selectedKapitelCell.BackgroundColor = BueffelnHelper.GetStyle().GreenButtonColor;
                        selectedKapitelCell.TextColor = BueffelnHelper.GetStyle().DefaultTextColorLight;

                        foreach (var itemToChange in unterkapitel)
                        {
                            itemToChange.IsVisible = true;
                        }

                        MessagingCenter.Send<KapitelListViewModel>(this, "invokeScroll");
                    }

                    selectedKapitelCell = null;

                    // Visibility changed, so the list height must be recomputed for the layout to
                    // match.
                    SetListViewHeight();
                    return;
                }
                else
                {
                    BueffelnHelper.GetService<IFrageReihenfolgeHandler>().LoadFragen(selectedKapitelCell.Kapitel);
                }
            }
            else
            {
                BueffelnHelper.GetService<IFrageReihenfolgeHandler>().LoadFragen((string)null);
            }

            BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Normal;
            MenuHelper.ThrowMenuItemCalledEvent(nameof(FrageView), "");
        }

        private void SetListViewHeight()
        {
            // The height is the sum of the visible row heights. For example, three collapsed
            // chapters give 3 × 60 = 180. Opening one chapter that has a whole-chapter row (40)
            // and two sub-chapters (60 each) adds 160, for 340.
            Model.ListViewHeight = Model.KapitelCellList.Where(a => a.IsVisible).Sum(a => a.RowHeight);
        }

        private void LoadKapitelCellList()
        {
            // For each chapter, the chapter row is added first, followed immediately by its hidden
            // children; the purchase callback further down relies on this order.
            var kapitel = BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList();
            var kapitelList = new ObservableCollection<KapitelCellContent>();
            foreach (var item in kapitel)
            {
                var anzahlUnterkapitel = BueffelnHelper.GetService<IUnterkapitelAccess>().GetAnzahlUnterkapitel(item.obj_id);
                var percent = BueffelnHelper.GetService<IScoreHandler>().CalculateScore(item);

                // A cart is shown when the chapter is neither free nor purchased and the topic is
                // not free.
                var showEinkaufswagen = !BueffelnHelper.GetService<IKapitelIapHandler>().IsFreeOrPurchased(item) && !BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos();
                if (showEinkaufswagen)
                {
                    // A chapter with at least one trial sub-chapter shows no cart, so a tap on it
                    // fails CheckOpenKapitelKaufView and expands the chapter instead.
                    if (BueffelnHelper.GetService<IUnterkapitelAccess>().GetUnterkapitelList(item.obj_id).Any(a => a.IsProbekapitel))
                    {
                        showEinkaufswagen = false;
                    }
                }

                // Chapter rows are 60 high, visible from the start, and numbered like "3.".
                kapitelList.Add(new KapitelCellContent
                {
                    Number = $"{item.Nr}.",
                    ShowEinkaufswagen = showEinkaufswagen,
                    Text = item.Bezeichnung,
                    RowHeight = 60,
                    IsVisible = true,
                    Kapitel = item,
                    HasUnterkapitel = anzahlUnterkapitel > 0,
                    Percent = percent,
                    AnzahlFragenAnzeige = BueffelnHelper.GetService<IFrageAccess>().GetAnzahlFragen(item).ToString() + " " + BueffelnHelper.Translate("Fragen")
                });

                foreach (var unterKapitel in LoadUnterkapitel(item))
                {
                    kapitelList.Add(unterKapitel);
                }
            }

            // The store check runs only when some row has both an in-app id and a cart, and the
            // device is connected. Every row carries its chapter, so item.Kapitel is set here.
            if (kapitelList.Any(item => !string.IsNullOrEmpty(item.Kapitel.InAppId) && item.ShowEinkaufswagen) && CurrentStateHandler.CurrentState.IsConnected)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var iap = BueffelnHelper.GetService<IKapitelIapHandler>();

                    Action<Kapitel, bool> checkKapitelPurchasedAction = (k, result) =>
                    {
                        // First finds the chapter row because it precedes its children with the
                        // same id. A result of true (purchased) hides that row's cart.
                        kapitelList.First(item => item.Kapitel.obj_id == k.obj_id).ShowEinkaufswagen = !result;
                    };

                    // The full chapter list is checked, not only the cart rows; the callback is
                    // invoked per chapter with its result.
                    await iap.CheckKapitelPurchased(kapitel, checkKapitelPurchasedAction);
                });
            }

            // The queued check captures the same collection, so its flag changes land on rows that
            // are already assigned to the model.
            Model.KapitelCellList = kapitelList;
            SetListViewHeight();
        }

        /// <summary>
        /// Returns the hidden children of one chapter. If the chapter has sub-chapters, a 40-high
        /// whole-chapter row comes first, then one 60-high row per sub-chapter numbered like "
        /// 2.3.". A chapter without sub-chapters gives an empty list.
        /// </summary>
        private List<KapitelCellContent> LoadUnterkapitel(Kapitel kapitel)
        {
            var unterkapitelContent = new List<KapitelCellContent>();

            var vollversion = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion();

            if (BueffelnHelper.GetService<IUnterkapitelAccess>().GetUnterkapitelList(kapitel.obj_id).Count > 0)
            {
                var text = BueffelnHelper.Translate("GanzesKapitelLernen");
                // The trial wording is used without the full version on a paid topic.
                if (!vollversion && !BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos())
                {
                    text = BueffelnHelper.Translate("GanzesKapitelProbeLernen");
                }

                unterkapitelContent.Add(new KapitelCellContent
                {
                    Text = text,
                    RowHeight = 40,
                    IsVisible = false,
                    Kapitel = kapitel,
                    IsGanzesKapitelLernen = true,
                    ShowEinkaufswagen = !vollversion
                });
            }
            var unterkapitelListe = BueffelnHelper.GetService<IUnterkapitelAccess>().GetUnterkapitelList(kapitel.obj_id);
            foreach (var unterkapitel in unterkapitelListe)
            {
                var percent = BueffelnHelper.GetService<IScoreHandler>().CalculateScore(unterkapitel);

                // A sub-chapter row gets a cart only without the full version, when neither the
                // sub-chapter nor its chapter is a trial, and when the topic is not free.
                unterkapitelContent.Add(new KapitelCellContent
                {
                    Number = $"   {kapitel.Nr}.{unterkapitel.Nr}.",
                    Text = unterkapitel.Bezeichnung,
                    IsVisible = false,
                    RowHeight = 60,
                    Kapitel = kapitel,
                    Unterkapitel = unterkapitel,
                    Percent = percent,
                    AnzahlFragenAnzeige = BueffelnHelper.GetService<IFrageAccess>().GetAnzahlFragen(unterkapitel).ToString() + " " + BueffelnHelper.Translate("Fragen"),
                    ShowEinkaufswagen = !vollversion && !unterkapitel.IsProbekapitel && !kapitel.IsProbekapitel && !BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos()
                });
            }

            return unterkapitelContent;
        }

        /// <summary>
        /// True only when the row's chapter has an in-app id and the row shows a cart; these are
        /// the cases that go to the purchase view.
        /// </summary>
        private bool CheckOpenKapitelKaufView(KapitelCellContent selectedCell)
        {
            if (string.IsNullOrEmpty(selectedCell.Kapitel.InAppId) || !selectedCell.ShowEinkaufswagen)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reached only when the purchase check failed. It returns true for cart rows, except
        /// whole-chapter rows, trial sub-chapters and chapter headers whose sub-chapters include a
        /// trial. For example, a carted non-trial sub-chapter row opens the topic overlay.
        /// </summary>
        private bool CheckOpenThemaView(KapitelCellContent selectedCell)
        {
            if (!selectedCell.ShowEinkaufswagen)
            {
                return false;
            }

            if (selectedCell.IsGanzesKapitelLernen)
            {
                return false;
            }

            if (selectedCell.Unterkapitel != null && selectedCell.Unterkapitel.IsProbekapitel)
            {
                return false;
            }
            
            // The chapter's flag alone is not enough; the sub-chapters are read to look for a
            // trial among them.
            if (selectedCell.Unterkapitel == null && selectedCell.Kapitel != null && selectedCell.Kapitel.IsMitUnterkapiteln)
            {
                if (BueffelnHelper.GetService<IUnterkapitelAccess>().GetUnterkapitelList(selectedCell.Kapitel.obj_id).Any(u => u.IsProbekapitel))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
