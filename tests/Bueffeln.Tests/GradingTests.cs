using System.Collections.Generic;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using Bueffeln.Logic;
using Xunit;

namespace Bueffeln.Tests
{
    public class GradingTests
    {
        public GradingTests()
        {
            TestApp.Start();
        }

        [Fact]
        public void InputGapsAreGradedIgnoringCaseAndAnyWrongGapFails()
        {
            var resolver = new FrageStateResolver_Input();
            FrageState State() => new FrageState
            {
                Frage = new Frage { obj_id = "f1", Fragentext = "Hauptstadt?" },
                Antworten = new List<Antwort> { new Antwort { obj_id = "a1", Antworttext = "Die Hauptstadt ist [inp]Berlin[/inp], der Fluss die [inp]Spree[/inp]." } }
            };

            var right = State();
            resolver.Resolve(right, "0♠berlin♦1♠Spree♦", false);
            Assert.True(right.IsCorrect);
            Assert.True(right.HasUserInput);

            var wrong = State();
            resolver.Resolve(wrong, "0♠Berlin♦1♠Havel♦", false);
            Assert.False(wrong.IsCorrect);
        }
    }
}
