/*
 * Runs the start menu: Awake creates whichever of the four shared managers is missing and finds
 * the caravan and the two mute buttons among its children, Start registers for four button
 * messages and OnMessage acts on them. The music and sounds messages mute on the command "mute"
 * and unmute on any other, swapping the button sprite to match. A world message stores world,
 * level and rule in GlobalData, sends the caravan off and loads "Main" after the drive; the exit
 * message drives the caravan away and quits after a fixed wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Common;
using Common.Messages;
using Common.UserInput;

namespace ColoredCrossroads.Menu
{
    /// <summary>
    /// The start menu: the music and sounds buttons mute or unmute, a world button sends the caravan
    /// to that world and loads "Main", the exit button drives the caravan away and then quits.
    /// </summary>
    public class MenuHandler : MonoHandler, IMessageReciever
    {
        // The length of the caravan's "Go To World" state (Controllers/MenuCaravan).
        private const float DriveOffSeconds = 2f;

        // The exit drive is over when CaravanHandler.GotoExit stops the engine sound.
        private const float ExitDriveSeconds = 2.75f;

        /// <summary>
        /// Found once in Awake among this object's children; OnMessage uses them without looking
        /// again.
        /// </summary>
        CaravanHandler _caravan;
        EventButtonMusicHandler _musicButton;
        EventButtonSoundsHandler _soundsButton;

        public void Awake()
        {
            // Each manager is created only when no instance exists; GlobalData survives scene
            // loads, so on a return to the menu its stored level and rule are kept.
            if (GlobalData.instance == null)
                new GameObject("Global Data").AddComponent<GlobalData>();
            if (SoundManager.instance == null)
                new GameObject("Sound manager").AddComponent<SoundManager>();
            if (MessagesManager.instance == null)
                new GameObject("Messages Manager").AddComponent<MessagesManager>();
            if (UserInputManager.instance == null)
                new GameObject("UserInputManager").AddComponent<UserInputManager>();

            _caravan = GetComponentInChildren<CaravanHandler>();
            _musicButton = GetComponentInChildren<EventButtonMusicHandler>();
            _soundsButton = GetComponentInChildren<EventButtonSoundsHandler>();
        }

        /// <summary>
        /// Registration waits for Start, when the managers created in Awake already exist.
        /// </summary>
        public void Start()
        {
            MessagesManager.instance.RegisterMessageReciever("button-music-clicked", this);
            MessagesManager.instance.RegisterMessageReciever("button-sounds-clicked", this);
            MessagesManager.instance.RegisterMessageReciever("button-world-clicked", this);
            MessagesManager.instance.RegisterMessageReciever("button-exit-clicked", this);
        }

        /// <summary>
        /// Level and rule already stored are kept; with none the world starts at level 1, rule A.
        /// </summary>
        private void GotoTheWorld(string world)
        {
            // Never-set keys give 0 and rule A: a first visit stores level 1, while a stored level
            // 3 stays 3.
            var level = GlobalData.instance.GetItem<int>("map-level");
            var rule = GlobalData.instance.GetItem<PlayRules>("map-rule");

            // Enum.Parse is case-sensitive and throws for a name WorldType lacks.
            GlobalData.instance.SetItem<WorldType>("world", (WorldType)System.Enum.Parse(typeof(WorldType), world));
            GlobalData.instance.SetItem<int>("map-level", level > 0 ? level : 1);
            GlobalData.instance.SetItem<PlayRules>("map-rule", rule);

            // Stored under "caravan": a start mode of "from-menu" and the rule in play.
            var caravan = new Dictionary<string, object>();
            caravan["start"] = "from-menu";
            caravan["map-rule"] = rule;
            GlobalData.instance.SetItem<IDictionary>("caravan", caravan);

            // The wait is the caravan's returned time plus the 2 s drive, e.g. 1.5 gives a load
            // after 3.5 s; Invoke finds _LoadMain by name, so renaming the method breaks it.
            Invoke("_LoadMain", _caravan.GotoTheWorld(world) + DriveOffSeconds);
        }

        private void _LoadMain()
        {
            SceneManager.LoadScene("Main");
        }

        private void _Quit()
        {
            Application.Quit();
        }

        public void OnMessage(string messageName, string messageCommand, MonoHandler monoHandler)
        {
            switch (messageName)
            {
                case "button-music-clicked":
                    // Any command other than "mute" unmutes.
                    SoundManager.instance.MuteBackgroundMusic = messageCommand == "mute";
                    if (messageCommand == "mute")
                        _musicButton.SetMuteSprite();
                    else
                        _musicButton.SetDefaultSprite();
                    break;

                case "button-sounds-clicked":
                    SoundManager.instance.MuteAllSounds = messageCommand == "mute";
                    if (messageCommand == "mute")
                        _soundsButton.SetMuteSprite();
                    else
                        _soundsButton.SetDefaultSprite();
                    break;

                case "button-world-clicked":
                    GotoTheWorld(messageCommand);
                    break;

                case "button-exit-clicked":
                    // Quits 2.75 s later, when GotoExit stops the engine sound.
                    _caravan.GotoExit();
                    Invoke("_Quit", ExitDriveSeconds);
                    break;
            }
        }
    }
}
