/*
 * Builds a calculator formula from key presses as a list of typed tokens and evaluates it. One
 * lazily created shared instance holds the token list and the last result until Clear resets both.
 * Each Add method looks at the last token to decide whether to start a new token, extend the
 * current number or first insert an implicit "×", so "2" followed by π becomes "2×π". Formel joins
 * the tokens' text, and GetErgebnis closes open brackets, hands that text to the CaldaVia
 * Expression and formats the value.
 */
using Bueffeln.Extensions.Taschenrechner.Logic.CaldaVia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Bueffeln.Extensions.Taschenrechner.Logic
{
    public class Taschenrechner
    {
        /// <summary>
        /// Created on the first GetInstance call and never replaced afterwards; Clear empties it
        /// instead.
        /// </summary>
        private static Taschenrechner currentInstance;
        /// <summary>
        /// Tokens in input order; the Add methods treat the last entry as the current input state.
        /// </summary>
        public List<IFormulaItem> FormulaItems { get; set; }
        /// <summary>
        /// Text of the most recent successful evaluation, null after Clear; a failed evaluation
        /// leaves it unchanged.
        /// </summary>
        public string LastErgebnis { get; private set; }

        private Taschenrechner()
        {
            this.FormulaItems = new List<IFormulaItem>();
        }

        public static Taschenrechner GetInstance()
        {
            if (currentInstance == null)
                currentInstance = new Taschenrechner();

            return currentInstance;
        }



        public string Formel
        {
            get
            {
                var builder = new StringBuilder();
                foreach (var formulaItem in this.FormulaItems)
                {
                    builder.Append(formulaItem.ToString());
                }

                // The "Ehx" function token is rewritten for the parser: every 'E' becomes 'e' and
                // every 'h' becomes '^' across the whole text, so "Ehx(2)" becomes "e^x(2)".
                if (builder.ToString().Contains("Ehx"))
                {
                    return builder.ToString().Replace('E','e').Replace('h','^');
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Appends one digit. A new Number is started on an empty list or after an operator or "(";
        /// after ")" or a constant a "×" is inserted first, so π then 3 gives "π×3". Otherwise the
        /// digit extends the current number, e.g. 1 then 2 gives "12".
        /// </summary>
        public void AddNummer(int nummer)
        {
            if(this.FormulaItems.LastOrDefault() is Operator || this.FormulaItems.LastOrDefault() is KlammerAuf || this.FormulaItems.Count == 0)
            {
                this.FormulaItems.Add(new Number());
            }

            if (this.FormulaItems.LastOrDefault() is KlammerZu || this.FormulaItems.LastOrDefault() is Constant)
            {
                this.FormulaItems.Add(new Operator("×"));
                this.FormulaItems.Add(new Number());
            }

            if (this.FormulaItems.LastOrDefault() is Number)
            {
                this.FormulaItems.Last().Set(nummer.ToString());
            }
        }


        /// <summary>
        /// After ")" a "×" and a new 0 are added; when the last token is not a number, a 0 is
        /// started, and AddNummer may itself add "×" after a constant. The separator then goes into
        /// that number, and Number.Set ignores a second separator.
        /// </summary>
        public void AddKomma()
        {
            var last = this.FormulaItems.LastOrDefault();
            if (last is KlammerZu)
            {
                this.AddOperator("×");
                this.AddNummer(0);
            }
            else if(!(last is Number))
                this.AddNummer(0);


            this.FormulaItems.Last().Set(Logic.CaldaVia.Expression.Number.KommaToken);
        }

        public void AddPI()
        {
            this.AddConst("π");
        }

        public void AddWurzel()
        {
            this.AddFunction("√");
        }

        public void AddLn()
        {
            this.AddFunction("ln");
        }

        public void AddE_Func()
        {
            this.AddFunction("Ehx");
        }
        public void AddX_Hoch()
        {
            this.AddOperator("^");
        }

        public void AddEFunc()
        {
            this.AddConst("e");
        }

        public void AddLog()
        {
            this.AddFunction("log");
        }

        public void AddSinus()
        {
            this.AddFunction("sin");
        }
        
        public void AddCosinus()
        {
            this.AddFunction("cos");
        }

        /// <summary>
        /// Builds "^(2)" from the general methods: after the operator AddKlammer opens a bracket,
        /// AddNummer starts the 2, and AddKlammer closes because one bracket is unmatched.
        /// </summary>
        public void AddQuadrat()
        {
            this.AddOperator("^");
            this.AddKlammer();
            this.AddNummer(2);
            this.AddKlammer();
        }

        /// <summary>
        /// Toggles the sign of the number being typed, so "3-5" becomes "3-(-5)"; it does nothing
        /// when the last token is not a number.
        /// </summary>
        public void ChangeVorzeichen()
        {
            if (this.FormulaItems.LastOrDefault() is Number)
            {
                this.FormulaItems.Last().Set("-");
            }
        }

        /// <summary>
        /// Ignored on an empty formula. A trailing operator is overwritten instead of being
        /// followed by a second one, so "+" then "×" leaves "×".
        /// </summary>
        public void AddOperator(string value)
        {
            if (this.FormulaItems.Count == 0)
                return;
            
            var last = this.FormulaItems.LastOrDefault();

            if (!(last is Operator))
            {
                this.FormulaItems.Add(new Operator());
            }
            this.FormulaItems.Last().Set(value);
        }

        /// <summary>
        /// One bracket key picks open or close from context: it opens on an empty formula, after
        /// "(" or after a function; it closes when the last token is not an operator and more "("
        /// than ")" exist; after a number, constant or ")" with nothing open it adds "×(", e.g. "2"
        /// becomes "2×("; after an operator it opens.
        /// </summary>
        public void AddKlammer()
        {
            var last = this.FormulaItems.LastOrDefault();

            if (last is KlammerAuf || this.FormulaItems.Count == 0 || last is Function)
            {
                this.FormulaItems.Add(new KlammerAuf());
                return;
            }

            if (!(last is Operator) && this.FormulaItems.Count(item => item is KlammerAuf) > this.FormulaItems.Count(item => item is KlammerZu))
            {
                this.FormulaItems.Add(new KlammerZu());
                return;
            }

            if (!(last is Operator))
            {
                this.FormulaItems.Add(new Operator("×"));
                this.FormulaItems.Add(new KlammerAuf());
                return;
            }

            if(last is Operator)
            {
                this.FormulaItems.Add(new KlammerAuf());
            }
        }

        /// <summary>
        /// Adds the function name followed by "(" so its argument is typed inside; after a number
        /// or ")" a "×" comes first, e.g. "2" then sin gives "2×sin(". Undo removes these two
        /// tokens one at a time.
        /// </summary>
        public void AddFunction(string name)
        {
            if(this.FormulaItems.LastOrDefault() is Number || this.FormulaItems.LastOrDefault() is KlammerZu)
            {
                this.FormulaItems.Add(new Operator("×"));
            }
            this.FormulaItems.Add(new Function(name));
            this.FormulaItems.Add(new KlammerAuf());
        }

        /// <summary>
        /// Constants get an implicit "×" after a number, ")" or another constant, so π pressed
        /// twice gives "π×π".
        /// </summary>
        public void AddConst(string name)
        {
            if (this.FormulaItems.LastOrDefault() is Number || this.FormulaItems.LastOrDefault() is KlammerZu || this.FormulaItems.LastOrDefault() is Constant)
            {
                this.FormulaItems.Add(new Operator("×"));
            }

            this.FormulaItems.Add(new Constant(name));
        }

        public void Clear()
        {
            this.FormulaItems.Clear();
            this.LastErgebnis = null;
        }

        /// <summary>
        /// Tokens other than numbers are removed whole; a number loses its last character and is
        /// dropped once its text is empty, so "12" undoes to "1" and then disappears.
        /// </summary>
        public void Undo()
        {
            if (this.FormulaItems.Count > 0)
            {
                if (this.FormulaItems.Last() is Operator || this.FormulaItems.Last() is KlammerAuf || this.FormulaItems.Last() is KlammerZu || this.FormulaItems.Last() is Function || this.FormulaItems.Last() is Constant)
                {
                    this.FormulaItems.RemoveAt(this.FormulaItems.Count() - 1);
                }
                else if (this.FormulaItems.Last() is Number)
                {
                    Number number = (Number)this.FormulaItems.Last();
                    number.Undo();
                    if (number.ToString().Length == 0)
                    {
                        this.FormulaItems.RemoveAt(this.FormulaItems.Count() - 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the formatted value, or "Ungültige Formel" for any exception while parsing or
        /// evaluating, in which case LastErgebnis keeps its earlier value.
        /// </summary>
        public string GetErgebnis()
        {
            try
            {
                // The closing brackets are added to the stored list and stay there after
                // evaluation, e.g. "(2+3" becomes "(2+3)".
                while (this.FormulaItems.Count(item => item is KlammerAuf) > this.FormulaItems.Count(item => item is KlammerZu))
                {
                    this.FormulaItems.Add(new KlammerZu());
                }

                var formel = new Logic.CaldaVia.Expression(this.Formel);
                // 15 significant digits, as double.ToString() gave on the phone, so sin(30) shows 0.5.
                LastErgebnis = formel.Evaluate().ToString("G15");
                return LastErgebnis;

            }
            catch (Exception)
            {
                return "Ungültige Formel";
            }
        }

        /// <summary>
        /// Repräsentiert Zahlen wie 5, 6.123 und 0.4
        /// </summary>
        internal class Number : IFormulaItem
        {
            /// <summary>
            /// Digits as typed, with an optional leading "-" and a single separator at most; null
            /// until the first Set.
            /// </summary>
            private string numberString;

            /// <summary>
            /// Accepts three kinds of token: "-" toggles the leading sign, the separator is
            /// appended only if none is present, and a single digit is appended; any other token is
            /// ignored.
            /// </summary>
            public void Set(string token)
            {
                if(token == "-")
                {

                    if(numberString.StartsWith("-"))
                    {
                        numberString = numberString.Remove(0, 1);
                    }
                    else
                    {
                        numberString = "-" + numberString;
                    }
                
                }

                if (token == Logic.CaldaVia.Expression.Number.KommaToken && !numberString.Contains(Logic.CaldaVia.Expression.Number.KommaToken))
                {
                    numberString += Logic.CaldaVia.Expression.Number.KommaToken;
                }
                if ("0123456789".Contains(token) && token.Length == 1)
                {
                    numberString += token;
                }

            }

            /// <summary>
            /// Drops the last character, the sign included, and returns false when nothing is left
            /// to remove.
            /// </summary>
            public bool Undo()
            {
                if (numberString.Length == 0)
                {
                    return false;
                }
                numberString = numberString.Substring(0, numberString.Length - 1);
                return true;
            }

            /// <summary>
            /// A negative value is wrapped in brackets so that its sign is not read as a
            /// subtraction in the joined formula.
            /// </summary>
            public override string ToString()
            {
                if (numberString.StartsWith("-"))
                {
                    return "(" + numberString + ")";
                }
                return numberString;
            }
        }

        public class Operator : IFormulaItem
        {
            public const string MAL = "×";
            public const string PLUS = "+";
            public const string MINUS = "-";
            public const string GETEILT = "÷";
            public const string POW = "^";

            private string value;

            public Operator() { }

            public Operator(string token)
            {
                this.Set(token);
            }

            public void Set(string token)
            {
                // Tokens other than the five constants are ignored, so the previous value stays,
                // which is null for a new Operator.
                if(token == MAL || token == PLUS || token == MINUS || token == GETEILT || token == POW )
                {
                    this.value = token;
                }
            }

            public override string ToString()
            {
                return this.value;
            }
        }

        /// <summary>
        /// Bracket tokens carry no value and their Set does nothing; only their position and count
        /// matter.
        /// </summary>
        internal class KlammerAuf : IFormulaItem
        {
            public void Set(string token) { }

            public override string ToString()
            {
                return "(";
            }
        }

        internal class KlammerZu : IFormulaItem
        {
            public void Set(string token) { }

            public override string ToString()
            {
                return ")";
            }
        }

        /// <summary>
        /// Holds the function name exactly as passed; its opening bracket is a separate KlammerAuf
        /// token that AddFunction adds.
        /// </summary>
        internal class Function : IFormulaItem
        {
            private string function;

            public Function(string name)
            {
                this.Set(name);
            }

            public void Set(string token)
            {
                this.function = token;
            }

            public override string ToString()
            {
                return this.function;
            }
        }

        /// <summary>
        /// Holds the constant's symbol, such as "π" or "e", which goes into the formula text
        /// unchanged.
        /// </summary>
        internal class Constant : IFormulaItem
        {
            private string constant;

            public Constant(string name)
            {
                this.Set(name);
            }

            public void Set(string token)
            {
                this.constant = token;
            }

            public override string ToString()
            {
                return this.constant;
            }
        }

    }

}
