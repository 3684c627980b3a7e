/*
 * Holds a BedienungshilfeModel created once in the constructor and exposed read-only, adding no
 * behaviour of its own.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Database;
using Bueffeln.Model;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    public class BedienungshilfeViewModel
    {
        public BedienungshilfeViewModel()
        {
            this.Model = new BedienungshilfeModel();
        }

        public BedienungshilfeModel Model { get; private set; }

    }
}
