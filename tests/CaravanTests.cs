/*
 * Plays the caravan of scene "Main" by clicking at world points and checks what it changes: the
 * caravan's state read through Play.State, the "map-rule" and "map-level" items in GlobalData, the
 * objects it shows and removes, and whether Main is reloaded or Menu is loaded. Open and the later
 * checks wait with Play.Until and a time limit, so a test goes on only once the caravan has
 * settled and input is free again. A reload is spotted when the previous CCFieldHandler turns
 * false, and the new scene is then searched afresh.
 */
using System.Linq;
using ColoredCrossroads;
using Common;
using Common.UserInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The caravan opened by its tab in scene "Main": rule on the poster, level on the parrot, hiding on the
    /// overlay, the menu by the chimney's smoke.</summary>
    public class CaravanTests
    {
        /// <summary>
        /// Looked up anew on each use, so after Main is reloaded it gives the new scene's caravan,
        /// not the destroyed one.
        /// </summary>
        static CaravanSpriteHandler Caravan => Object.FindObjectOfType<CaravanSpriteHandler>();

        /// <summary>
        /// Set right after the tab click and after the hiding click, and cleared again once the
        /// caravan has settled, as the third test asserts.
        /// </summary>
        static bool Frozen => UserInputManager.instance.FreezeEvents;

        /// <summary>Clicks the caravan tab and waits until the caravan stands shown and takes clicks.</summary>
        static void Open()
        {
            Play.Click(Object.FindObjectOfType<TabCaravanHandler>().transform.position);
            // Allows up to 3 seconds for the caravan to reach "Stay On Right" with input free; if
            // that time runs out, Assert.True fails the test.
            Assert.True(Play.Until(() => Play.State(Caravan) == "Stay On Right" && !Frozen, 3f));
        }

        static void ClickOn<T>() where T : Component => Play.Click(Object.FindObjectOfType<T>().transform.position);

        /// <summary>A click on the overlay beside the caravan.</summary>
        static void Hide() => Play.Click(new Vector2(6f, -3f));

        [Fact]
        public void APosterClickStepsTheRuleAndHidingReloadsMainUnderIt()
        {
            var field = Play.StartMain();
            Open();
            // The poster starts on rule F; two clicks bring it to rule B, and the "map-rule" item
            // in GlobalData follows the poster.
            Assert.Equal("Rule F", Play.State(Object.FindObjectOfType<PosterSpriteHandler>()));
            ClickOn<PosterSpriteHandler>();
            ClickOn<PosterSpriteHandler>();
            Assert.True(Play.Until(() => Play.State(Object.FindObjectOfType<PosterSpriteHandler>()) == "Rule B", 1f));
            Assert.Equal(PlayRules.B, GlobalData.instance.GetItem<PlayRules>("map-rule"));

            // Hiding after a change reloads Main, and the wait ends when the old field handler
            // reads as false because it has been destroyed.
            Hide();
            Assert.True(Play.Until(() => !field, 4f));
            // The new field plays rule B, and its private _gameRuleEngine is the rule B engine.
            var reloaded = Object.FindObjectOfType<CCFieldHandler>();
            Assert.Equal(PlayRules.B, reloaded.ActualPlayRule);
            Assert.IsType<GameRuleEngineB>(Play.Get<GameRulesEngine>(reloaded, "_gameRuleEngine"));
            Assert.True(Play.Until(() => Play.State(Object.FindObjectOfType<PosterSpriteHandler>()) == "Rule B" && !Frozen, 4f));
            Play.AssertNoExceptions();
        }

        [Fact]
        public void ParrotClicksStepTheLevelPastFiveToOneAndHidingReloadsThatBoardUnderTheRuleFromTheMenu()
        {
            // The items are set before Zoo is clicked, so Main opens on level 3 under rule C; the
            // 10 seconds cover loading Main and the caravan settling on the left.
            Play.StartMenu();
            GlobalData.instance.SetItem("map-level", 3);
            GlobalData.instance.SetItem("map-rule", PlayRules.C);
            Play.Click(GameObject.Find("Zoo").transform.position);
            Assert.True(Play.Until(() => Caravan != null && Play.State(Caravan) == "Stay On Left" && !Frozen, 10f));
            var field = Object.FindObjectOfType<CCFieldHandler>();
            Open();
            var picture = GameObject.Find("BackgroundHandler").GetComponent<SpriteRenderer>();
            Assert.Equal("Textures/ColoredCrossroads/Zoo/Level/3/field-with-coulisses", picture.sprite.path);
            Assert.Equal(1f, picture.color.a, 3);
            // From level 3 the parrot gives 4, then 5, then 1, so the level wraps after 5. Each
            // click also swaps the index sprite, and the loop waits for the caravan to stand on
            // the right again before the next click.
            foreach (var level in new[] { 4, 5, 1 })
            {
                ClickOn<ParrotSpriteHandler>();
                Assert.Equal(level, GlobalData.instance.GetItem<int>("map-level"));
                Assert.Equal("Textures/ColoredCrossroads/MapIndexes/level-" + level, GameObject.Find("IndexHandler").GetComponent<SpriteRenderer>().sprite.path);
                Assert.True(Play.Until(() => Play.State(Caravan) == "Stay On Right", 2f));
            }

            // Hiding reloads Main on level 1's plain field sprite, and the rule stays C as it was
            // set in the menu.
            Hide();
            Assert.True(Play.Until(() => !field, 4f));
            Play.Wait(0.5f);
            var reloaded = Object.FindObjectOfType<CCFieldHandler>();
            Assert.Equal("Textures/ColoredCrossroads/Zoo/Level/1/field", reloaded.GetComponent<SpriteRenderer>().sprite.path);
            Assert.Equal("Rule C", Play.State(Object.FindObjectOfType<PosterSpriteHandler>()));
            Play.AssertNoExceptions();
        }

        [Fact]
        public void HidingWithoutAChangeResumesThePausedRoundAndTheNextOpeningHasOneOverlay()
        {
            var field = Play.StartMain();
            // The tab is clicked directly, not through Open, to check the state right after the
            // click: input frozen, Thomas's sprite hidden, the round paused, the caravan in "Show"
            // at its parent's origin, and a level view present.
            Play.Click(Object.FindObjectOfType<TabCaravanHandler>().transform.position);
            Assert.True(Frozen);
            Assert.False(Play.Thomas.GetComponent<SpriteRenderer>().enabled);
            Assert.True(Play.Get<bool>(field, "_pausedGame"));
            Assert.Equal("Show", Play.State(Caravan));
            Assert.Equal(Vector2.zero, (Vector2)Caravan.transform.localPosition);
            Assert.NotNull(Object.FindObjectOfType<ViewLevelHandler>());
            Assert.True(Play.Until(() => !Frozen, 3f));

            // Hiding with nothing changed freezes input for up to 4 seconds and sends the caravan
            // to "Stay On Left" without a reload: the round resumes, the overlay, backgrounds and
            // index are gone, and the field is the same object.
            Hide();
            Assert.True(Frozen);
            Play.Wait(4f);
            Assert.False(Frozen);
            Assert.Equal("Stay On Left", Play.State(Caravan));
            Assert.True(Play.Thomas.GetComponent<SpriteRenderer>().enabled);
            Assert.False(Play.Get<bool>(field, "_pausedGame"));
            Assert.Empty(Object.FindObjectsOfType<TransparentRectSpriteHandler>());
            Assert.DoesNotContain(Engine.AllObjects, o => o.name.StartsWith("Background") || o.name == "IndexHandler");
            Assert.Same(field, Object.FindObjectOfType<CCFieldHandler>());

            // A second opening makes exactly one overlay, so none is left over from the first.
            Open();
            Assert.Single(Object.FindObjectsOfType<TransparentRectSpriteHandler>());
            Play.AssertNoExceptions();
        }

        [Fact]
        public void TheChimneyMakesOneSmokeAndAClickOnItRunsTheCaravanBackToTheMenu()
        {
            Play.StartMain();
            Open();
            var chimney = Object.FindObjectOfType<ChimneySpriteHandlerClick>().transform.position;
            // Two clicks just below the chimney's position still leave a single smoke, and the
            // smoke sound appears among the started sounds.
            Play.Click(chimney + new Vector3(0f, -0.2f));
            Play.Click(chimney + new Vector3(0f, -0.2f));
            Assert.Single(Object.FindObjectsOfType<SmokeSpriteHandlerClick>());
            Assert.Contains("smoke on Sound manager", AudioSource.Started);

            // A click on the smoke switches the caravan to "Run Back To Menu" and removes the
            // smoke at once; within 3 seconds scene "Menu" is active, with its MenuHandler and no
            // field.
            ClickOn<SmokeSpriteHandlerClick>();
            Assert.Equal("Run Back To Menu", Play.State(Caravan));
            Assert.Empty(Object.FindObjectsOfType<SmokeSpriteHandlerClick>());
            Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "Menu", 3f));
            Assert.NotNull(Object.FindObjectOfType<ColoredCrossroads.Menu.MenuHandler>());
            Assert.Null(Object.FindObjectOfType<CCFieldHandler>());
            Play.AssertNoExceptions();
        }
    }
}
