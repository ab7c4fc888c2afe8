/*
 * Scene tests that play one round of each rule A to E with seed 1, through clicks on commands, the
 * route panel, the speed stick and Thomas. Each test calls Start, which stores the field handler
 * in the static _field that Route and Node read; tests in the assembly do not run in parallel.
 * FinishesOnTheElephant holds the shared check for the end of a round on d1 and the layout of the
 * next one.
 */
using System.Linq;
using ColoredCrossroads;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>One round of each of the rules A to E (world Zoo, level 3), played from the start of scene "Main".
    /// With seed 1 every rule starts Thomas at the giraffe (d2) beside the blue balloon (c2); the elephant (d1) is
    /// two balloons away, behind the red one (c1).</summary>
    public class RuleTests
    {
        static CCFieldHandler _field;
        /// <summary>
        /// Read anew on each access, so it always shows the panel of the current field.
        /// </summary>
        static RoutePanel Route => Play.Get<RoutePanel>(_field, "_routePanel");
        static Vector2 Node(string name) => Play.Get<CCRepreEngine>(_field, "_repreEngine").getNodeByName(name).XY;

        /// <summary>Runs until Thomas stands idle on the node (a leg under A and B).</summary>
        static void WalkTo(string node) =>
            Assert.True(Play.Until(() => Play.ThomasState == "On Idle" && (Vector2)Play.Thomas.transform.position == Node(node), 30f));

        static GameRulesEngine Start(PlayRules rule)
        {
            // Sounds from scene start-up are cleared so that Heard sees only this test's input.
            _field = Play.StartMain(1, rule);
            AudioSource.Started.Clear();
            return Play.Get<GameRulesEngine>(_field, "_gameRuleEngine");
        }

        /// <summary>Finishes the round on the elephant and waits until the next round has laid out its route.</summary>
        static void FinishesOnTheElephant(GameRulesEngine rules)
        {
            Assert.True(Play.Until(() => Play.ThomasState == "Joyance", 60f));
            Assert.Equal(Node("d1"), (Vector2)Play.Thomas.transform.position);
            // A fixed wait of 8 seconds lets the next round lay out its route before it is
            // checked.
            Play.Wait(8f);
            Assert.Equal("d1", rules.StartNodeName);
            Assert.Equal("elephant", Route[0].SymbolName);
            Play.AssertNoExceptions();
        }

        [Fact]
        public void RuleA_BorderingSymbolsWalkAndFinish_OthersAreRefused_SpeedStickAndRoutePanelWalkBack()
        {
            var rules = Start(PlayRules.A);
            // The monkey does not border the start, so the click is refused and the panel keeps
            // only its start entry.
            Play.ClickCommand("monkey");
            Assert.True(Play.Heard("click-bad"));
            Assert.Equal(1, Route.Count);

            var stick = Object.FindObjectOfType<ThomasSpeedStick>();
            var stickAt = (Vector2)stick.transform.position;
            Play.ClickCommand("balon-blue");
            Assert.True(Play.Until(() => Play.ThomasState == "Walking", 1f));
            // Clicking the stick while Thomas walks switches to the 02 sprite and plays the
            // fast-walk sound.
            Play.Click(stickAt);
            Assert.EndsWith("SpeedStick/02", stick.GetSpriteRenderer().sprite.path);
            Assert.True(Play.Heard("walk-fast"));
            WalkTo("c2");
            Assert.Equal("Fly Up", _field.GetBalloonByNodeName("c2").GetComponent<Animator>().CurrentStateName);

            // Clicking the last panel entry walks Thomas back to d2. A second click on the stick
            // turns it OFF, and the panel again holds one entry.
            Play.Click(Route[-1].transform.position);
            Assert.True(Play.Until(() => Play.ThomasState == "Walking", 1f));
            Play.Click(stickAt);
            Assert.Equal(SpeedStickState.OFF, stick.State);
            WalkTo("d2");
            Assert.Equal(1, Route.Count);

            Play.ClickCommand("balon-blue");
            WalkTo("c2");
            Play.ClickCommand("balon-red");
            WalkTo("c1");
            Play.ClickCommand("elephant");
            FinishesOnTheElephant(rules);
            Assert.Equal(1, Route.Count);
        }

        [Fact]
        public void RuleB_OnlyTheTargetShownInTheBubbleAndAtThePanelsEndFinishesTheRound()
        {
            var rules = (GameRuleEngineB)Start(PlayRules.B);
            Assert.Equal("d1", rules.DestinationNodeName);
            Assert.Equal("elephant", Route.DestinationCommandName);
            var symbol = Play.Thomas.transform.Find("Bubble/symbol");
            Assert.EndsWith("Destination/elephant/primary", symbol.GetComponent<SpriteRenderer>().sprite.path);
            Assert.True(Play.Thomas.transform.Find("Bubble/bubble").GetComponent<SpriteRenderer>().bounds.Contains(symbol.position));

            Play.ClickCommand("balon-blue");
            WalkTo("c2");
            Play.ClickCommand("balon-red");
            WalkTo("c1");
            // Reaching the penguin on d5 is a wrong finish. The start stays d2 and the round goes
            // on.
            Play.ClickCommand("penguin");
            WalkTo("d5");
            Assert.True(Play.Heard("on-incorrect-finish-01"));
            Assert.Equal("d2", rules.StartNodeName);

            Play.ClickCommand("balon-red");
            WalkTo("c1");
            Play.ClickCommand("elephant");
            FinishesOnTheElephant(rules);
        }

        [Fact]
        public void RuleC_ADestinationFillsTheQuestionMarkABalloonIsRefused_AClickOnThomasExecutesThePlan()
        {
            var rules = Start(PlayRules.C);
            Assert.Equal("questionmark", Route[-1].SymbolName);
            // A balloon cannot fill the hidden destination, so the question mark stays.
            Play.ClickCommand("balon-green");
            Assert.True(Play.Heard("click-bad"));
            Assert.Equal("questionmark", Route[-1].SymbolName);

            Play.ClickCommand("elephant");
            Assert.Equal("elephant", Route[-1].SymbolName);
            Play.ClickThomas();
            FinishesOnTheElephant(rules);
        }

        [Fact]
        public void RuleD_ABalloonFillsTheHiddenStepANonBalloonIsRefused()
        {
            var rules = Start(PlayRules.D);
            Assert.Equal("questionmark", Route[1].SymbolName);
            // A non-balloon cannot fill the hidden step at index 1.
            Play.ClickCommand("lion");
            Assert.True(Play.Heard("click-bad"));
            Assert.Equal("questionmark", Route[1].SymbolName);

            Play.ClickCommand("balon-blue");
            Assert.Equal("balon-blue", Route[1].SymbolName);
            Play.ClickThomas();
            FinishesOnTheElephant(rules);
        }

        [Fact]
        public void RuleE_BalloonsAndTheTargetMakeTheRoute_ARoutePanelClickRemovesTheLast_AFullPanelIsRefused()
        {
            var rules = Start(PlayRules.E);
            Play.ClickCommand("balon-blue");
            Play.ClickCommand("balon-green");
            // Clicking the last entry removes the green balloon, so blue becomes the last one.
            Play.Click(Route[-1].transform.position);
            Assert.Equal("balon-blue", Route[-1].SymbolName);
            Play.ClickCommand("balon-red");
            Play.ClickCommand("elephant");
            Play.ClickThomas();
            FinishesOnTheElephant(rules);

            // The next round starts with the elephant entry. Nine balloons then fill the panel to
            // 10 entries.
            foreach (var balloon in new[] { "balon-red", "balon-blue", "balon-green" }.SelectMany(b => Enumerable.Repeat(b, 3)))
                Play.ClickCommand(balloon);
            Assert.True(Route.IsFull);
            AudioSource.Started.Clear();
            // A further balloon is refused with the full-panel sound, and after 1 second the hand
            // icon is shown.
            Play.ClickCommand("balon-yellow");
            Assert.True(Play.Heard("panel-is-full-01"));
            Assert.Equal(10, Route.Count);
            Play.Wait(1f);
            Assert.True(Object.FindObjectOfType<HandIconClick>().GetComponent<SpriteRenderer>().enabled);
        }
    }
}
