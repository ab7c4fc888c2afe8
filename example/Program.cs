/*
 * Drives the game from a console: Main registers the scenes, loads the one named by the first
 * argument or "Main", steps one frame, then reads commands line by line until "quit", end of input
 * or Application.QuitRequested. Click and Drag set Input.mousePosition and the button state
 * between Engine.Step calls, so each press, move and release falls in its own frame. Look lists
 * each object in Engine.AllObjects with its path and drawn state, then empties AudioSource.Started
 * and Debug.Lines so the next look shows only newer sounds and log lines.
 */
using System;
using System.Globalization;
using Common;
using UnityEngine;

namespace Example
{
    /// <summary>Plays the engine's role in a console: builds the scene, runs frames, turns typed commands into mouse
    /// and key input and prints what the screen would show.</summary>
    public static class Program
    {
        /// <summary>
        /// Length of one frame in seconds, 1/60 ≈ 0.0167; every Engine.Step here and every
        /// Engine.Advance call uses it.
        /// </summary>
        public const float Frame = 1f / 60f;

        public static void Main(string[] args)
        {
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(args.Length > 0 ? args[0] : "Main");
            // Steps one frame after the load and before the first prompt.
            Engine.Step(Frame);
            Console.WriteLine("Commands: look | click X Y | drag X1 Y1 X2 Y2 | key K | wait S | quit");
            string line;
            // Prompt always returns true and sits in the condition only to print "> " before each
            // read; a null from ReadLine (end of input) ends the loop.
            while (!Application.QuitRequested && Prompt() && (line = Console.ReadLine()) != null)
            {
                // Splitting on spaces and dropping empty entries turns "click  3 4" into click, 3,
                // 4; a blank line gives nothing and is skipped.
                var p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0) continue;
                // Parses argument i with the invariant culture, so "1.5" reads the same on every
                // locale; a missing or malformed argument throws out of Main.
                float F(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
                switch (p[0])
                {
                    case "look": Console.Write(Look()); break;
                    case "click": Click(F(1), F(2)); break;
                    case "drag": Drag(F(1), F(2), F(3), F(4)); break;
                    case "key": Input.PressKey(p[1]); Engine.Step(Frame); break;
                    // Passes the seconds and the frame length to Engine.Advance, e.g. "wait 2"
                    // gives 2 and 1/60.
                    case "wait": Engine.Advance(F(1), Frame); break;
                    case "quit": return;
                    default: Console.WriteLine("unknown command: " + p[0]); break;
                }
            }
        }

        static bool Prompt()
        {
            // The prompt is printed only for an interactive console, so piped command files give
            // output without "> " marks.
            if (!Console.IsInputRedirected) Console.Write("> ");
            return true;
        }

        public static void Click(float x, float y)
        {
            // x and y are screen coordinates, as Input.mousePosition holds them; the button is
            // down for the first step and up for the second, so input code sees press and release
            // in separate frames.
            Input.mousePosition = new Vector3(x, y, 0f);
            Input.SetMouseButton(true);
            Engine.Step(Frame);
            Input.SetMouseButton(false);
            Engine.Step(Frame);
        }

        public static void Drag(float x1, float y1, float x2, float y2)
        {
            Input.mousePosition = new Vector3(x1, y1, 0f);
            Input.SetMouseButton(true);
            Engine.Step(Frame);
            // Five moves, one per frame, after the press frame at the start point: from x 0 to 10
            // the mouse visits 2, 4, 6, 8 and 10, so the release happens on the target.
            for (int i = 1; i <= 5; i++)
            {
                Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / 5f, y1 + (y2 - y1) * i / 5f, 0f);
                Engine.Step(Frame);
            }
            Input.SetMouseButton(false);
            Engine.Step(Frame);
        }

        /// <summary>
        /// Names joined by slashes from the root down, e.g. Field/Caravan/Poster.
        /// </summary>
        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        /// <summary>Every live object, then the sounds started and the log lines since the last look.</summary>
        public static string Look()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var go in Engine.AllObjects)
            {
                var t = go.transform;
                var pos = t.position;
                // F2 with the invariant culture prints e.g. " at (-30.00, 0.00, -20.00)".
                sb.Append(Path(t)).Append(string.Format(CultureInfo.InvariantCulture, " at ({0:F2}, {1:F2}, {2:F2})", pos.x, pos.y, pos.z));
                var sr = go.GetComponent<SpriteRenderer>();
                if (sr != null)
                {
                    sb.Append(" sprite=").Append(sr.sprite != null ? sr.sprite.path : "none")
                      .Append(" layer=").Append(sr.sortingLayerName).Append('/').Append(sr.sortingOrder);
                    // A disabled renderer or a fully transparent colour both count as hidden.
                    if (!sr.enabled || sr.color.a == 0f) sb.Append(" hidden");
                    if (sr.flipX) sb.Append(" flipped");
                }
                var msh = go.GetComponent<MonoSpriteHandler>();
                if (msh != null && !msh.Interactable) sb.Append(" not-interactable");
                var tm = go.GetComponent<TextMesh>();
                if (tm != null) sb.Append(" text=\"").Append(tm.text).Append('"');
                var anim = go.GetComponent<Animator>();
                if (anim != null && anim.CurrentStateName != null) sb.Append(" state=").Append(anim.CurrentStateName);
                sb.AppendLine();
            }
            foreach (var s in AudioSource.Started) sb.Append("sound: ").AppendLine(s);
            AudioSource.Started.Clear();
            foreach (var l in Debug.Lines) sb.Append("log: ").AppendLine(l);
            Debug.Lines.Clear();
            return sb.ToString();
        }
    }
}
