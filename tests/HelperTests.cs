/*
 * Plays scene Main with mouse input through Play and checks the stuff panel's tray and the helpers
 * its dummies place: the owl, the mole with its spade and home hill, and the dovecote's pigeons.
 * Each test starts its own scene. The static helpers look objects up again on every call, so they
 * see the scene as it stands after the last input and frames.
 */
using System.Linq;
using ColoredCrossroads;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The stuff panel and its helpers in scene "Main".</summary>
    public class HelperTests
    {
        /// <summary>
        /// Returns one live object of that type, or null when there is none; destroyed Unity
        /// objects compare equal to null, and the checks on removed dummies and helpers depend on
        /// that.
        /// </summary>
        static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        static StuffPanel Panel => Find<StuffPanel>();

        /// <summary>
        /// ClickTab toggles the tray and then runs a full second of frames so the slide can finish
        /// before the next input; a click made while the tray is still sliding is ignored.
        /// </summary>
        static void ClickTab()
        {
            Play.Click(Find<StuffPanelTab>().transform.position);
            Play.Wait(1f);
        }

        /// <summary>Places the dummy's helper at the spot.</summary>
        static void Place<TDummy>(Vector2 to) where TDummy : Component
        {
            // The tab is clicked twice, so the tray opens for the drag and closes again; the
            // placed helper stays, and the first test finds no dummy left once the tray is closed.
            ClickTab();
            Play.Drag(Find<TDummy>().transform.position, to);
            ClickTab();
        }

        static bool Near(Vector2 a, Vector2 b) => Vector2.Distance(a, b) < 0.01f;

        static void NoExceptions() => Play.AssertNoExceptions();

        [Fact]
        public void TheTabSlidesOutTheRulesDummiesThatPlaceAndTakeBackHelpers()
        {
            Play.StartMain(1, PlayRules.E);
            Play.Click(Find<StuffPanelTab>().transform.position);
            Play.Wait(0.15f);
            // The second click comes while the tray still slides out, and is ignored.
            ClickTab();
            Assert.True(Panel.Ejected);
            // Only one owl home dummy exists, even though the tab was clicked twice.
            Assert.Single(Object.FindObjectsOfType<OwlHome_Dummy>());
            Assert.True(Find<OwlHome_Dummy>() && Find<HomeHill_Dummy>());
            var dummy = Find<Dovecote_Dummy>();
            Vector2 home = dummy.transform.position, spot = new Vector2(1f, -2f);

            // A drag that ends only (1, 0.5) from the dummy leaves it at home, while the drag to
            // (1, -2) destroys the dummy and puts the dovecote at the release point.
            Play.Drag(home, home + new Vector2(1f, 0.5f));
            Assert.True(Near(home, dummy.transform.position));
            Play.Drag(home, spot);
            Assert.True(dummy == null && Near(spot, Panel.Dovecote.transform.position));

            // Dragging the placed dovecote three units down takes it back, and a new dummy appears
            // at the old home, which is why Find is called again.
            Play.Drag(spot, spot + new Vector2(0f, -3f));
            Assert.Null(Panel.Dovecote);
            Assert.True(Near(home, Find<Dovecote_Dummy>().transform.position));
            ClickTab();
            Assert.False(Panel.Ejected);
            Assert.Null(Find<Dovecote_Dummy>());
            Play.AssertNoExceptions();
        }

        [Fact]
        public void TheOwlFliesToThePortTalksAndFliesHomeOnAClickThenThomasWalksOn()
        {
            var field = Play.StartMain(3);
            var rules = Play.Get<GameRuleEngineF>(field, "_gameRuleEngine");
            var repre = Play.Get<CCRepreEngine>(field, "_repreEngine");
            var route = Play.Get<RoutePanel>(field, "_routePanel");
            // The owl's home goes to (-1, -2.5); after its flight the owl is expected back at (-1,
            // -2.05), 0.45 higher.
            Place<OwlHome_Dummy>(new Vector2(-1f, -2.5f));
            var owl = Find<Owl>();
            RuleFRoundTests.PlaceOn(repre, rules.StartNodeName, route[0].SymbolName);
            RuleFRoundTests.PlaceOn(repre, rules.DestinationNodeName, route[-1].SymbolName);
            Play.ClickThomas();
            Input.PressKey("s");

            Assert.True(Play.Until(() => owl.ExistsTextBubble, 40f));
            Vector2 port = repre.getNodeByName("i25").XY;
            Assert.True(Near(port, owl.transform.position));
            Assert.False(Play.Thomas.IsWalking());
            Assert.True(Vector2.Distance(port, Play.Thomas.transform.position) > 0.5f);
            Assert.True(Play.Heard("stop-before-owl-01") && Play.Heard("iam-happy-owl"));
            Assert.NotEmpty(Find<OwlTextBubble>().GetComponentInChildren<TextMesh>().text);

            Play.Click(owl.transform.position + new Vector3(0f, 0.3f));
            Assert.True(Play.Until(() => Play.ThomasState == "Walking", 10f));
            Assert.Equal("At Home", Play.State(owl));
            Assert.True(Near(new Vector2(-1f, -2.05f), owl.transform.position));
            Assert.Null(Find<OwlTransparentRectClick>());
            Play.AssertNoExceptions();
        }

        [Fact]
        public void AMolehillTurnsThomasBackTheSpadeAndTheHomeHillBuryHills()
        {
            var field = Play.StartMain(1, PlayRules.A);
            var repre = Play.Get<CCRepreEngine>(field, "_repreEngine");
            string start = Play.Get<GameRulesEngine>(field, "_gameRuleEngine").StartNodeName;
            string cross = Play.Get<CCLogicEngine>(field, "_logicEngine").GetNeighbours(start)[0];
            var road = repre.GetCopyRoadBetweenNodes(repre.getNodeByName(start), repre.getNodeByName(cross));
            // The middle entry of the copied road (index Count / 2, for example 3 of 7) must be an
            // InsideNode, or the cast throws.
            var onRoad = (InsideNode)road[road.Count / 2];
            var other = (InsideNode)repre.getNodeByName("i5");
            Place<HomeHill_Dummy>(new Vector2(-1f, -2.5f));
            var mole = Find<Mole>();
            var spade = Find<Spade>();
            foreach (var node in new[] { onRoad, other })
            {
                Assert.True(Play.Until(() => mole.Interactable, 5f));
                Play.Drag(mole.transform.position, node.middleRouteXY);
            }
            Assert.True(onRoad.moleHill && other.moleHill);

            Play.ClickCommand(repre.GetPrefixCoulisseName(cross));
            Assert.True(Play.Until(() => Play.State(mole) == "Stop The Clown", 20f));
            Assert.False(Play.Thomas.IsWalking());
            Assert.True(Play.Until(() => Play.Thomas.IsWalking() && mole.Interactable, 7f));
            Play.Drag(mole.transform.position, repre.getNodeByName("i6").XY);
            Assert.True(Play.Heard("not-now"));
            Assert.True(Play.Until(() => Near(repre.getNodeByName(start).XY, Play.Thomas.transform.position), 20f));

            // The hill is kept before the spade is used, because onRoad.moleHill is null
            // afterwards and the hill's "Bury" state still has to be read.
            var hill = onRoad.moleHill;
            Assert.True(Play.Until(() => spade.Interactable, 5f));
            Play.Drag(spade.transform.position, onRoad.middleRouteXY);
            Assert.Null(onRoad.moleHill);
            Assert.Equal("Bury", Play.State(hill));
            Assert.True(Play.Until(() => spade.Interactable && Near(spade.transform.localPosition, spade._homePosition), 3f));

            hill = other.moleHill;
            ClickTab();
            // The drag starts 0.5 left of and 0.2 below the home hill and ends at (-1.5, -5.2);
            // this takes the home hill back and also buries the hill still on node i5.
            Play.Drag(Panel.MoleHomeHill.transform.position + new Vector3(-0.5f, -0.2f), new Vector2(-1.5f, -5.2f));
            Assert.Null(Panel.MoleHomeHill);
            Assert.NotNull(Find<HomeHill_Dummy>());
            Assert.Null(other.moleHill);
            Assert.Equal("Bury", Play.State(hill));
            Play.AssertNoExceptions();
        }

        [Fact]
        public void TheMoleRefusesToDigOnACrossroadAndGoesHome()
        {
            var field = Play.StartMain(1, PlayRules.A);
            var repre = Play.Get<CCRepreEngine>(field, "_repreEngine");
            Place<HomeHill_Dummy>(new Vector2(-1f, -2.5f));
            var mole = Find<Mole>();
            Vector2 home = mole.transform.position;
            Assert.True(Play.Until(() => mole.Interactable, 5f));

            // c1 is a crossroad, so the mole only talks ("no-on-crossing") and, half a second
            // after it becomes interactable again, it is idle at home with no hill dug.
            Play.Drag(home, repre.getNodeByName("c1").XY);
            Assert.True(Play.Heard("no-on-crossing"));
            Assert.Equal("Talk", Play.State(mole));
            Assert.True(Play.Until(() => mole.Interactable, 3f));
            Play.Wait(0.5f);
            Assert.Equal("On Idle", Play.State(mole));
            Assert.True(Near(home, mole.transform.position));
            Assert.All(repre.InsideNodes, n => Assert.Null(n.moleHill));
            Play.AssertNoExceptions();
        }

        [Fact]
        public void PigeonsCarryTheCommandToTheQuestionMarkAndASecondClickIsRefused()
        {
            var field = Play.StartMain(1, PlayRules.C);
            var route = Play.Get<RoutePanel>(field, "_routePanel");
            Place<Dovecote_Dummy>(new Vector2(-1f, -2.5f));
            var dovecote = Find<Dovecote>();

            // While the pigeons fly, the dovecote is not interactable, a second command is refused
            // with "click-bad", and the last route symbol stays "questionmark" until "lion"
            // arrives.
            Play.ClickCommand("lion");
            Assert.Equal("Pigeons Flying", Play.State(dovecote));
            Assert.False(dovecote.Interactable);
            Play.ClickCommand("elephant");
            Assert.True(Play.Heard("click-bad"));
            Assert.Equal("questionmark", route[-1].SymbolName);

            Assert.True(Play.Until(() => route[-1].SymbolName == "lion", 10f));
            Assert.True(Play.Until(() => dovecote.Interactable, 2f));
            Assert.DoesNotContain(dovecote.GetComponentsInChildren<MonoBehaviour>(), b => b.name == "Pigeon");
            Play.AssertNoExceptions();
        }
    }
}
