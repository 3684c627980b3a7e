/*
 * Plain record of runtime state: the current view and overlay keys, the question id, the last
 * service call, menu and overlay flags, and connectivity flags. Unlike most Gui types here, its
 * setters don't call RaisePropertyChanged.
 */
using System;
using System.Collections.Generic;

namespace Bueffeln.Dtos.Gui
{
    public class CurrentState : DtoBase
    {
        public string ViewKey { get; set; }

        public string OverlayViewKey { get; set; }

        public string CurrentFrageId { get; set; }

        public string LastServiceCall { get; set; }

        /// <summary>
        /// Both history lists start as empty lists rather than null.
        /// </summary>
        public List<string> LastServiceCallHistory { get; set; } = new List<string>();

        public List<string> LastViewKeylHistory { get; set; } = new List<string>();

        public bool IsMenuOpen { get; set; }

        public bool IsOverlayOpen { get; set; }

        public string DebugInfo { get; set; }

        public DateTime DebugInfoStart { get; set; }

        public bool WifiEnabled { get; set; }

        public bool MobileDataEnabled { get; set; }

        public string ConnectionUsed { get; set; }

        public bool IsConnected { get; set; }
    }
}
