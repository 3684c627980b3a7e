/*
 * Shows the user's Themen split into two lists on the model: active ones and all other areas.
 * LoadData fills both on a background task and pushes each cell onto the main thread. The tap
 * command either opens the info overlay for a Thema that is not downloaded or makes a downloaded
 * one the selected, expanded cell. The add and remove commands persist the change through
 * IAktivesThemaAccess and move the cell between the two lists. The selected Thema lives in the
 * settings' AktivesThemaId, and the expanded cell is found again from that id on every tap.
 */
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Enums;
using Bueffeln.Interfaces;
using Bueffeln.Menu;
using Bueffeln.Model;
using Bueffeln.Shared;
using Bueffeln.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    public class MeineGebieteViewModel
    {
        public MeineGebieteModel Model { get; private set; }
        /// <summary>
        /// Kept so AddAktivesThemaEvent can scroll the page after adding a cell.
        /// </summary>
        private MeineGebieteView view;

        public MeineGebieteViewModel(MeineGebieteView view)
        {
            this.view = view;
            Model = new MeineGebieteModel();
            // Loading is not awaited, so the commands below exist before the lists are filled, and
            // a tap can arrive while the lists are still empty or partly filled.
            System.Threading.Tasks.Task.Run(delegate
            {
                LoadData();
            });
            InitCommands();
        }

        public ICommand TapThemaCommand { get; set; }
        public ICommand AddAktivesThemaCommand { get; set; }
        public ICommand RemoveAktivesThemaCommand { get; set; }
        public ICommand MehrEntdeckenCommand { get; set; }

        private void InitCommands()
        {
            TapThemaCommand = new Command(TapThemaEvent);
            AddAktivesThemaCommand = new Command(AddAktivesThemaEvent);
            RemoveAktivesThemaCommand = new Command(RemoveAktivesThemaEvent);
            MehrEntdeckenCommand = new Command(MehrEntdeckenEvent);
        }

        private void TapThemaEvent(object obj)
        {
            if (obj is ThemenCellContent item)
            {
                // Only the active list is searched, so this is null when no Thema is selected yet
                // or when the selected one is not among the active cells.
                ThemenCellContent expandedCell = Model.ThemenListAktiv.FirstOrDefault(a => a.ThemaId == BueffelnHelper.GetSettings().AktivesThemaId);

                // For a Thema that is not downloaded, it becomes the active one right away and the
                // info overlay opens; the cell colours and expansion stay unchanged.
                if (!item.IsDownloaded)
                {
                    //Nicht Downloades
                    BueffelnHelper.GetSettings().AktivesThemaId = item.ThemaId;
                    ThemaViewConnector.ThemaId = item.ThemaId;
                    BueffelnHelper.GetService<IConfigurationHandler>(true).ChangeConfigurationThema(BueffelnHelper.GetSettings().AktivesThemaId);
                    BueffelnHelper.GetService<IScoreHandler>(true).RecalculateTageswerte();
                    CalledFromConnector.SetCalledFrom("ThemaInfoView", CalledFrom.MeineGebiete);
                    OverlayHelper.ThrowShowOverlayCalledEvent("ThemaInfoOverlay");
                }
                else
                {
                    //Schon Downloaded   
                    if (expandedCell == null || (expandedCell != null && expandedCell.ThemaId != item.ThemaId))
                    {
                        // With no expanded cell, the settings id is set at once; otherwise the old
                        // cell is collapsed and reset to the default colours.
                        if (expandedCell == null)
                        {
                            BueffelnHelper.GetSettings().AktivesThemaId = item.ThemaId;
                            expandedCell = item;
                        }
                        else
                        {
                            expandedCell.IsExpanded = false;
                            expandedCell.FrameBackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;
                            expandedCell.FrameTextColor = BueffelnHelper.GetStyle().DefaultTextColor;
                        }

                        item.IsExpanded = true;
                        item.FrameBackgroundColor = BueffelnHelper.GetStyle().GreenButtonColor;
                        item.FrameTextColor = BueffelnHelper.GetStyle().DefaultTextColorLight;

                        // The switch of configuration and the recalculation of the day values run
                        // inside the loading overlay, after the cell has already been shown as
                        // selected.
                        OverlayHelper.LoadAsync(delegate
                        {
                            BueffelnHelper.GetSettings().AktivesThemaId = item.ThemaId;
                            ThemaViewConnector.ThemaId = item.ThemaId;
                            BueffelnHelper.GetService<IConfigurationHandler>(true).ChangeConfigurationThema(BueffelnHelper.GetSettings().AktivesThemaId);
                            BueffelnHelper.GetService<IScoreHandler>(true).RecalculateTageswerte();
                        });
                    } 
                    else if (expandedCell != null)
                    {
                        // The already selected Thema stays expanded; tapping it again only shows
                        // this toast.
                        RootPage.ShowToast("Das aktive Thema kann nicht abgewählt werden!", 2);
                    }
                }
            }
        }

        private async void AddAktivesThemaEvent(object obj)
        {
            if (obj is ThemenCellContent item)
            {
                var activeThemaAccess = BueffelnHelper.GetService<IAktivesThemaAccess>(true);
                // Persisted first, then the cell moves from the "all areas" list to the active
                // list; the "all areas" section is hidden once that list is empty.
                activeThemaAccess.AddItem(new AktivesThema { thema_id = item.ThemaId });

                item.IsAktiv = true;
                Model.ThemenListAktiv.Add(item);
                Model.ThemenListAlleGebiete.Remove(item);
                Model.ShowAlleMeineGebiete = Model.ThemenListAlleGebiete.Any();

                await view.ScrollToTopAsync();
            }
        }

        private void RemoveAktivesThemaEvent(object obj)
        {
            if (obj is ThemenCellContent item)
            {
                // The Thema returned by GetThema can never be removed from the active list; if
                // GetThema returns null, any cell with a non-null ThemaId can be removed.
                var matThemaId = BueffelnHelper.GetService<IThemaAccess>(true).GetThema()?.obj_id;
                if (item.ThemaId != matThemaId)
                {
                    var activeThemaAccess = BueffelnHelper.GetService<IAktivesThemaAccess>(true);
                    activeThemaAccess.DeleteItem(item.ThemaId);

                    item.IsAktiv = false;
                    Model.ThemenListAktiv.Remove(item);
                    Model.ThemenListAlleGebiete.Add(item);
                    Model.ShowAlleMeineGebiete = Model.ThemenListAlleGebiete.Any();
                }
            }
        }

        private void MehrEntdeckenEvent(object obj)
        {
            MenuHelper.ThrowMenuItemCalledEvent("ThemenAuswahlView");
        }


        private void LoadData()
        {
            // Sorted by Bezeichnung, so both lists are filled in alphabetical order.
            var themenList = BueffelnHelper.GetService<IThemaAccess>(true).GetThemenList().OrderBy(a => a.Bezeichnung);
            var aktiveThemen = BueffelnHelper.GetService<IAktivesThemaAccess>(true).GetAktiveThemen();

            //Aktuelles Thema muss in Liste der aktiven Themen sein.
            string currentThemaId = BueffelnHelper.GetService<IThemaAccess>(true).GetThema()?.obj_id;
            // Repairs the stored data: when the current Thema is missing from the active entries,
            // it is added both to the in-memory list and to storage, so its cell lands in the
            // active list below.
            if (!aktiveThemen.Any(a => a.thema_id == currentThemaId) && currentThemaId!=null)
            {
                var newAktivesThema = new AktivesThema { thema_id = currentThemaId };
                aktiveThemen.Add(newAktivesThema);
                BueffelnHelper.GetService<IAktivesThemaAccess>(true).AddItem(newAktivesThema);
            }

            foreach (var item in themenList)
            {
                ThemenCellContent cell = new ThemenCellContent
                {
                    Text = item.Bezeichnung,
                    RowHeight = 60,
                    Icon = BueffelnHelper.GetService<IThemaAccess>(true).LoadThemaIcon(item.obj_id),
                    ThemaId = item.obj_id,
                    IsDownloaded = BueffelnHelper.GetService<IThemaAccess>(true).IsDbDownloaded(item.obj_id),
                };
                // A cell starts expanded only if it is the current Thema and its database is
                // downloaded; the current Thema always gets the green colours, downloaded or not.
                cell.IsExpanded = cell.IsDownloaded && item.obj_id == currentThemaId;
                cell.IsAktiv = aktiveThemen.Any(a => a.thema_id == item.obj_id);
                cell.GebietID = item.Gebiet_id;
                if (item.obj_id == currentThemaId)
                {
                    cell.FrameBackgroundColor = BueffelnHelper.GetStyle().GreenButtonColor;
                    cell.FrameTextColor = BueffelnHelper.GetStyle().DefaultTextColorLight;
                }
                else
                {
                    cell.FrameBackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;
                    cell.FrameTextColor = BueffelnHelper.GetStyle().DefaultTextColor;
                }

                // Collection changes are sent to the main thread because this method runs on a
                // background task; each cell goes into exactly one of the two lists.
                if (cell.IsAktiv)
                    Device.BeginInvokeOnMainThread(delegate { Model.ThemenListAktiv.Add(cell); });
                else
                    Device.BeginInvokeOnMainThread(delegate { Model.ThemenListAlleGebiete.Add(cell); });
            }
            // Queued after all the adds, so the visibility flag is computed from the filled "all
            // areas" list.
            Device.BeginInvokeOnMainThread(delegate { Model.ShowAlleMeineGebiete = Model.ThemenListAlleGebiete.Any(); });
        }
    }
}
