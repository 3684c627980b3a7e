/*
 * Drives the theme selection screen: it builds one GebietModel per theme area with the matching
 * themes and their purchase status, then fills prices and checks for new themes in the background.
 * Taps open a theme, and delete requests remove a theme's downloaded catalogue after confirmation.
 * Reloads rebuild the whole list from the database and tell the view to refresh. Long work runs in
 * Task.Run or OverlayHelper.LoadAsync, and theme list downloads and deletions run under
 * ILockHandler keys.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Extensions.ObdaRex.DbAccess;
using Bueffeln.Extensions.ObdaRex.Dtos.Gui;
using Bueffeln.Extensions.ObdaRex.Model;
using Bueffeln.Interfaces;
using Bueffeln.Logic;
using Bueffeln.Menu;
using Bueffeln.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Extensions.ObdaRex.UI.ViewModel
{
    public class ThemenAuswahlViewModel
    {
        private Bueffeln.Extensions.ObdaRex.UI.Views.ThemenAuswahlView view;
        public ThemenAuswahlModel Model { get; set; }

        /// <summary>
        /// Order matters: the commands exist before the view can bind, and Model.ThemenGebiete is
        /// filled synchronously before the background price and new-theme tasks start, since both
        /// work on that list.
        /// </summary>
        public ThemenAuswahlViewModel(Bueffeln.Extensions.ObdaRex.UI.Views.ThemenAuswahlView view)
        {
            this.view = view;

            this.InitCommands();
            
            //Wenn bei erstem start noch kein Thema ausgewählt wurde, den Button auf dem View neu setzen um die Version auf dem Welcome Screen anzupassen
            if (CalledFromConnector.GetCalledFrom("ThemenAuswahlView") == CalledFrom.AppStart)
            {
                this.SetAppStart();
            }

            this.Model = new ThemenAuswahlModel();
            this.Model.ThemenGebiete = new ObservableCollection<GebietModel>(this.LoadThemenGebiete());
            // Fire-and-forget: the constructor returns before the prices have loaded.
            Task.Run(async () => { await this.ThreadFunctionAsync(); });
            this.CheckForNewThemengebiete();
        }

        /// <summary>
        /// Marks the legal-info overlay as called from the welcome screen and puts an info button
        /// on the view that opens it; this runs again when the active theme is deleted.
        /// </summary>
        private void SetAppStart()
        {
            IEmbeddedResourceHandler resourceHandler = BueffelnHelper.GetService<IEmbeddedResourceHandler>();
            ImageSource iconImage = resourceHandler.LoadImageSourceFromConfig("Menu.ImpressumButton.png");
            CalledFromConnector.SetCalledFrom("RechtlichesView", CalledFrom.WelcomeScreen);
            this.view.SetInfoButtonAction(() =>
            {
                OverlayHelper.ThrowShowOverlayCalledEvent("RechtlichesView");
            }, iconImage, 400);
        }

        public ICommand DeleteContentCommand { get; set; }

        public ICommand TapItemCommand { get; set; }

        public ICommand ReLoadThemenCellList { get; set; }

        /// <summary>
        /// The tap and delete commands cast their parameter to ThemenItemModel, so a binding must
        /// pass the row model itself.
        /// </summary>
        public void InitCommands()
        {
            DeleteContentCommand = new Command(this.DeleteContentEvent);
            TapItemCommand = new Command(this.TapItemEvent);
            ReLoadThemenCellList = new Command(new Action(this.ReloadThemenView));
        }

        /// <summary>
        /// Rebuilds every GebietModel and ThemenItemModel from the database and replaces the
        /// collection, then asks the view to redraw.
        /// </summary>
        private void ReloadThemenView()
        {
            this.Model.ThemenGebiete = new ObservableCollection<GebietModel>(this.LoadThemenGebiete());
            this.view.ReloadThemenView();
        }

        /// <summary>
        /// Runs on a background task and asks for theme ids not yet known. Only when that list is
        /// non-empty does it offer a yes/no box; a yes downloads the theme list under the
        /// DownloadNewthemengebiete lock and reloads the screen.
        /// </summary>
        private void CheckForNewThemengebiete()
        {
            Task.Run(async () =>
            {
                List<string> newThemaIds = await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>().CheckForNewThemaIdsAsync();
                if (newThemaIds.Count() > 0)
                {
                    Action yesCallback = () =>
                    {
                        BueffelnHelper.GetService<ILockHandler>().RunInLock("DownloadNewthemengebiete", async () =>
                        {
                            await this.UpdateThemenliste();
                        });
                    };
                    OverlayHelper.ShowMessagebox(MessageBoxType.YesNo,
                        BueffelnHelper.Translate("Hinweis"),
                        BueffelnHelper.Translate("ThemenAuswahlView_NeueThemenGefunden"),
                        yesCallback);
                }
            });
        }

        /// <summary>
        /// Updates the theme list first, then rebuilds the screen from the updated data.
        /// </summary>
        public async Task UpdateThemenliste()
        {
            await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>().UpdateThemenlisteAsync();
            this.ReloadThemenView();
        }

        /// <summary>
        /// The selection is stored in the model before the theme view opens.
        /// </summary>
        private void TapItemEvent(object obj)
        {
            this.Model.SelectedThemaModel = (ThemenItemModel)obj;
            MenuHelper.OpenThemaView(this.Model.SelectedThemaModel.Thema.obj_id, this.Model.SelectedThemaModel.Thema.Bezeichnung);
        }

        /// <summary>
        /// Asks for confirmation first; the no answer deletes nothing.
        /// </summary>
        private void DeleteContentEvent(object obj)
        {
            ThemenItemModel themaModel = (ThemenItemModel)obj;
            OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, "Inhalte entfernen", "Soll für \"" + themaModel.Thema.Bezeichnung + "\" die Datenbank und Lernstand (nur dieses Gerät) gelöscht werden?", () =>
            {
                this.DeleteContent(themaModel);
            });
        }

        /// <summary>
        /// Runs under OverlayHelper.LoadAsync and the DeleteThemaContent lock. When the catalogue
        /// is removed and the theme was the active one, the active theme is cleared, the screen is
        /// marked as called from AppStart and the info button is set again. In every successful
        /// case the row's delete option is hidden and its status icon is recomputed. A failed
        /// delete only shows a message.
        /// </summary>
        private void DeleteContent(ThemenItemModel themaModel)
        {
            IInAppPurchaseLogicHandler iapService = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
            OverlayHelper.LoadAsync(() => 
            {
                BueffelnHelper.GetService<ILockHandler>().RunInLock("DeleteThemaContent", () =>
                {
                    if (BueffelnHelper.GetService<IThemaAccess>().DeleteFragenkatalog(themaModel.Thema.obj_id))
                    {
                        if (BueffelnHelper.GetSettings().AktivesThemaId == themaModel.Thema.obj_id)
                        {
                            //falls das thema aktuell ausgewählt ist muss auch das ganze wieder deaktiviert werden
                            BueffelnHelper.GetSettings().AktivesThemaId = null;
                            CalledFromConnector.SetCalledFrom("ThemenAuswahlView", CalledFrom.AppStart);
                            this.SetAppStart();
                        }
                        // These properties are bound to controls, so they are changed on the UI
                        // thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            themaModel.DeleteContent = false;
                            themaModel.StatusIcon = Bueffeln.ViewModel.ThemenAuswahlViewModel.GetThemeState(iapService, themaModel.Thema);
                        });
                    }
                    else
                    {
                        OverlayHelper.ShowMessagebox(MessageBoxType.Akzept, "Inhalte entfernen", "Der Inhalt des Fragenkatalogs konnte nicht entfernt werden");
                    }
                });
            });
        }

        /// <summary>
        /// Walks every theme in the current groups one after another. For status 1 and 4 it
        /// replaces the empty Status text with the store price for the theme's IAP key, in the
        /// Frage_RichtigBeantwortet colour; other statuses keep what LoadThemenGebiete set.
        /// </summary>
        public async Task ThreadFunctionAsync()
        {
            foreach (GebietModel gebietItem in this.Model.ThemenGebiete)
            {
                foreach (ThemenItemModel themaModel in gebietItem.Themen)
                {
                    if (themaModel.StatusInt == 1 //IAP-Thema, nicht installiert, im Kiosk noch nicht verfügbar
                    || themaModel.StatusInt == 4) //nur installiert
                    {
                        string key = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().CreateIAPKey(themaModel.Thema);
                        themaModel.Status = await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().LoadPriceAsync(key);
                        themaModel.StatusColor = BueffelnHelper.LoadColorFromStyle("Frage_RichtigBeantwortet");
                    }
                }
            }
        }

        /// <summary>
        /// Loads groups, icons and themes once. For each group it then adds the themes, sorted by
        /// Bezeichnung, whose Gebiet_id or Mandant_id equals the group id, so one theme can appear
        /// under both its Gebiet and its Mandant. Groups left without themes are dropped from the
        /// result.
        /// </summary>
        public List<GebietModel> LoadThemenGebiete()
        {
            List<GebietModel> themenGebiete = new List<GebietModel>();

            List<Bueffeln.Extensions.ObdaRex.Dtos.ThemenGebiet> gebieteList = new ThemaAccess().GetThemenGebiete();
            List<ThemaIcon> themaIconList = new ThemaAccess().GetThemenIcons();
            List<Thema> themenList = BueffelnHelper.GetService<IThemaAccess>().GetThemenList();
            IInAppPurchaseLogicHandler iapService = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();


            foreach (Bueffeln.Extensions.ObdaRex.Dtos.ThemenGebiet gebiet in gebieteList)
            {
                GebietModel gebietModel = new GebietModel() { Gebiet = gebiet };
                gebietModel.Themen = new ObservableCollection<ThemenItemModel>();

                foreach (Thema thema in themenList.OrderBy(a => a.Bezeichnung))
                {
                    if (thema.Gebiet_id == gebiet.obj_id || thema.Mandant_id == gebiet.obj_id)
                    {
                        ThemenItemModel themaModel = new ThemenItemModel();
                        themaModel.Thema = thema;
                        //Icon
                        themaModel.Icon = themaIconList.FirstOrDefault(b => b.themaId == thema.obj_id)?.Icon;
                        //Status des Themas (IAP, Kostenlos, gekauft
                        themaModel.StatusInt = Bueffeln.ViewModel.ThemenAuswahlViewModel.GetThemeStatus(iapService, thema);

                        // Defaults for codes the switch does not handle are empty texts in black.
                        // Codes 1 and 4 keep an empty Status here until ThreadFunctionAsync fills
                        // in the price.
                        themaModel.Status = string.Empty;
                        themaModel.StatusColor = Color.Black;

                        themaModel.IconText = string.Empty;
                        themaModel.IconTextColor = Color.Black;

                        // Shows the delete option only for themes whose database is on the device.
                        themaModel.DeleteContent = BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(thema.obj_id);

                        switch (themaModel.StatusInt)
                        {
                            case 2: //Free
                                themaModel.Status = "kostenlos";
                                break;
                            case 3: //IAP-Purchased
                                themaModel.IconText = "gekauft";
                                themaModel.IconTextColor = BueffelnHelper.LoadColorFromStyle("Frage_RichtigBeantwortet");
                                break;
                            case 4: //IAP-Installed
                                themaModel.IconText = "geladen";
                                themaModel.IconTextColor = BueffelnHelper.LoadColorFromStyle("DefaultTextColorBlue");
                                break;
                            case 5: //IAP-Purchased + Available
                                // Example: a score of 75 gives the Status text "Lernstand: 75%".
                                themaModel.Status = "Lernstand: " + BueffelnHelper.GetService<IScoreHandler>().CalculateScore(thema).ToString() + "%";
                                themaModel.IconText = "gekauft";
                                themaModel.IconTextColor = BueffelnHelper.LoadColorFromStyle("Frage_RichtigBeantwortet");
                                break;
                            case 6: //Free + Available
                                themaModel.Status = "Lernstand: " + BueffelnHelper.GetService<IScoreHandler>().CalculateScore(thema).ToString() + "%";
                                themaModel.IconText = "kostenlos";
                                themaModel.IconTextColor = BueffelnHelper.LoadColorFromStyle("Frage_RichtigBeantwortet");
                                break;
                            default:
                                break;

                        }

                        themaModel.StatusIcon = Bueffeln.ViewModel.ThemenAuswahlViewModel.GetThemeState(iapService, thema);

                        gebietModel.Themen.Add(themaModel);
                    }
                }


                // An empty Icon_id skips the lookup; any failure while loading the group icon is
                // ignored and leaves Icon null.
                try
                {
                    if (gebiet.Icon_id != "")
                    {
                        gebietModel.Icon = BueffelnHelper.GetService<IBildAccess>().GetBild(gebiet.Icon_id).Daten.ToImageSource();
                    }
                }
                catch (Exception)
                {
                }


                themenGebiete.Add(gebietModel);
            }

            return themenGebiete.Where(a => a.Themen != null && a.Themen.Count > 0).ToList();
        }


    }
}
