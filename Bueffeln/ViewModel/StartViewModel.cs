/*
 * Holds the start screen, which shows one of three areas: login, register or forgotten password.
 * Each time an instance is constructed it rebinds the static actions that other view models use to
 * switch areas, shows one toast for a pending logout reason, and clears that reason. The start
 * command registers navigation as the caller and then switches the main view to topic selection.
 */
using System;
using Bueffeln.Connectoren;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Enums;
using Bueffeln.Menu;
using Bueffeln.Model;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    public class StartViewModel
    {
        public StartModel Model { get; private set; }

        /// <summary>
        /// Set before this view is created; it is read once in the constructor and then reset to
        /// Unknown, so each logout toast appears only once.
        /// </summary>
        public static LogoutInfo LogoutStatus { get; set; }

        public static Action ShowRegisterAreaAction;
        public static Action ShowLoginAreaAction;
        public static Action ShowPwVergessenAreaAction;

        public ICommand StartBueffelnCommand { get; set; }

        public StartViewModel()
        {
            Model = new StartModel();

            // These static actions are reassigned on every construction, so they always act on the
            // most recently created instance.
            ShowRegisterAreaAction = () => { ShowRegisterAreaActionEvent(); };
            ShowLoginAreaAction = () => { ShowLoginAreaActionEvent(); };
            ShowPwVergessenAreaAction = () => { ShowPwVergessenActionEvent(); };
            
            switch (LogoutStatus)
            {
                case LogoutInfo.User:
                    RootPage.ShowToast("Du wurdest erfolgreich abgemeldet", 4);
                    break;
                case LogoutInfo.DeleteProfile:
                    RootPage.ShowToast("Dein Account wurde erfolgreich gelöscht", 6);
                    break;
                case LogoutInfo.WebServiceAccess:
                    RootPage.ShowToast("Eine neuanmeldung ist erforderlich", 6);
                    break;
                case LogoutInfo.SetHash:
                    RootPage.ShowToast("Ein Fehler ist aufgetreten bitte melde dich erneut an", 7);
                    break;
            }

            LogoutStatus = LogoutInfo.Unknown;

            InitCommands();
        }

        private void InitCommands()
        {
            StartBueffelnCommand = new Command(StartBueffelnEvent);
        }

        private void StartBueffelnEvent(object obj)
        {
            // The caller is registered before ViewKey changes, so the topic view can see that it
            // was opened from navigation.
            CalledFromConnector.SetCalledFrom("ThemenAuswahlView", CalledFrom.Navigation);
            App.MainPageModel.ViewKey = "ThemenAuswahlView";
        }

        private void ShowRegisterAreaActionEvent()
        {
            // Each area method sets all three flags, so exactly one area is shown at a time.
            Model.ShowLoginArea = false;
            Model.ShowRegisterArea = true;
            Model.ShowPwVergessenArea = false;
        }

        private void ShowLoginAreaActionEvent()
        {
            Model.ShowLoginArea = true;
            Model.ShowRegisterArea = false;
            Model.ShowPwVergessenArea = false;
        }

        private void ShowPwVergessenActionEvent()
        {
            Model.ShowPwVergessenArea = true;
            Model.ShowRegisterArea = false;
            Model.ShowLoginArea = false;
        }
    }
}
