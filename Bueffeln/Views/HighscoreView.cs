/*
 * Shows a highscore page whose content is an empty grid, on the default background color, with a
 * new HighscoreViewModel as binding context.
 */
using Xamarin.Forms;
using Bueffeln.ViewModel;
using Bueffeln.Connectoren;
using Bueffeln.Controls;


namespace Bueffeln.Views
{
	public class HighscoreView : ViewBase
	{
		public HighscoreView()
		{
			BindingContext = new HighscoreViewModel();
			BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

			Grid mainGrid = new Grid
			{

			};

            Content = mainGrid;

		}
	}
}
