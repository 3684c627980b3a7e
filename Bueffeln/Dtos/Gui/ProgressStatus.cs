/*
 * Bindable busy indicator made of IsWorking and a Progress string, both set through
 * RaisePropertyChanged of DtoBase; Progress is null until assigned.
 */
using System;

namespace Bueffeln.Dtos.Gui
{
    public class ProgressStatus : DtoBase
    {
        private bool isWorking;
        public bool IsWorking
        {
            get { return this.isWorking; }
            set { RaisePropertyChanged(value, ref this.isWorking); }
        }

        private string progress;
        public string Progress
        {
            get { return this.progress; }
            set { RaisePropertyChanged(value, ref this.progress); }
        }
    }
}
