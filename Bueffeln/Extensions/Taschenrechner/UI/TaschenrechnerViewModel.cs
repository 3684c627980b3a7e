/*
 * Each keypad command here runs a private handler that first clears Model.Ergebnis, then calls a
 * single Add, Undo, Clear or sign method on Taschenrechner.GetInstance(), and finally reads the
 * rebuilt Formel back into Model.Eingabe. The result key instead writes the evaluated text into
 * Ergebnis. The Deg and Rad keys change only the evaluator's static angle mode and swap the
 * colours of the two mode buttons. The view model keeps no formula state of its own. Its Model is
 * seeded from the singleton once, in the constructor.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Taschenrechner.UI
{
    using Bueffeln.Extensions.Taschenrechner.Logic;
    using CaldaVia = Bueffeln.Extensions.Taschenrechner.Logic.CaldaVia;

    /// <summary>
    /// Binds keypad buttons to the shared Taschenrechner instance; every key handler mutates that
    /// singleton and then copies its Formel back into Model.Eingabe so the display never drifts
    /// from the item list.
    /// </summary>
    public class TaschenrechnerViewModel
    {
        /// <summary>
        /// Model is assigned once in the constructor and never replaced, so every handler writes
        /// into the same object.
        /// </summary>
        public TaschenrechnerModel Model { get; private set; }
        /// <summary>
        /// Used both as a colour and as state: DegCommandEvent and RadCommandEvent compare against
        /// it to tell which mode button is currently highlighted.
        /// </summary>
        private Color ButtonBorderColor = Color.FromHex("363636");

        /// <summary>
        /// The constructor does not reset the calculator or choose an angle mode. The static angle
        /// mode and the mode button colours keep whatever values they held before this view model
        /// was created.
        /// </summary>
        public TaschenrechnerViewModel()
        {
            // Commands are created before Model exists; the handlers only touch Model when
            // invoked, so this order is harmless as long as nothing executes a command during
            // construction.
            this.InitCommands();
            Model = new TaschenrechnerModel();

            // Because the calculator is a singleton, reopening the page restores the formula and
            // last result from the previous session instead of starting empty.
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
            // When LastErgebnis is null or empty, Ergebnis keeps whatever initial value
            // TaschenrechnerModel gives it.
            if (!String.IsNullOrEmpty(Taschenrechner.GetInstance().LastErgebnis))
            {
                // LastErgebnis is only set after a successful evaluation and reset by Clear, so an
                // error message is never restored here.
                Model.Ergebnis = "= " + Taschenrechner.GetInstance().LastErgebnis;
            }
        }

        /// <summary>
        /// There is one command per digit key. Each handler passes a fixed digit and ignores the
        /// command parameter.
        /// </summary>
        public ICommand Nummer1Command { get; set; }
        public ICommand Nummer2Command { get; set; }
        public ICommand Nummer3Command { get; set; }
        public ICommand Nummer4Command { get; set; }
        public ICommand Nummer5Command { get; set; }
        public ICommand Nummer6Command { get; set; }
        public ICommand Nummer7Command { get; set; }
        public ICommand Nummer8Command { get; set; }
        public ICommand Nummer9Command { get; set; }
        public ICommand Nummer0Command { get; set; }

        /// <summary>
        /// Quadrat adds four items in one press, but Undo removes only one item or one character at
        /// a time. Undoing "^(2)" therefore takes four presses: ")", then "2", then "(", then "^".
        /// </summary>
        public ICommand ClearCommand { get; set; }
        public ICommand QuadratCommand { get; set; }
        public ICommand WurzelCommand { get; set; }
        public ICommand UndoCommand { get; set; }
        public ICommand lnCommand { get; set; }
        public ICommand logCommand { get; set; }
        public ICommand KlammerCommand { get; set; }

        /// <summary>
        /// ResultCommand, DegCommand and RadCommand are the only commands that do not clear
        /// Ergebnis first. Switching the angle mode therefore leaves a result on screen that was
        /// computed in the previous mode.
        /// </summary>
        public ICommand DivisionCommand { get; set; }
        public ICommand MultiplikationCommand { get; set; }
        public ICommand SubtraktionCommand { get; set; }
        public ICommand AdditionCommand { get; set; }
        public ICommand ResultCommand { get; set; }
        public ICommand VorzeichenCommand { get; set; }

        /// <summary>
        /// A second comma on the same number has no visible effect, because Number.Set appends at
        /// most one KommaToken.
        /// </summary>
        public ICommand KommaCommand { get; set; }

        public ICommand SinusCommand { get; set; }
        public ICommand CosinusCommand { get; set; }
        public ICommand DegCommand { get; set; }
        public ICommand RadCommand { get; set; }
        public ICommand PICommand { get; set; }
        /// <summary>
        /// E_Func_Command adds the function stored as "Ehx" followed by "(". ECommand adds the
        /// constant "e". X_Hoch_Command adds only the "^" operator.
        /// </summary>
        public ICommand E_Func_Command { get; set; }
        public ICommand X_Hoch_Command { get; set; }
        public ICommand ECommand { get; set; }


        /// <summary>
        /// Each Command is built from an Action&lt;object&gt; handler with no can-execute
        /// predicate, so every key stays enabled whatever the formula holds. Presses that do not
        /// fit are absorbed by the Taschenrechner methods instead, for example a leading operator
        /// being dropped.
        /// </summary>
        private void InitCommands()
        {
            this.Nummer1Command = new Command(Nummer1CommandEvent);
            this.Nummer2Command = new Command(Nummer2CommandEvent);
            this.Nummer3Command = new Command(Nummer3CommandEvent);
            this.Nummer4Command = new Command(Nummer4CommandEvent);
            this.Nummer5Command = new Command(Nummer5CommandEvent);
            this.Nummer6Command = new Command(Nummer6CommandEvent);
            this.Nummer7Command = new Command(Nummer7CommandEvent);
            this.Nummer8Command = new Command(Nummer8CommandEvent);
            this.Nummer9Command = new Command(Nummer9CommandEvent);
            this.Nummer0Command = new Command(Nummer0CommandEvent);

            this.ClearCommand = new Command(ClearCommandEvent);
            this.QuadratCommand = new Command(QuadratCommandEvent);
            this.WurzelCommand = new Command(WurzelCommandEvent);
            this.UndoCommand = new Command(UndoCommandEvent);
            this.lnCommand = new Command(lnCommandEvent);
            this.logCommand = new Command(logCommandEvent);
            this.KlammerCommand = new Command(KlammerCommandEvent);

            this.DivisionCommand = new Command(DivisionCommandEvent);
            this.MultiplikationCommand = new Command(MultiplikationCommandEvent);
            this.SubtraktionCommand = new Command(SubtraktionCommandEvent);
            this.AdditionCommand = new Command(AdditionCommandEvent);
            this.ResultCommand = new Command(ResultCommandEvent);
            this.VorzeichenCommand = new Command(VorzeichenCommandEvent);

            this.KommaCommand = new Command(KommaCommandEvent);

            this.SinusCommand = new Command(SinusCommandEvent);
            this.CosinusCommand = new Command(CosinusCommandEvent);
            this.DegCommand = new Command(DegCommandEvent);
            this.RadCommand = new Command(RadCommandEvent);
            this.PICommand = new Command(PICommandEvent);
            this.E_Func_Command = new Command(E_Func_CommandEvent);
            this.X_Hoch_Command = new Command(X_Hoch_CommandEvent);
            this.ECommand = new Command(ECommandEvent);
        }

        private void Nummer1CommandEvent(object obj)
        {
            // Any edit clears the shown result; only ResultCommandEvent writes a new one.
            Model.Ergebnis = "";
            // AddNummer looks at the last item to decide whether this digit extends the current
            // number, starts a new Number, or is preceded by an implicit "×".
            Taschenrechner.GetInstance().AddNummer(1);
            // Formel is rebuilt from all items on every read, so the display is regenerated as a
            // whole rather than edited in place.
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }
        private void Nummer2CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddNummer(2);
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }
        private void Nummer3CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddNummer(3);
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }
        private void Nummer4CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddNummer(4);
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void Nummer5CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddNummer(5);
            Model.Eingabe = Taschenrechner.GetInstance().Formel;

        }
        private void Nummer6CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddNummer(6);
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }
        private void Nummer7CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddNummer(7);
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }
        private void Nummer8CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddNummer(8);
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }
        private void Nummer9CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddNummer(9);
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }
        private void Nummer0CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddNummer(0);
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void ClearCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            // Clear also resets LastErgebnis, so if the page is opened again afterwards, no
            // earlier result is restored.
            Taschenrechner.GetInstance().Clear();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void QuadratCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            // For example, "3" followed by this key gives "3^(2)". On an empty formula the leading
            // "^" is dropped and the formula becomes "(2)".
            Taschenrechner.GetInstance().AddQuadrat();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void WurzelCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddWurzel();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void UndoCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            // For example, "12+" undoes to "12", then to "1", and then to an empty formula,
            // because a Number emptied by undo is removed.
            Taschenrechner.GetInstance().Undo();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void lnCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddLn();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void logCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddLog();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void KlammerCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            // For example, a press after "5" gives "5×(". Typing 2 and pressing again closes the
            // open bracket, giving "5×(2)".
            Taschenrechner.GetInstance().AddKlammer();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void DivisionCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            // The glyphs passed to AddOperator must match Operator's constants exactly, otherwise
            // Operator.Set ignores the token and the item prints as null.
            Taschenrechner.GetInstance().AddOperator("÷");
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }
        private void MultiplikationCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddOperator("×");
            Model.Eingabe = Taschenrechner.GetInstance().Formel;

        }
        private void SubtraktionCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            // Minus is dropped on an empty formula like any other operator. A negative first
            // number comes from VorzeichenCommand after a digit has been typed.
            Taschenrechner.GetInstance().AddOperator("-");
            Model.Eingabe = Taschenrechner.GetInstance().Formel;

        }
        private void AdditionCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddOperator("+");
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void PICommandEvent(object obj)
        {
            Model.Ergebnis = "";
            // AddConst inserts "×" first after a number, ")" or another constant, so "2" followed
            // by π shows "2×π".
            Taschenrechner.GetInstance().AddPI();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }
        private void E_Func_CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddE_Func();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void X_Hoch_CommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddX_Hoch();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void ECommandEvent(object obj)
        {
            Model.Ergebnis = "";
            // This adds the constant e, not the e^x function. A digit typed next gets an implicit
            // "×", because the last item is a Constant.
            Taschenrechner.GetInstance().AddEFunc();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }


        private void ResultCommandEvent(object obj)
        {
            // GetErgebnis may append closing brackets, so Eingabe is refreshed afterwards to show
            // the balanced formula.
            Model.Ergebnis = "= " + Taschenrechner.GetInstance().GetErgebnis();
            // If evaluation fails, the closing brackets appended by GetErgebnis stay in the
            // formula, because they are added before the expression is built.
            Model.Eingabe = Taschenrechner.GetInstance().Formel;

        }

        private void VorzeichenCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            // This has no effect unless the last item is a Number. On "5" it shows "(-5)", and a
            // second press returns to "5".
            Taschenrechner.GetInstance().ChangeVorzeichen();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void KommaCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddKomma();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void SinusCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            // Like every function key, this adds the name followed by "(", so Eingabe shows "sin("
            // right away. After "2" it gives "2×sin(".
            Taschenrechner.GetInstance().AddSinus();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }
        private void CosinusCommandEvent(object obj)
        {
            Model.Ergebnis = "";
            Taschenrechner.GetInstance().AddCosinus();
            Model.Eingabe = Taschenrechner.GetInstance().Formel;
        }

        private void DegCommandEvent(object obj)
        {
            // Pressing the already active Deg button toggles to Rad instead; the mode is read from
            // the button colour, so changing these colours changes the toggle logic.
            if (Model.DegColor == ButtonBorderColor)
            {
                this.RadCommandEvent(obj);
                return;
            }

            // The angle mode is a static string on the evaluator, so it applies to every
            // expression evaluated afterwards, not just this page's.
            CaldaVia.Expression.Function.angleMode = "deg";
            // The next press compares against DegColor, so it must equal ButtonBorderColor exactly
            // for the toggle to work. Neither mode handler touches the formula or Ergebnis.
            Model.DegColor = ButtonBorderColor;
            Model.RadColor = Color.White;


            Model.DegTextColor = Color.White;
            Model.RadTextColor = ButtonBorderColor;
        }

        private void RadCommandEvent(object obj)
        {
            // Mirror of DegCommandEvent: pressing the active Rad button switches to Deg. The two
            // only recurse once because each call changes the colour it checks.
            if (Model.RadColor == ButtonBorderColor)
            {
                this.DegCommandEvent(obj);
                return;
            }

            // This sets the same four properties as DegCommandEvent with the colours swapped.
            // After either handler runs, exactly one mode button has ButtonBorderColor as its
            // background.
            CaldaVia.Expression.Function.angleMode = "rad";
            Model.DegColor = Color.White;
            Model.RadColor = ButtonBorderColor;


            Model.DegTextColor = ButtonBorderColor;
            Model.RadTextColor = Color.White;
        }
    }
}
