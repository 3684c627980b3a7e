/*
 * Chooses the ThemaView variant by group code, but first decides which topic to inspect: the one
 * named by ThemaViewConnector.ThemaId when CalledFromConnector reports CalledFrom.Thema for this
 * view, otherwise the current topic.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces.GUI;
using Bueffeln.Views;
using System;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Amateurfunk.UI
{
    public class ThemaViewFactory : IViewFactory
    {
        public ContentView CreateView()
        {
            Thema thema;

            // A null or empty id falls back to the current topic instead of looking up a blank id.
            if (CalledFromConnector.GetCalledFrom("ThemaView") == CalledFrom.Thema
                && !String.IsNullOrEmpty(ThemaViewConnector.ThemaId))
            {
                thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(ThemaViewConnector.ThemaId);
            }
            else
            {
                thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            }

            if (thema.GruppenKz == "AMATEURFUNKKLASSEA")
            {
                return new AmateurfunkA.UI.ThemaView();
            }
            else
            {
                // Only class A has its own ThemaView; every other code, class E included, gets the
                // general one.
                return new Bueffeln.Views.ThemaView();
            }
        }
    }
}
