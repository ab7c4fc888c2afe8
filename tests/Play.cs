using System.Linq;
using System.Reflection;
using ColoredCrossroads;
using Common;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
    /// <summary>Starts scenes as the example host builds them and plays them with mouse input.</summary>
    static class Play
    {
        /// <summary>A fresh engine, the seed fixed, and scene "Main" loaded; world, level and rule are stored first
        /// when given (as the caravan or the menu would have stored them).</summary>
        public static CCFieldHandler StartMain(int seed = 1, PlayRules? rule = null, int level = 3)
        {
            Engine.Reset();
            Random.InitState(seed);
            Scenes.Register();
            if (rule != null)
            {
                new GameObject("Global Data").AddComponent<GlobalData>();
                GlobalData.instance.SetItem("world", WorldType.Zoo);
                GlobalData.instance.SetItem("map-level", level);
                GlobalData.instance.SetItem("map-rule", rule.Value);
            }
            SceneManager.LoadScene("Main");
            Engine.Step(Program.Frame);
            Wait(2.5f);
            return Object.FindObjectOfType<CCFieldHandler>();
        }

        /// <summary>A fresh engine, the seed fixed, and scene "Menu" loaded.</summary>
        public static void StartMenu(int seed = 1)
        {
            Engine.Reset();
            Random.InitState(seed);
            Scenes.Register();
            SceneManager.LoadScene("Menu");
            Engine.Step(Program.Frame);
        }

        public static void Wait(float seconds) => Engine.Advance(seconds, Program.Frame);

        public static void Click(Vector2 at) => Program.Click(at.x, at.y);

        public static void Drag(Vector2 from, Vector2 to) => Program.Drag(from.x, from.y, to.x, to.y);

        /// <summary>A private field of the game's object (the tests read the game's own state).</summary>
        public static T Get<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        public static ThomasHandler Thomas => Object.FindObjectOfType<ThomasHandler>();

        public static string ThomasState => new[] { "On Idle", "Walking", "Talking", "Cry", "Sit Down", "Joyance" }
            .FirstOrDefault(s => Thomas.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(s));

        /// <summary>Runs frames until the condition holds (at most the given seconds); true when it did.</summary>
        public static bool Until(System.Func<bool> condition, float seconds)
        {
            for (float t = 0; t < seconds; t += Program.Frame)
            {
                if (condition()) return true;
                Engine.Step(Program.Frame);
            }
            return condition();
        }

        /// <summary>A click on Thomas's lower half (pieces may stand over his head).</summary>
        public static void ClickThomas() => Click((Vector2)Thomas.transform.position + new Vector2(0f, -0.5f));

        /// <summary>A click on the command panel's button of that symbol.</summary>
        public static void ClickCommand(string name) =>
            Click(Object.FindObjectsOfType<CommandPanelButton>().First(b => b._commandName == name).transform.position);

        public static string State(Component c) => c.GetComponent<Animator>().CurrentStateName;

        /// <summary>True when a clip of that name was started.</summary>
        public static bool Heard(string clip) => AudioSource.Started.Any(s => s.StartsWith(clip + " "));

        /// <summary>No exception was logged in the game's code (the log is shown when one was).</summary>
        public static void AssertNoExceptions() =>
            Xunit.Assert.False(Debug.Lines.Any(l => l.StartsWith("Exception")), string.Join("\n", Debug.Lines));
    }
}
