/*
 * Prepares the learning screen. It switches the configuration to the current topic, creates the
 * model, decides trial mode and picks the embedded list: the chapter list when the topic has
 * chapters, otherwise the question list. Model creation, trial setup and command setup are
 * virtual, so subclasses can replace them.
 */
using Bueffeln.Model;
using Bueffeln.Views;
using System.Windows.Input;
using Xamarin.Forms;
using Bueffeln.Menu;
using Bueffeln.Connectoren;

namespace Bueffeln.ViewModel
{
    public class LernenViewModel
    {
        public LernenViewModel(LernenView view)
        {
            BueffelnHelper.GetService<IConfigurationHandler>().ChangeConfigurationThema(BueffelnHelper.GetService<IThemaAccess>().GetThema().obj_id);

            Model = GetModel();

            // Must run after GetModel because it writes to Model. It also sets the shared "learn
            // all" label used by the learn-o-meter connector.
            SetProbelernen();

            if (BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList().Count > 0)
            {
                this.Model.ViewKey = nameof(KapitelListView);
            }
            else {
                this.Model.ViewKey = nameof(FragenLernenListView);
            }
            InitCommands();
        }

        public LernenModel Model { get; private set; }

        protected virtual LernenModel GetModel()
        {
            return new LernenModel();
        }

        protected virtual void SetProbelernen()
        {
            // Trial mode applies only in a container app without the full version on a paid topic.
            var probeLernen = BueffelnHelper.Config().IsContainerApp() && !BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion()
                                && !BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos();
            LernOMeterViewConnector.AllesLernenText = BueffelnHelper.Translate(probeLernen ? "Probelernen" : "allesLernen");

            this.Model.Probelernen = probeLernen;
        }

        public ICommand HinweisTappedCommand { get; set; }

        protected virtual void InitCommands()
        {
            HinweisTappedCommand = new Command(HinweisTappedEvent);
        }

        private void HinweisTappedEvent(object obj)
        {
            // Reopens the learning view with the topic name as the title.
            MenuHelper.ThrowMenuItemCalledEvent(nameof(LernenView), BueffelnHelper.GetService<IThemaAccess>().GetThema().Bezeichnung);
        }
    }
}
