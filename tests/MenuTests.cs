/*
 * Clicks the buttons of scene Menu and follows the caravan's Animator states, the clips started,
 * the stored GlobalData items and the scene change.
 */
using System.Linq;
using ColoredCrossroads;
using ColoredCrossroads.Menu;
using Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The buttons of scene "Menu" as the example builds it.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Reads only the state of Animator layer 0.
        /// </summary>
        static bool InState(Component c, string state) => c.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

        [Fact]
        public void MusicAndSoundsButtonsMuteAndShowTheMuteSpriteAndASecondClickRestoresBoth()
        {
            Play.StartMenu();
            var music = Object.FindObjectOfType<EventButtonMusicHandler>();
            var sounds = Object.FindObjectOfType<EventButtonSoundsHandler>();

            void ClickBoth(bool muted)
            {
                Play.Click(music.transform.position);
                Play.Click(sounds.transform.position);
                Assert.Equal(muted, SoundManager.instance.MuteBackgroundMusic);
                Assert.Equal(muted, SoundManager.instance.MuteAllSounds);
                Assert.Same(muted ? music._muteSprite : music._defaultSprite, music.GetComponent<SpriteRenderer>().sprite);
                Assert.Same(muted ? sounds._muteSprite : sounds._defaultSprite, sounds.GetComponent<SpriteRenderer>().sprite);
            }
            ClickBoth(true);
            ClickBoth(false);
            Play.AssertNoExceptions();
        }

        [Fact]
        public void TheWorldButtonSendsTheCaravanToMainOnTheStoredLevelAndRule()
        {
            Play.StartMenu();
            // The level and the rule are stored before the click, so after Main loads they can be
            // checked in GlobalData and in the field's rule, together with the "world" item that
            // the Zoo button sets.
            GlobalData.instance.SetItem("map-level", 3);
            GlobalData.instance.SetItem("map-rule", PlayRules.F);
            var caravan = Object.FindObjectOfType<CaravanHandler>();

            Play.Click(GameObject.Find("Zoo").transform.position);
            Assert.True(InState(caravan, "Thomas Talking"));
            Assert.Contains(AudioSource.Started, s => s.StartsWith("go-to-Zoo"));
            Assert.True(Play.Until(() => InState(caravan, "Go To World"), 2f));
            Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "Main", 5f));

            // Half a second after Main loads, the caravan and poster sprites are expected in their
            // starting states.
            Play.Wait(0.5f);
            Assert.True(InState(Object.FindObjectOfType<CaravanSpriteHandler>(), "Run From Menu"));
            Assert.True(InState(Object.FindObjectOfType<PosterSpriteHandler>(), "Rule F"));
            Assert.Equal(WorldType.Zoo, GlobalData.instance.GetItem<WorldType>("world"));
            Assert.Equal(3, GlobalData.instance.GetItem<int>("map-level"));
            Assert.Equal(PlayRules.F, Object.FindObjectOfType<CCFieldHandler>().ActualPlayRule);
            Play.AssertNoExceptions();
        }

        [Fact]
        public void TheExitButtonDrivesTheCaravanAwayAndThenQuits()
        {
            Play.StartMenu();
            var caravan = Object.FindObjectOfType<CaravanHandler>();

            Play.Click(GameObject.Find("Exit").transform.position);
            Assert.True(InState(caravan, "Go To Exit"));
            // After 2.6 s the game has not quit yet; within 0.3 s more, the quit is requested, the
            // caravan is Gone at x = 30, and only the door and run clips have started.
            Play.Wait(2.6f);
            Assert.False(Application.QuitRequested);
            Assert.True(Play.Until(() => Application.QuitRequested && InState(caravan, "Gone"), 0.3f));
            Assert.Equal(30f, caravan.transform.position.x);
            Assert.Equal(new[] { "door on Sound manager", "run (loop) on Looping sound object" }, AudioSource.Started);
            // Only a quit request is made, so the Menu scene stays loaded.
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Play.AssertNoExceptions();
        }
    }
}
