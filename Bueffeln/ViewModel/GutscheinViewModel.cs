/*
 * View model for a voucher screen. The constructor creates the model and fills its code from the
 * configuration handler, and the web-page command opens a browser page whose address ends with
 * that code as a query parameter.
 */
using Bueffeln.Model;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Bueffeln.ViewModel
{
    public class GutscheinViewModel
    {
        public GutscheinViewModel()
        {
            InitCommands();
            Model = new GutscheinModel();
            Model.Gutscheincode = BueffelnHelper.GetService<IConfigurationHandler>().GetGutscheincode();
        }

        public GutscheinModel Model { get; private set; }

        public ICommand OpenWebPageCommand { get; set; }

        private void InitCommands()
        {
            OpenWebPageCommand = new Command(OpenWebPageEvent);
        }

        private void OpenWebPageEvent(object obj)
        {
            // The code is appended to the address as it is, and the returned task is not awaited.
            Launcher.OpenAsync(new Uri("https://www.voucher-portal.example/?CODE=" + Model.Gutscheincode));
        }
    }
}
