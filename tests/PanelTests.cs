/*
 * Clicks the route and command panels' cog wheels and a destination coulisse under rule A, then
 * checks positions, sprite paths and started clips.
 */
using System.Linq;
using ColoredCrossroads;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The cog wheels of the route and command panels and a destination coulisse on the board, clicked under
    /// rule A (the board keeps its destination coulisses).</summary>
    public class PanelTests
    {
        [Fact]
        public void RouteCogWheelLowersThePanelOnRopesAndASecondClickRaisesIt()
        {
            var field = Play.StartMain(1, PlayRules.A);
            var route = Play.Get<RoutePanel>(field, "_routePanel");
            var wheel = (Vector2)Object.FindObjectOfType<RoutePanelCogWheel>().transform.position;
            float top = route.transform.position.y;

            Play.Click(wheel);
            Play.Wait(1f);
            // The panel drops by 11 × 0.245 = 2.695 units and shows two rope sprites; the second
            // click brings it back up and removes them.
            Assert.Equal(top - 11 * 0.245f, route.transform.position.y, 3);
            Assert.Equal(2, route.transform.Cast<Transform>().Count(t => t.GetComponent<SpriteRenderer>().sprite.path.EndsWith("/rope")));

            Play.Click(wheel);
            Play.Wait(1f);
            Assert.Equal(top, route.transform.position.y, 3);
            Assert.DoesNotContain(route.transform.Cast<Transform>(), t => t.GetComponent<SpriteRenderer>().sprite.path.EndsWith("/rope"));
            Play.AssertNoExceptions();
        }

        [Fact]
        public void CommandCogWheelStepsTheButtonsDownThenSqueezesThemThenRestoresThem()
        {
            Play.StartMain(1, PlayRules.A);
            var buttons = Object.FindObjectsOfType<CommandPanelButton>();
            var home = buttons.Select(b => b.transform.position.y).ToArray();
            var wheel = (Vector2)Object.FindObjectOfType<CommandPanelCogWheel>().transform.position;

            // The first click moves every button down by 0.5.
            Play.Click(wheel);
            Assert.All(buttons.Select((b, i) => b.transform.position.y - home[i]), d => Assert.Equal(-0.5f, d, 3));
            Play.Click(wheel);
            // The second click puts the last button at -5.1 and stacks the others 0.85 apart
            // upward: with 6 buttons the first is at -5.1 + 4.25 = -0.85. This depends on the
            // order FindObjectsOfType returns.
            Assert.Equal(-5.1f, buttons.Last().transform.position.y, 3);
            Assert.Equal(-5.1f + 0.85f * (buttons.Length - 1), buttons.First().transform.position.y, 3);
            Play.Click(wheel);
            Assert.Equal(home, buttons.Select(b => b.transform.position.y));
            Assert.Equal(3, AudioSource.Started.Count(s => s.StartsWith("CogWheel ")));
        }

        [Fact]
        public void AClickOnADestinationCoulissePlaysItsAnimationAndSound()
        {
            Play.StartMain(1, PlayRules.A);
            var primary = Object.FindObjectsOfType<DestinationCoulisseHandler>().First(c => c.name == "elephant").transform.Find("primary");
            var sprite = primary.GetComponent<SpriteRenderer>();

            // Frame 01 shows at once and frame 02 after 0.1 s, along with the elephant-01 clip.
            Play.Click(primary.position);
            Assert.EndsWith("elephant/Animation/01", sprite.sprite.path);
            Play.Wait(0.1f);
            Assert.EndsWith("elephant/Animation/02", sprite.sprite.path);
            Assert.Contains(AudioSource.Started, s => s.StartsWith("elephant-01 "));
        }
    }
}
