/*
 * Checks the tick timer, the owl's flight chance, the looping sound pool and the message
 * dispatcher on their own, without a scene. The constructor resets the engine, and since xUnit
 * creates a new instance for each test, every test starts without the managers or singletons of
 * earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Messages;
using UnityEngine;
using Xunit;

namespace ColoredCrossroads.Tests
{
    public class ManagersTests
    {
        public ManagersTests()
        {
            Engine.Reset();
        }

        /// <summary>
        /// All recorders write to one shared log, so the order of delivery across receivers can be
        /// read from it.
        /// </summary>
        class Recorder : IMessageReciever
        {
            readonly string _id;
            readonly List<string> _log;
            public Recorder(string id, List<string> log) { _id = id; _log = log; }
            /// <summary>
            /// A missing command or handler leaves an empty field, as in "a:go::".
            /// </summary>
            public void OnMessage(string messageName, string messageCommand, MonoHandler monoHandler) =>
                _log.Add(_id + ":" + messageName + ":" + messageCommand + ":" + monoHandler?.name);
        }

        static AudioClip Clip(string name) => new AudioClip { name = name };

        /// <summary>
        /// Finds the pool of sources that the SoundManager creates on a separate object.
        /// </summary>
        static AudioSource[] LoopingSources() => GameObject.Find("Looping sound object").GetComponents<AudioSource>();

        static int Playing() => LoopingSources().Count(s => s.isPlaying);

        [Fact]
        public void TheTimerReportsABacklogOfTicksOnePerCall()
        {
            var timer = new Timer();
            timer.Initialization();

            // The first 0.1 s is not enough for a tick, but 0.2 s in total is. The 0.3 s step then
            // makes more than one tick due, so the first Tick(0) still returns true and the next
            // one returns false.
            Assert.False(timer.Tick(0.1f));
            Assert.True(timer.Tick(0.1f));
            Assert.True(timer.Tick(0.3f));
            Assert.True(timer.Tick(0f));
            Assert.False(timer.Tick(0f));
        }

        [Fact]
        public void ANewTickRateRestartsTheCount()
        {
            var timer = new Timer();
            timer.Initialization();
            Assert.True(timer.Tick(0.5f));

            // At 12 ticks per second a tick takes about 0.083 s: 0.05 is not enough, 0.1 is, and
            // 0.02 is not. Nothing left over from the earlier 0.5 s step counts.
            timer.TicksPerSecond = 12;
            Assert.False(timer.Tick(0.05f));
            Assert.True(timer.Tick(0.05f));
            Assert.False(timer.Tick(0.02f));
        }

        [Fact]
        public void TheOwlNeverFliesInThreeTriesTakesAOneInFiveChanceAndAlwaysFliesAfterTen()
        {
            int flewOnFourth = 0;
            // Over 200 seeds the owl never flies in its first three tries and always flies by the
            // eleventh, and once it has flown it keeps flying. A one-in-five chance on the fourth
            // try means about 40 flights, which must fall between 20 and 60.
            for (int seed = 0; seed < 200; seed++)
            {
                UnityEngine.Random.InitState(seed);
                var owl = new OwlFlyManager();
                owl.Initialize();
                var tries = Enumerable.Range(0, 11).Select(_ => owl.TryToFlyNow()).ToList();
                Assert.DoesNotContain(true, tries.Take(3));
                Assert.True(tries[10]);
                Assert.DoesNotContain(false, tries.SkipWhile(t => !t));
                if (tries[3]) flewOnFourth++;
            }
            Assert.InRange(flewOnFourth, 20, 60);
        }

        [Fact]
        public void ClearingTheFlyFlagStartsTheCountAgainAndSettingItFliesAtOnce()
        {
            var owl = new OwlFlyManager();
            owl.Initialize();
            for (int i = 0; i < 11; i++) owl.TryToFlyNow();

            owl.FlyNextStep = false;
            Assert.False(owl.TryToFlyNow());
            Assert.False(owl.TryToFlyNow());
            Assert.False(owl.TryToFlyNow());
            owl.FlyNextStep = true;
            Assert.True(owl.TryToFlyNow());
        }

        [Fact]
        public void LoopingSoundsShareAPoolOf32SourcesOnePerSoundId()
        {
            var sounds = new GameObject("Sounds").AddComponent<SoundManager>();
            Assert.Equal(32, LoopingSources().Length);

            // The same id reuses its source: wind replaces rain and takes priority 3 and volume
            // 0.5, and only one source is playing.
            sounds.playLoopingSound(Clip("rain"), "weather");
            sounds.playLoopingSound(Clip("wind"), "weather", 3, 0.5f);
            var weather = LoopingSources().Single(s => s.isPlaying);
            Assert.Equal("wind", weather.clip.name);
            Assert.Equal(3, weather.priority);
            Assert.Equal(0.5f, weather.volume);

            for (int i = 1; i < 32; i++) sounds.playLoopingSound(Clip("rain"), "s" + i);
            Assert.Equal(32, Playing());
            Assert.Throws<Exception>(() => sounds.playLoopingSound(Clip("rain"), "one-more"));

            // Stopping twice, or stopping an unknown id, does no harm; the freed source takes
            // exactly one more id before the full pool throws again.
            sounds.stopLoopingSound("s5");
            sounds.stopLoopingSound("s5");
            sounds.stopLoopingSound("never-played");
            Assert.False(sounds.isPlayingLoopSound("s5"));
            Assert.Equal(31, Playing());
            sounds.playLoopingSound(Clip("rain"), "one-more");
            Assert.True(sounds.isPlayingLoopSound("one-more"));
            Assert.Equal(32, Playing());
            Assert.Throws<Exception>(() => sounds.playLoopingSound(Clip("rain"), "two-more"));
        }

        [Fact]
        public void LoopingPrioritiesOutside2To255AreRefused()
        {
            var sounds = new GameObject("Sounds").AddComponent<SoundManager>();

            // Only priorities from 2 to 255 are accepted, and the background music source is the
            // one with priority 1.
            Assert.Throws<Exception>(() => sounds.playLoopingSound(Clip("rain"), "low", 1));
            Assert.Throws<Exception>(() => sounds.playLoopingSound(Clip("rain"), "high", 256));
            sounds.playLoopingSound(Clip("rain"), "top", 255);
            Assert.Equal(1, Playing());
            Assert.False(sounds.isPlayingLoopSound("low") || sounds.isPlayingLoopSound("high"));
        }

        [Fact]
        public void PauseAndMuteLeaveTheBackgroundMusicAlone()
        {
            var sounds = new GameObject("Sounds").AddComponent<SoundManager>();
            var music = sounds.GetComponents<AudioSource>().Single(s => s.priority == 1);
            sounds.playBackgroundMusic(Clip("tune"));
            sounds.playLoopingSound(Clip("rain"), "rain");

            // Pause, unpause and mute touch only the looping pool, never the music source.
            sounds.PauseAllActualSounds();
            Assert.True(music.isPlaying);
            Assert.Equal(0, Playing());
            sounds.UnPauseAllActualSounds();
            Assert.Equal(1, Playing());

            sounds.MuteAllSounds = true;
            Assert.True(sounds.MuteAllSounds);
            Assert.All(LoopingSources(), s => Assert.True(s.mute));
            Assert.False(music.mute);
        }

        [Fact]
        public void ASecondSoundManagerDestroysItselfAndLeavesThePoolOfTheFirst()
        {
            var first = new GameObject("Sounds").AddComponent<SoundManager>();
            var second = new GameObject("Sounds 2").AddComponent<SoundManager>();
            // The duplicate manager is gone after one engine step, and the first one keeps its
            // single pool and its receivers.
            Engine.Step(0.02f);

            Assert.Same(first, SoundManager.instance);
            Assert.True(second == null);
            Assert.Single(Engine.AllObjects, o => o.name == "Looping sound object");
            first.playLoopingSound(Clip("rain"), "rain");
            Assert.Equal(1, Playing());
        }

        [Fact]
        public void MessagesReachEveryRegistrationInOrderAndUnknownNamesAreDropped()
        {
            var messages = new GameObject("Messages").AddComponent<MessagesManager>();
            var log = new List<string>();
            var a = new Recorder("a", log);
            var b = new Recorder("b", log);
            // Registering the same receiver twice delivers the message twice, in the order of
            // registration, and a name that nobody registered is dropped without error.
            messages.RegisterMessageReciever("arrow-click", a);
            messages.RegisterMessageReciever("arrow-click", b);
            messages.RegisterMessageReciever("arrow-click", a);
            messages.RegisterMessageReciever("other", b);
            var sender = new GameObject("Arrow").AddComponent<MonoHandler>();

            messages.SendMessageCommand("arrow-click", "LEFT", sender);
            messages.SendMessageCommand("nobody-listens", "x");

            Assert.Equal(new[] { "a:arrow-click:LEFT:Arrow", "b:arrow-click:LEFT:Arrow", "a:arrow-click:LEFT:Arrow" }, log);
        }

        [Fact]
        public void ASecondMessagesManagerDestroysItselfAndTheFirstKeepsItsReceivers()
        {
            var first = new GameObject("Messages").AddComponent<MessagesManager>();
            var log = new List<string>();
            first.RegisterMessageReciever("go", new Recorder("a", log));
            var second = new GameObject("Messages 2").AddComponent<MessagesManager>();
            Engine.Step(0.02f);

            Assert.Same(first, MessagesManager.instance);
            Assert.True(second == null);
            MessagesManager.instance.SendMessageCommand("go");
            Assert.Equal(new[] { "a:go::" }, log);
        }
    }
}
