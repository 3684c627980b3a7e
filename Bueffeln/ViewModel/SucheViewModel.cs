/*
 * Backs a search screen that also shows three prepared question lists (wrongly answered,
 * remembered and updated) and starts learning sessions from any of them. Each learning path turns
 * a list into Frage_Key ids, sets IFrageHandler.Modus to Lieblingsfragen, hands the keys and a
 * start index to IFrageReihenfolgeHandler.SetFragenListe, and only then raises the menu event that
 * opens FrageView. A static SucheModel carries state from one instance to the next, and the
 * constructor seeds a new model from it. Selecting a result works through the model's
 * PropertyChanged event. Searches run inside an overlay and are guarded by a named lock that every
 * exit path releases.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Bueffeln.Connectoren;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Model;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Bueffeln.Menu;

namespace Bueffeln.ViewModel;

public class SucheViewModel
{
    public SucheModel Model { get; private set; }
    /// <summary>
    /// Shared across all instances: the constructor passes it to the new SucheModel's constructor
    /// and then points it at the new Model, so the next instance is seeded from the latest one.
    /// </summary>
    public static SucheModel LastSucheModel { get; set; }

    public SucheViewModel()
    {
        // Commands are created before any model work so the command properties are already set
        // when the view binds.
        InitCommands();

        // Only the first instance creates a starting model, with a search header showing a count
        // of 0.
        if (LastSucheModel == null)
        {
            LastSucheModel = new SucheModel();
            LastSucheModel.HeaderText_Suchergebnisse = $"{BueffelnHelper.Translate("Suchergebnisse")} ({0})";
        }
        Model = new SucheModel(LastSucheModel);
        LastSucheModel = Model;

        // This subscription is what turns a change of SelectedResult into the start of a learning
        // session.
        Model.PropertyChanged += Model_PropertyChanged;
        // The last constructed instance owns this callback; each new instance overwrites it, so
        // only the newest model's remembered section gets expanded.
        SucheViewModelConnector.GemerkteFragenOeffnen = () =>
        {
            Model.IsGemerkteFragenExpanded = true;
        };

        Model.Icon_Suchergebnisse = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Suche.icn_lupe_schwarz.png");
        Model.Icon_FalscheFragen = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Suche.icn_falschbeantwortetefragen.png");        
        Model.Icon_GemerkteFragen = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Suche.icn_gemerkteFragen.png");
        Model.Icon_AktualisierteFragen = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Suche.icn_aktualisiertefragen.png");

        // The lists are refilled in place rather than replaced, so the collection objects held by
        // the model stay the same and bound views get Clear/Add notifications.
        SetObservableCollection(Model.FalscheFragen, BueffelnHelper.GetService<ISucheHandler>().GetFalscheFragen());
        SetObservableCollection(Model.GemerkteFragen, BueffelnHelper.GetService<ISucheHandler>().GetGemerkteFragen());
        SetObservableCollection(Model.AktualisierteFragen, BueffelnHelper.GetService<ISucheHandler>().GetAktualisierteFragen());

        // Headers show the item count, e.g. three wrongly answered questions give the translated
        // label followed by "(3)".
        Model.HeaderText_FalscheFragen = $"{BueffelnHelper.Translate("FalschBeantworteteFragen")} ({Model.FalscheFragen.Count})";
        Model.HeaderText_GemerkteFragen = $"{BueffelnHelper.Translate("GemerkteFragen")} ({Model.GemerkteFragen.Count})";
        Model.HeaderText_AktualisierteFragen = $"{BueffelnHelper.Translate("AktualisierteFragen")} ({Model.AktualisierteFragen.Count})";

        // A non-empty list gets black button text; an empty one gets light gray.
        Model.ButtonTextColor_FalscheFragen = Model.FalscheFragen.Count > 0 ? Color.Black : Color.LightGray;
        Model.ButtonTextColor_GemerkteFragen = Model.GemerkteFragen.Count > 0 ? Color.Black : Color.LightGray;
        Model.ButtonTextColor_AktualisierteFragen = Model.AktualisierteFragen.Count > 0 ? Color.Black : Color.LightGray;
    }

    /// <summary>
    /// Empties the target collection, then adds the items one by one in list order; an empty list
    /// leaves the collection empty.
    /// </summary>
    private void SetObservableCollection(ObservableCollection<Frage_Suchergebnis> collection, List<Frage_Suchergebnis> list)
    {
        collection.Clear();
        foreach (var item in list)
        {
            collection.Add(item);
        }
    }

    private async void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A null selection is ignored, so SearchEvent setting SelectedResult to null does not
        // start a session.
        if (e.PropertyName == nameof(SucheModel.SelectedResult) && Model.SelectedResult != null)
        {
            var keyList = new List<Frage_Key>();
            var index = 0;
            // The lists are checked in a fixed order: results, remembered, wrong, updated. The
            // first list containing the item supplies both the keys and the start index. For
            // example, tapping the third of five search results gives index 2 and five keys.
            if (Model.ResultList.Contains(Model.SelectedResult))
            {
                index = Model.ResultList.IndexOf(Model.SelectedResult);
                keyList = Model.ResultList.Select(a => new Frage_Key { obj_id = a.obj_id }).ToList();
            }
            else if (Model.GemerkteFragen.Contains(Model.SelectedResult))
            {
                index = Model.GemerkteFragen.IndexOf(Model.SelectedResult);
                keyList = Model.GemerkteFragen.Select(a => new Frage_Key { obj_id = a.obj_id }).ToList();
            }
            else if (Model.FalscheFragen.Contains(Model.SelectedResult))
            {
                index = Model.FalscheFragen.IndexOf(Model.SelectedResult);
                keyList = Model.FalscheFragen.Select(a => new Frage_Key { obj_id = a.obj_id }).ToList();
            }
            else if (Model.AktualisierteFragen.Contains(Model.SelectedResult))
            {
                index = Model.AktualisierteFragen.IndexOf(Model.SelectedResult);
                keyList = Model.AktualisierteFragen.Select(a => new Frage_Key { obj_id = a.obj_id }).ToList();
            }
            else
            {
                // An item found in none of the lists is learned alone, with start index 0.
                keyList.Add(new Frage_Key { obj_id = Model.SelectedResult.obj_id });
            } 

            BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Lieblingsfragen;
            BueffelnHelper.GetService<IFrageReihenfolgeHandler>().SetFragenListe(keyList, index);

            // The item is captured so the color reset after the delay hits the same item even if
            // SelectedResult changes meanwhile.
            var tmp = Model.SelectedResult;
            Device.BeginInvokeOnMainThread(() =>
            {
                // The tapped row flashes light green for about 200 ms as feedback, then returns to
                // the default color before navigation.
                tmp.ListViewItemBackgroundColor = BueffelnHelper.GetStyle().LightGreen;
            });
            await Task.Delay(200);
            Device.BeginInvokeOnMainThread(() =>
            {
                tmp.ListViewItemBackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;
            });
            // Navigation is raised only after the mode and question list have been set above.
            MenuHelper.ThrowMenuItemCalledEvent("FrageView", BueffelnHelper.Translate("SuchergebnisLernenHeader"), false);
        }
    }

    public ICommand SearchCommand { get; set; }
    public ICommand ClearSearchCommand { get; set; }
    public ICommand GemerkteFragenZuruecksetzenCommand { get; set; }
    public ICommand SuchergebnisseLernenCommand { get; set; }
    public ICommand FalschBeantworteteFragenLernenCommand { get; set; }
    public ICommand GemerkteFragenLernenCommand { get; set; }
    public ICommand AktualisierteFragenLernenCommand { get; set; }    
    public ICommand TapCommand { get; set; }


    private void InitCommands()
    {
        SearchCommand = new Command(SearchEvent);
        ClearSearchCommand = new Command(ClearSearchEvent);
        GemerkteFragenZuruecksetzenCommand = new Command(GemerkteFragenZuruecksetzenEvent);
        SuchergebnisseLernenCommand = new Command(SuchergebnisseLernenEvent);
        FalschBeantworteteFragenLernenCommand = new Command(FalschBeantworteteFragenLernenEvent);
        GemerkteFragenLernenCommand = new Command(GemerkteFragenLernenEvent);
        AktualisierteFragenLernenCommand = new Command(AktualisierteFragenLernenEvent);
        TapCommand = new Command(TapEvent);
    }

    /// <summary>
    /// Assigns a fresh empty collection instead of clearing, so the previous result collection
    /// object is not modified.
    /// </summary>
    private void ClearSearchEvent(object obj)
    {
        Model.ResultList = new ObservableCollection<Frage_Suchergebnis>();
    }

    private void TapEvent(object obj)
    {
        // Setting the selection triggers Model_PropertyChanged, which starts learning from the
        // tapped item.
        Model.SelectedResult = (Frage_Suchergebnis)obj;
    }

    private void AktualisierteFragenLernenEvent(object obj)
    {
        // The body is passed to RunInLock keyed by this method's name; the other learn handlers
        // follow the same pattern with their own names.
        BueffelnHelper.GetService<ILockHandler>().RunInLock(nameof(AktualisierteFragenLernenEvent), () =>
        {
            // An empty list does nothing: no mode change and no navigation.
            if (Model.AktualisierteFragen.Count > 0)
            {
                BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Lieblingsfragen;
                BueffelnHelper.GetService<IFrageReihenfolgeHandler>().SetFragenListe(Model.AktualisierteFragen.Select(a => new Frage_Key { obj_id = a.obj_id }).ToList(), 0);
                MenuHelper.ThrowMenuItemCalledEvent("FrageView", BueffelnHelper.Translate("AktualisierteFragenLernenHeader"), false);
            }
        });
    }

    private void GemerkteFragenLernenEvent(object obj)
    {
        BueffelnHelper.GetService<ILockHandler>().RunInLock(nameof(GemerkteFragenLernenEvent), () =>
        {
            if (Model.GemerkteFragen.Count > 0)
            {
                BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Lieblingsfragen;
                var keyList = Model.GemerkteFragen.Select(a => new Frage_Key { obj_id = a.obj_id }).ToList();

                // With the setting enabled, the key order is shuffled with Scramble; the session
                // still starts at index 0.
                if (BueffelnHelper.GetSettings().GemerkteFragenLernenRandomEnabled)
                {
                    keyList = keyList.Scramble();
                }
                
                BueffelnHelper.GetService<IFrageReihenfolgeHandler>().SetFragenListe(keyList, 0);
                MenuHelper.ThrowMenuItemCalledEvent("FrageView", BueffelnHelper.Translate("GemerkteFragenLernenHeader"), false);
            }
        });
    }

    private void FalschBeantworteteFragenLernenEvent(object obj)
    {
        BueffelnHelper.GetService<ILockHandler>().RunInLock(nameof(FalschBeantworteteFragenLernenEvent), () =>
        {
            if (Model.FalscheFragen.Count > 0)
            {
                BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Lieblingsfragen;
                BueffelnHelper.GetService<IFrageReihenfolgeHandler>().SetFragenListe(Model.FalscheFragen.Select(a => new Frage_Key { obj_id = a.obj_id }).ToList(), 0);
                MenuHelper.ThrowMenuItemCalledEvent("FrageView", BueffelnHelper.Translate("FalscheFragenLernenHeader"), false);
            }
        });
    }

    private void GemerkteFragenZuruecksetzenEvent(object obj)
    {
        // The null-conditional yields null for a missing collection, and null > 0 is false, so no
        // dialog is shown.
        if (Model.GemerkteFragen?.Count > 0)
        {
            // The Yes callback is the only place the reset happens. It clears the stored
            // remembered questions and the in-memory list, sets the header to 0, grays the button
            // and collapses the section. No callback is passed for No.
            void yes()
            {
                BueffelnHelper.GetService<ILockHandler>().RunInLock(nameof(GemerkteFragenZuruecksetzenEvent), () =>
                {
                    BueffelnHelper.GetService<IGemerkteFrageAccess>().ResetGemerkteFragen();
                    Model.GemerkteFragen.Clear();
                    Model.HeaderText_GemerkteFragen = $"{BueffelnHelper.Translate("GemerkteFragen")} ({0})";
                    Model.ButtonTextColor_GemerkteFragen = Color.LightGray;
                    Model.IsGemerkteFragenExpanded = false;
                });
            }
            OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, BueffelnHelper.Translate("Hinweis"), BueffelnHelper.Translate("gemerkteFragenWirklichZuruecksetzen"), yes, null, null);
        }
    }

    private void SuchergebnisseLernenEvent(object obj)
    {
        BueffelnHelper.GetService<ILockHandler>().RunInLock(nameof(SuchergebnisseLernenEvent), () =>
        {
            // A null or empty result list skips the session entirely.
            if (Model.ResultList?.Count > 0)
            {
                BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Lieblingsfragen;
                BueffelnHelper.GetService<IFrageReihenfolgeHandler>().SetFragenListe(Model.ResultList.Select(a => new Frage_Key { obj_id = a.obj_id }).ToList(), 0);
                MenuHelper.ThrowMenuItemCalledEvent("FrageView", "Suche: Fragen lernen", false);
            }
        });
    }

    private void SearchEvent(object obj)
    {
        // Results are cleared before the lock check, so the list is emptied even when another
        // search holds the lock and this one is skipped.
        Model.ResultList = new ObservableCollection<Frage_Suchergebnis>();
        // GetLock returns whether the lock was obtained. Every path after it releases the lock:
        // the test branch before throwing, and the async body in its finally.
        if (BueffelnHelper.GetService<ILockHandler>().GetLock(nameof(SearchEvent)))
        {
            if (Model.SearchText == "dev_throwexception")
            {
                BueffelnHelper.GetService<ILockHandler>().ReleaseLock(nameof(SearchEvent));
                // Throws synchronously after releasing the lock, so a later search can still
                // obtain it.
                throw new System.InvalidOperationException("dev_throwtestexception wurde aufgerufen!");
            }

            OverlayHelper.LoadAsync(async () =>
            {
                try
                {
                    Model.SelectedResult = null;

                    // With empty text, the results are reset on the main thread. The return still
                    // runs the finally block, which releases the lock.
                    if (string.IsNullOrEmpty(Model.SearchText))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Model.ResultList = new ObservableCollection<Frage_Suchergebnis>();
                            Model.IsSuchergebnisseExpanded = false;
                            Model.HeaderText_Suchergebnisse = $"{BueffelnHelper.Translate("Suchergebnisse")} ({0})";
                        });
                        return;
                    }
                    // The limit is passed to every search and also decides which header format is
                    // used below.
                    int maxItemCount = 50;
                    if (Model.SearchText.StartsWith("dev_") || Model.SearchText.StartsWith("cmd_"))
                    {
                        // When RunDevCommand returns true, the text is cleared and nothing else
                        // changes. When it returns false, execution falls through with the empty
                        // ResultList from above, so the section expands with a header of 0.
                        if (BueffelnHelper.GetService<IDebugHelper>().RunDevCommand(Model.SearchText))
                        {
                            Model.SearchText = string.Empty;
                            return;
                        }
                    }
                    else if (Model.SearchText.StartsWith("typ!"))
                    {
                        // The prefix "typ!" is four characters, so "typ!abc" searches for question
                        // type "abc".
                        var fragentyp = Model.SearchText.Substring(4);
                        var resultList = await BueffelnHelper.GetService<ISucheHandler>().SearchFragentypAsync(fragentyp, maxItemCount);
                        Model.ResultList = new ObservableCollection<Frage_Suchergebnis>(resultList);
                    }
                    else if (Model.SearchText.StartsWith("nr!"))
                    {
                        // The prefix "nr!" is three characters, so "nr!12" searches for number
                        // "12".
                        var nr = Model.SearchText.Substring(3);
                        var resultList = await BueffelnHelper.GetService<ISucheHandler>().SearchNrAsync(nr, maxItemCount);
                        Model.ResultList = new ObservableCollection<Frage_Suchergebnis>(resultList);
                    }
                    else
                    {
                        var resultList = await BueffelnHelper.GetService<ISucheHandler>().SearchAsync(Model.SearchText, maxItemCount);
                        Model.ResultList = new ObservableCollection<Frage_Suchergebnis>(resultList);
                    }
                    Model.IsSuchergebnisseExpanded = true;
                    // Fewer than 50 hits show the plain count. Exactly 50, meaning the limit was
                    // reached, shows the translated "limited to" text with 50.
                    if (Model.ResultList.Count < maxItemCount)
                    {
                        Model.HeaderText_Suchergebnisse = $"{BueffelnHelper.Translate("Suchergebnisse")} ({Model.ResultList.Count})";
                    }
                    else
                    {
                        Model.HeaderText_Suchergebnisse = $"{BueffelnHelper.Translate("Suchergebnisse")} ({BueffelnHelper.Translate("SuchergebnisBegrenztAuf")} {Model.ResultList.Count})";
                    }
                }
                catch (System.Exception ex)
                {
                    // Exceptions are reported under this method's name and not rethrown; the
                    // finally block still releases the search lock.
                    ExceptionHandler.ReportBackgroundException(ex, nameof(SearchEvent));
                }
                finally
                {
                    BueffelnHelper.GetService<ILockHandler>().ReleaseLock(nameof(SearchEvent));
                }
            });
        }
    }
}
