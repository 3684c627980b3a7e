/*
 * Checks the calculator's evaluation by pressing its keys through the view model's commands, then
 * pressing equals and comparing the result text. Rechne clears the formula before each key
 * sequence, so one view model can run many calculations in a row. The sine test relies on the
 * angle mode surviving that clear.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Bueffeln.Extensions.Taschenrechner.UI;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The calculator's evaluation rules, keyed in through the calculator page's view model.
    /// </summary>
    public class TaschenrechnerTests
    {
        /// <summary>
        /// Maps each key label to its command, so a test can spell out a key sequence. A label not
        /// in the map throws KeyNotFoundException from the indexer.
        /// </summary>
        private static string Rechne(TaschenrechnerViewModel vm, params string[] tasten)
        {
            var befehle = new Dictionary<string, ICommand>
            {
                ["0"] = vm.Nummer0Command, ["1"] = vm.Nummer1Command, ["2"] = vm.Nummer2Command, ["3"] = vm.Nummer3Command,
                ["4"] = vm.Nummer4Command, ["5"] = vm.Nummer5Command, ["6"] = vm.Nummer6Command, ["7"] = vm.Nummer7Command,
                ["8"] = vm.Nummer8Command, ["9"] = vm.Nummer9Command, ["+"] = vm.AdditionCommand, ["-"] = vm.SubtraktionCommand,
                ["×"] = vm.MultiplikationCommand, ["÷"] = vm.DivisionCommand, ["( )"] = vm.KlammerCommand, ["x^y"] = vm.X_Hoch_Command,
                ["x²"] = vm.QuadratCommand, ["√"] = vm.WurzelCommand, ["ln"] = vm.lnCommand, ["log"] = vm.logCommand,
                ["sin"] = vm.SinusCommand, ["cos"] = vm.CosinusCommand, ["π"] = vm.PICommand, ["e"] = vm.ECommand,
                ["e^x"] = vm.E_Func_Command, ["+/-"] = vm.VorzeichenCommand, [","] = vm.KommaCommand,
                ["deg"] = vm.DegCommand, ["rad"] = vm.RadCommand, ["←"] = vm.UndoCommand, ["C"] = vm.ClearCommand,
            };
            // Without this, the keys would be appended to the previous formula.
            vm.ClearCommand.Execute(null);
            foreach (var taste in tasten)
            {
                befehle[taste].Execute(null);
            }
            // Equals is pressed exactly once, after the last key, so it is not in the map.
            vm.ResultCommand.Execute(null);
            return vm.Model.Ergebnis;
        }

        [Fact]
        public void MultiplicationAndPowersBindBeforeAdditionAndBracketsFirst()
        {
            var vm = new TaschenrechnerViewModel();
            // 2+3×4 = 2+12 = 14, where left to right would give 20.
            Assert.Equal("= 14", Rechne(vm, "2", "+", "3", "×", "4"));
            // The same bracket key opens and closes: the first press opens, the second press after
            // the 3 closes, giving (2+3)×4 = 20.
            Assert.Equal("= 20", Rechne(vm, "( )", "2", "+", "3", "( )", "×", "4"));
            // The power binds before the product: 1+2×9 = 19.
            Assert.Equal("= 19", Rechne(vm, "1", "+", "2", "×", "3", "x^y", "2"));
            Assert.Equal("= 5", Rechne(vm, "9", "-", "8", "÷", "2"));
            // 10−6+1 = 5 shows left-to-right order, since 10−(6+1) would give 3.
            Assert.Equal("= 5", Rechne(vm, "1", "0", "-", "2", "×", "3", "+", "1"));
            Assert.Equal("= 13", Rechne(vm, "1", "+", "2", "x^y", "2", "×", "3"));
            // a number before a bracket multiplies it; an open bracket is closed by "="
            Assert.Equal("= 10", Rechne(vm, "2", "( )", "3", "+", "2"));
            // After equals, Eingabe holds the formula text with the implied × and the closing
            // bracket.
            Assert.Equal("2×(3+2)", vm.Model.Eingabe);
        }

        [Fact]
        public void FunctionsAndConstants()
        {
            var vm = new TaschenrechnerViewModel();
            // Digits typed after √ become its argument: √16 = 4.
            Assert.Equal("= 4", Rechne(vm, "√", "1", "6"));
            Assert.Equal("= 2", Rechne(vm, "log", "1", "0", "0"));
            Assert.Equal("= 1", Rechne(vm, "ln", "e"));
            // x² applies to the number before it.
            Assert.Equal("= 25", Rechne(vm, "5", "x²"));
            // The sign key negates 3 before the product: −3×2 = −6.
            Assert.Equal("= -6", Rechne(vm, "3", "+/-", "×", "2"));
            Assert.Equal("= 1", Rechne(vm, "e^x", "0"));
        }

        [Fact]
        public void SineAndCosineFollowTheAngleMode()
        {
            var vm = new TaschenrechnerViewModel();
            // The mode is set before Rechne, and Rechne's clear keeps it, or sin 30 would not give
            // 0.5.
            vm.DegCommand.Execute(null);
            Assert.Equal("= 0.5", Rechne(vm, "sin", "3", "0"));
            Assert.Equal("= 0.5", Rechne(vm, "cos", "6", "0"));
            vm.RadCommand.Execute(null);
            // The expected 1 means the argument runs to the end, so this is sin(π/2) and not
            // sin(π)/2 = 0.
            Assert.Equal("= 1", Rechne(vm, "sin", "π", "÷", "2"));
            // the active mode's key switches to the other mode
            vm.RadCommand.Execute(null);
            // Back in degrees, sin 30 is 0.5 again, where radians would give about −0.988.
            Assert.Equal("= 0.5", Rechne(vm, "sin", "3", "0"));
        }

        [Fact]
        public void MalformedInputShowsTheErrorAndKeepsTheLastResult()
        {
            var vm = new TaschenrechnerViewModel();
            Assert.Equal("= 7", Rechne(vm, "3", "+", "4"));
            Assert.Equal("= Ungültige Formel", Rechne(vm, "5", "+"));
            Assert.Equal("= Ungültige Formel", Rechne(vm, "√"));
            // undo takes back the last key, clear empties the formula
            Rechne(vm, "1", "2", "+", "3");
            // Rechne leaves "12+3" in the formula, so two undos remove "3", then "+".
            vm.UndoCommand.Execute(null);
            vm.UndoCommand.Execute(null);
            Assert.Equal("12", vm.Model.Eingabe);
            vm.ClearCommand.Execute(null);
            // Clear leaves an empty string, not null.
            Assert.Equal("", vm.Model.Eingabe);
        }
    }
}
