/*
 * Decides per question whether an ad may be shown and picks an ad link for the theme's Gebiet_id,
 * also refreshing the stored links from the web service. ShowWerbung keeps a countdown that
 * restarts on a theme change. GetWerbelink remembers the last index drawn per key to avoid showing
 * the same link twice in a row, and the ad-size flag is only stored.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Exceptions;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bueffeln.Logic
{
	public class WerbelinkHandler : IWerbelinkHandler
	{
		private bool ShowAdSize;
		private string currentThema;
		private Dictionary<string, int> lastIdList = new Dictionary<string, int>();
		private Random rand = new Random();
		private int AnzahlFragenBisWerbung = -1;

		/// <summary>
		/// Counts calls down from the theme's WerbungIntervall. With interval 3 the countdown runs
		/// 2, 1, 0, then 3, 2, 1, 0, so every third call may show an ad. At zero it restarts even
		/// when the free-app, full-version or connection checks then refuse the ad. An interval of
		/// 0 keeps the countdown at -1, so no ad is shown.
		/// </summary>
		public bool ShowWerbung(Thema themaObj)
		{
			try
			{
				if (themaObj.obj_id != currentThema)
				{
					AnzahlFragenBisWerbung = -1;
				}

				currentThema = themaObj.obj_id;

				//Werbung
				if (AnzahlFragenBisWerbung == -1)
				{
					AnzahlFragenBisWerbung = themaObj.WerbungIntervall - 1;
				}
				else if (AnzahlFragenBisWerbung != 0)
				{
					AnzahlFragenBisWerbung--;
				}

				if (AnzahlFragenBisWerbung == 0)
				{
					AnzahlFragenBisWerbung = themaObj.WerbungIntervall;
					if (themaObj.AppKostenlos)
					{
						if (BueffelnHelper.Config().WerbungBeiVollversion() || !BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion(themaObj))
						{
							if (CurrentStateHandler.CurrentState.IsConnected || CurrentStateHandler.CurrentState.WifiEnabled)
							{
								return true;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.ReportBackgroundException(e, "WerbelinkHandler.ShowAmazonWerbung");
			}

			return false;
		}

		public Werbelink GetWerbelink(Thema themaObj)
		{
			try
			{
				string key = themaObj.Gebiet_id;
				List<Werbelink> ads = BueffelnHelper.GetService<IWerbelinksAccess>().GetWerbelink(key);

				if (ads.Count == 0)
				{
					return null;
				}

				// Redraws until the index differs from the one last returned for this key; with a
				// single ad, the same index is allowed.
				int rndNumber = rand.Next(0, ads.Count);
				if (lastIdList.ContainsKey(key))
				{
					while (rndNumber == lastIdList[key])
					{
						if (ads.Count < 2)
						{
							break;
						}
					
						rndNumber = rand.Next(0, ads.Count);
					}
				}
				else
				{
					lastIdList.Add(key, rndNumber);
				}

				lastIdList[key] = rndNumber;
				return ads[lastIdList[key]];
			}
			catch (Exception e)
			{
				ExceptionHandler.ReportBackgroundException(e, "WerbelinkHandler.GetWerbelink");
				return null;
			}
		}

		public async Task LoadWerbelinksAsync()
		{
			WebServiceGetWerbelinkResult werbelinkList = new WebServiceGetWerbelinkResult();
			try
			{
				Thema thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
				// Stored links are deleted before the request. A ConnectionNotPossibleException is
				// ignored without a report and leaves no links until the next successful load.
				// Other failures are reported with the serialized result.
				if (!string.IsNullOrEmpty(thema.obj_id))
				{
					BueffelnHelper.GetService<IWerbelinksAccess>().DeleteAll();
					werbelinkList = await BueffelnHelper.GetService<IWebServiceAccess>().GetWerbelinksAsync(thema.obj_id, thema.Gebiet_id);
					BueffelnHelper.GetService<IWerbelinksAccess>().InsertWerbelinks(werbelinkList.Werbelinks);
				}
			}
			catch (ConnectionNotPossibleException)
			{
			}
			catch (Exception e)
			{
				ExceptionHandler.ReportBackgroundException(e, false, "WerbelinkHandler.LoadWerbelinksAsync", JsonConvert.SerializeObject(werbelinkList));
			}
		}

		public bool GetShowAdSize()
		{
			return ShowAdSize;
		}

		public void SetShowAdSize(bool showAdSize)
		{
			ShowAdSize = showAdSize;
		}
	}
}
