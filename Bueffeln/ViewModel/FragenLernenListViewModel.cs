/*
 * Builds the list of questions the user can pick from and sends each of the three ways to start
 * learning to the question view. The constructor subscribes to the model and creates the commands.
 * It then loads the questions on a background task behind the loading overlay, turns each one into
 * a 60-unit cell labelled by GetFrageText, and sizes the list to fit. A cell tap, the
 * all-questions command and the remembered-questions command each set the query mode and the
 * question order on the shared services, and only then raise the menu event for "FrageView".
 */
using Bueffeln.Controls;
using Bueffeln.Model;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace Bueffeln.ViewModel
{
    public class FragenLernenListViewModel
    {
        public FragenLernenListModel Model { get; set; }

        public FragenLernenListViewModel()
        {
            this.Model = new FragenLernenListModel();
            // Subscribed before FragenCellList is ever assigned, so any selection made on the
            // loaded list reaches Model_PropertyChanged.
            this.Model.PropertyChanged += Model_PropertyChanged;

            this.InitCommands();

            // Loading runs on a separate task, so the constructor returns at once and the list and
            // its height are filled into the model later.
            Task.Run(() =>
            {
                OverlayHelper.LoadAsync(() => 
                {
                    // Select is deferred: GetFrageText runs for each question only when the
                    // ObservableCollection constructor below enumerates the sequence.
                    var fragenCellList = BueffelnHelper.GetService<IFrageAccess>(true).GetFragenList().Select(a => new ObjectCellContent()
                    {
                        Text = this.GetFrageText(a),
                        ObjectId = a.obj_id,
                        RowHeight = 60,
                    });

                    this.Model.FragenCellList = new ObservableCollection<ObjectCellContent>(fragenCellList);
                    // The height is the sum of the row heights plus 15, for example 10 questions
                    // at 60 each give 615.
                    this.Model.ListViewHeight = this.Model.FragenCellList.Sum(a => a.RowHeight) + 15;
                });
            });
        }

        public ICommand GemerkteFragenLernenCommand { get; set; }
        public ICommand AlleFragenLernenCommand { get; set; }

        private void InitCommands()
        {
            this.GemerkteFragenLernenCommand = new Xamarin.Forms.Command(GemerkteFragenLernenEvent);
            this.AlleFragenLernenCommand = new Xamarin.Forms.Command(AlleFragenLernenEvent);
        }

        private void AlleFragenLernenEvent(object obj)
        {
            // Runs through the lock handler under its own key, which differs from the key used by
            // the remembered-questions command.
            BueffelnHelper.GetService<ILockHandler>(true).RunInLock("LernenCommandEvent", () =>
            {
                // A null selection is passed here, unlike a cell tap, which passes the ObjectId of
                // the tapped cell.
                BueffelnHelper.GetService<IFrageReihenfolgeHandler>(true).LoadFragen((string)null);
                BueffelnHelper.GetService<IFrageHandler>(true).Modus = AbfrageModus.Unterkapitel;

                // The header is the translated "Probelernen" only when all three hold: it is a
                // container app, the full version is not owned, and the topic is not free.
                // Otherwise the header is empty.
                string topBarText = (BueffelnHelper.Config().IsContainerApp()
                    && !BueffelnHelper.GetService<IInAppPurchaseLogicHandler>(true).IsVollversion()
                    && !BueffelnHelper.GetService<IThemaAccess>(true).ThemaKostenlos()
                    ? BueffelnHelper.Translate("Probelernen") : "");

                Menu.MenuHelper.ThrowMenuItemCalledEvent("FrageView", topBarText);
            });
        }

        private void GemerkteFragenLernenEvent(object obj)
        {
            BueffelnHelper.GetService<ILockHandler>(true).RunInLock("GemerkteFragenLernenEvent", () =>
            {
                var thema_id = BueffelnHelper.GetService<ISettingsHandler>(true).GetSettings().AktivesThemaId;
                // Only entries whose IsGemerkt flag is set are kept, so records returned for sync
                // that are not marked are dropped.
                var gemerkteFragen = BueffelnHelper.GetService<IGemerkteFrageAccess>(true).GetGemerkteFragenForSync(thema_id).Where(a => a.IsGemerkt).ToList();
                if (gemerkteFragen.Count > 0)
                {
                    BueffelnHelper.GetService<IFrageHandler>(true).Modus = AbfrageModus.Gemerkt;

                    // Each key carries only the question id. The order handler receives the keys
                    // in this order, shuffled below if the setting is enabled.
                    var fragenKeys = gemerkteFragen.Select(a => new Dtos.Database.Frage_Key
                    {
                        obj_id = a.frage_id
                    }).ToList();

                    if (BueffelnHelper.GetSettings().GemerkteFragenLernenRandomEnabled)
                    {
                        fragenKeys = fragenKeys.Scramble();
                    }
                    BueffelnHelper.GetService<IFrageReihenfolgeHandler>(true).SetFragenListe(fragenKeys);

                    Menu.MenuHelper.ThrowMenuItemCalledEvent("FrageView", BueffelnHelper.Translate("GemerkteFragenLernenHeader"));
                }
                else
                {
                    // With nothing marked, neither the mode nor the order is changed, and the user
                    // only sees an information message.
                    OverlayHelper.ShowMessagebox(Dtos.Enums.MessageBoxType.Information, BueffelnHelper.Translate("KeineGemerktenFragen_Headline"), BueffelnHelper.Translate("KeineGemerktenFragen_Text"));
                }
            });
        }
        
        /// <summary>
        /// Builds a one-line description of the question for a background error report. Each field
        /// is read inside its own try, so a failing read appends a fixed "fehler" marker and the
        /// remaining fields are still tried.
        /// </summary>
        private void SendDebugInfos(Exception ex, Dtos.Database.Frage_Suchergebnis frage)
        {
            string debugInfo = "";
            try
            {
                debugInfo += "obj_id: " + frage.obj_id;
            }
            catch
            {
                debugInfo += "obj_id: fehler";
            }
            try
            {
                debugInfo += " OrgId: " + frage.OrgId;
            }
            catch
            {
                debugInfo += " OrgId: fehler";
            }
            try
            {
                debugInfo += " Fragentext:" + frage.Fragentext;
            }
            catch
            {
                debugInfo += " Fragentext:fehler";
            }
            try
            {
                debugInfo += " AusgabeText:" + frage.AusgabeText;
            }
            catch
            {
                debugInfo += " AusgabeText:fehler";
            }
            try
            {
                debugInfo += " IsLastItem:" + frage.IsLastItem.ToString();
            }
            catch
            {
                debugInfo += " obj_id:fehler";
            }

            ExceptionHandler.ReportBackgroundException(ex, "FragenLernenLisViewModel->GetFrageText. Frage:" + debugInfo);
        }
        /// <summary>
        /// Returns the OrgId, a separator and the question text converted from BBCode to plain
        /// text. A null Fragentext is reported through SendDebugInfos, and the method then carries
        /// on to build the text.
        /// </summary>
        private string GetFrageText(Dtos.Database.Frage_Suchergebnis frage)
        {
            try
            {
                if (frage.Fragentext is null)
                    throw new Exception("FrageText ist NULL!");
            }
            catch (Exception e)
            {
                SendDebugInfos(e, frage);
            }

            // Avoids a doubled period: "3.2." gives "3.2. Text", and "3.2" also gives "3.2. Text".
            var seperator = frage.OrgId.EndsWith(".") ? " " : ". ";

            return frage.OrgId + seperator + BueffelnHelper.GetService<IBbCodeConverter>(true).ConvertBBCodeToText(frage.Fragentext, null, true);
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedFragenCell")
            {
                // A change of the selection back to null is ignored, so clearing the selection
                // starts nothing.
                if (this.Model.SelectedFragenCell != null)
                {
                    BueffelnHelper.GetService<IFrageHandler>(true).Modus = AbfrageModus.Unterkapitel;
                    BueffelnHelper.GetService<IFrageReihenfolgeHandler>(true).LoadFragen(this.Model.SelectedFragenCell.ObjectId);
                    BueffelnHelper.GetService<ISoundHelper>(true).Play(SoundType.ButtonTone3);

                    Menu.MenuHelper.ThrowMenuItemCalledEvent("FrageView", Connectoren.LernOMeterViewConnector.AllesLernenText);
                }
            }
        }
    }
}
