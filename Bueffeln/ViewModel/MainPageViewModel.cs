/*
 * Builds the main page model, publishes it through App.MainPageModel and asks the start helper to
 * set the first view. It also keeps a shared list of cancellation sources for background timer
 * actions, and cancels all of them when the model's ViewKey property changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bueffeln.Model;
using Bueffeln.Shared;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    public class MainPageViewModel
    {
        public MainPageModel Model { get; private set; }

        public MainPageViewModel()
        {
            Model = new MainPageModel();
            App.MainPageModel = Model;

            BueffelnHelper.GetService<IGuiAppStartHelper>(true).SetStartView();
            Model.PropertyChanged += Model_PropertyChanged;
        }

        /// <summary>
        /// Static and shared by every instance; each StartTimer call adds one source, and a ViewKey
        /// change empties the list.
        /// </summary>
        private static List<System.Threading.CancellationTokenSource> timerTokenSource = new List<System.Threading.CancellationTokenSource>();

        /// <summary>
        /// The action runs on the thread pool and gets the token, so it must check the token itself
        /// to stop; StartTimer never cancels anything on its own.
        /// </summary>
        public static void StartTimer(Action<System.Threading.CancellationToken> action)
        {
            System.Threading.CancellationTokenSource token = new System.Threading.CancellationTokenSource();
            timerTokenSource.Add(token);

            System.Threading.Tasks.Task.Run(delegate
            {
                action(token.Token);
            });
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName=="ViewKey")
            {
                //Alle Timer stoppen
                foreach (var item in timerTokenSource)
                {
                    item.Cancel();
                }
                // The cancelled sources are dropped and a fresh list is started, so a later view
                // change cancels only timers started after this one.
                timerTokenSource = new List<System.Threading.CancellationTokenSource>();
            }
        }
    }
}
