/*
 * Loads the last stored exam evaluation once, during construction, and exposes its items sorted by
 * KapitelNr. If no evaluation is stored, the list is empty rather than null.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Logic;
using Bueffeln.Menu;
using Bueffeln.Model;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;

namespace Bueffeln.ViewModel
{
	public class PruefungErgebnisViewModel
	{

		public PruefungErgebnisModel Model { get; private set; }

		public PruefungErgebnisViewModel()
		{
			Model = new PruefungErgebnisModel();

			var letztePruefungAuswertung = BueffelnHelper.GetService<IPruefungsModusHandler>().LoadLastPruefungAuswertung();


			if (letztePruefungAuswertung == null)
			{
				this.Model.Pruefungsergebnisse = new ObservableCollection<Dtos.Database.PruefungAuswertungItem>();
			}
			else
			{
				// OrderBy is stable, so items with the same KapitelNr keep their stored order.
				this.Model.Pruefungsergebnisse = new ObservableCollection<Dtos.Database.PruefungAuswertungItem>(letztePruefungAuswertung.Auswertung.OrderBy(a => a.KapitelNr));
			}
		}
	}
}
