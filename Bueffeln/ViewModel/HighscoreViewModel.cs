/*
 * Exposes a new HighscoreModel for binding; the constructor calls InitCommands, which sets up no
 * commands.
 */
using Bueffeln.Model;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    public class HighscoreViewModel
    {
        public HighscoreViewModel()
        {
            InitCommands();
            Model = new HighscoreModel();
        }

        public HighscoreModel Model { get; private set; }

        private void InitCommands()
        {
        }
    }
}
