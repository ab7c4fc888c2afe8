// Stand-in for the Unity engine (not the real engine): an Animator driven by a controller file (JSON, see the
// README): states with a length, transitions on triggers, bools or the end of a state, the state's
// StateMachineBehaviours and timed events, and a local position a state puts its object at. No picture is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string _name;

        public bool IsName(string name) => _name != null && (name == _name || name == "Base Layer." + _name);
    }

    public class Animator : Behaviour
    {
        /// <summary>Resource path of the controller file (Resources/[path].controller).</summary>
        public string controller;
        public float speed { get; set; } = 1f;

        [NonCloned] readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        [NonCloned] readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [NonCloned] readonly HashSet<string> _triggers = new HashSet<string>();
        [NonCloned] ControllerDef _def;
        [NonCloned] StateDef _state;
        [NonCloned] float _time;
        [NonCloned] Dictionary<string, StateMachineBehaviour[]> _behaviours;

        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;
        public void SetFloat(string name, float value) => _floats[name] = value;
        public void SetTrigger(string name) => _triggers.Add(name);
        public void ResetTrigger(string name) => _triggers.Remove(name);

        /// <summary>
        /// layerIndex is ignored because this stub has only one layer; Unity reads the state of the
        /// layer that is asked for.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureStarted();
            return Info();
        }

        /// <summary>The name of the current state (for the host's printout).</summary>
        public string CurrentStateName => _state?.Name;

        AnimatorStateInfo Info() => _state == null
            ? new AnimatorStateInfo()
            : new AnimatorStateInfo { _name = _state.Name };

        void EnsureStarted()
        {
            if (_def != null || string.IsNullOrEmpty(controller)) return;
            _def = ControllerDef.Load(controller);
            _behaviours = new Dictionary<string, StateMachineBehaviour[]>();
            foreach (var s in _def.States.Values)
            {
                _behaviours[s.Name] = s.Behaviours.Select(t => (StateMachineBehaviour)Activator.CreateInstance(Prefab.FindType(t)
                    ?? throw new InvalidOperationException("Unknown StateMachineBehaviour " + t))).ToArray();
            }
            Enter(_def.States[_def.Default]);
        }

        void Enter(StateDef state)
        {
            if (_state != null)
            {
                var old = _state;
                foreach (var b in _behaviours[old.Name]) b.OnStateExit(this, Info(), 0);
            }
            _state = state;
            _time = 0f;
            if (state.Position.HasValue)
            {
                var p = state.Position.Value;
                // Unity moves an object only through the curves of its clips, over time. Here a
                // state's position is set at once when the state is entered, and a z left out of
                // the file keeps the object's current z.
                transform.localPosition = new Vector3(p.x, p.y, float.IsNaN(p.z) ? transform.localPosition.z : p.z);
            }
            foreach (var b in _behaviours[state.Name])
            {
                if (_state != state) return;
                b.OnStateEnter(this, Info(), 0);
            }
            FireEvents(state, -1f, 0f);
        }

        void FireEvents(StateDef state, float from, float to)
        {
            foreach (var e in state.Events)
            {
                if (_state != state || !IsAlive) return;
                if (e.Time > from && e.Time <= to) gameObject.SendMessage(e.Function);
            }
        }

        /// <summary>One frame: time runs on, events due fire, then the first transition whose conditions hold.</summary>
        internal void Tick(float dt)
        {
            if (!enabled) return;
            EnsureStarted();
            if (_state == null) return;
            var state = _state;
            var before = _time;
            _time += dt * speed;
            FireEvents(state, before, _time);
            if (_state != state || !IsAlive) return;
            foreach (var t in _def.Transitions)
            {
                if (t.From != state.Name && !(t.From == "Any" && t.To != state.Name)) continue;
                if (!Holds(t)) continue;
                if (t.Trigger != null) _triggers.Remove(t.Trigger);
                // The switch happens at once, with no blend: the old state's OnStateExit runs
                // before the new state's OnStateEnter in the same frame. In Unity a transition can
                // take time, during which both states play, and the new state's OnStateEnter comes
                // before the old state's OnStateExit.
                Enter(_def.States[t.To]);
                return;
            }
            if (state.Loop && state.Length > 0 && _time >= state.Length)
            {
                _time -= state.Length;
                FireEvents(state, -1f, _time);
            }
        }

        bool Holds(TransitionDef t)
        {
            if (t.Exit && _time < _state.Length) return false;
            if (t.Trigger != null && !_triggers.Contains(t.Trigger)) return false;
            if (t.Bool != null && GetBool(t.Bool) != t.Value) return false;
            return true;
        }

        class StateDef
        {
            public string Name;
            public float Length;
            public bool Loop;
            public Vector3? Position;
            public List<string> Behaviours = new List<string>();
            public List<EventDef> Events = new List<EventDef>();
        }

        class EventDef
        {
            public float Time;
            public string Function;
        }

        class TransitionDef
        {
            public string From, To, Trigger, Bool;
            public bool Value, Exit;
        }

        class ControllerDef
        {
            static readonly Dictionary<string, ControllerDef> Cache = new Dictionary<string, ControllerDef>();

            public string Default;
            public Dictionary<string, StateDef> States = new Dictionary<string, StateDef>();
            public List<TransitionDef> Transitions = new List<TransitionDef>();

            public static ControllerDef Load(string path)
            {
                if (Cache.TryGetValue(path, out var cached)) return cached;
                var root = Resources.ReadJson(path, ".controller");
                var def = new ControllerDef();
                foreach (var s in root.GetProperty("states").EnumerateArray())
                {
                    var state = new StateDef
                    {
                        Name = s.GetProperty("name").GetString(),
                        Length = s.TryGetProperty("length", out var l) ? l.GetSingle() : 1f,
                        Loop = s.TryGetProperty("loop", out var lp) && lp.GetBoolean(),
                    };
                    if (s.TryGetProperty("position", out var pos))
                    {
                        float Get(string k, float missing) => pos.TryGetProperty(k, out var e) ? e.GetSingle() : missing;
                        state.Position = new Vector3(Get("x", 0f), Get("y", 0f), Get("z", float.NaN));
                    }
                    if (s.TryGetProperty("behaviours", out var bs)) state.Behaviours.AddRange(bs.EnumerateArray().Select(b => b.GetString()));
                    if (s.TryGetProperty("events", out var es))
                    {
                        foreach (var e in es.EnumerateArray())
                        {
                            state.Events.Add(new EventDef
                            {
                                Time = e.TryGetProperty("time", out var et) ? et.GetSingle() : 0f,
                                Function = e.GetProperty("function").GetString(),
                            });
                        }
                    }
                    def.States[state.Name] = state;
                }
                def.Default = root.TryGetProperty("default", out var d) ? d.GetString() : def.States.Keys.First();
                if (root.TryGetProperty("transitions", out var ts))
                {
                    foreach (var t in ts.EnumerateArray())
                    {
                        string Str(string k) => t.TryGetProperty(k, out var e) ? e.GetString() : null;
                        var tr = new TransitionDef
                        {
                            From = Str("from") ?? "Any", To = Str("to"), Trigger = Str("trigger"), Bool = Str("bool"),
                            Value = !t.TryGetProperty("value", out var v) || v.GetBoolean(),
                            Exit = t.TryGetProperty("exit", out var x) && x.GetBoolean(),
                        };
                        if (!def.States.ContainsKey(tr.To)) throw new InvalidOperationException(path + ": no state " + tr.To);
                        def.Transitions.Add(tr);
                    }
                }
                Cache[path] = def;
                return def;
            }
        }
    }
}
