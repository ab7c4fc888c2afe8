/*
 * Mole character on the home hill: it keeps its start local position as home, plays sounds and
 * drives animator flags for waving, hanging, digging, talking and arising, and returns home
 * through BackToHome, which the arise animation state also calls. Most actions first switch
 * interaction off through the parent HomeHill.
 */
namespace ColoredCrossroads
{
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using UnityEngine.EventSystems;
    using Common.UserInput;
    using Common.Messages;

    public class Mole : MonoSpriteHandler
    {
        private Animator _animator;
        private Vector3 _homePosition;
        private Vector2 _hillPosition;

        private AudioClip[] _hereIam;
        private AudioClip[] _notNow;
        private AudioClip _digging;
        private AudioClip _hereIsHill;
        private AudioClip _noOnBridge;
        private AudioClip _noOnCrossing;
        private AudioClip _noOnEndRoute;
        private AudioClip _noSoFar;

        public override void Awake()
        {
            base.Awake();

            SetName("Mole");
            _animator = GetComponent<Animator>();
        }

        public void Initialize()
        {
            // Initialize must run while the mole sits at home, since this position is what
            // BackToHome restores and MoleDrag measures against.
            _homePosition = transform.localPosition;

            var path = "Sounds/ColoredCrossroads/Mole";
            _hereIam = Resources.LoadAll<AudioClip>(path + "/here-iam");
            _notNow = Resources.LoadAll<AudioClip>(path + "/not-now");
            _digging = Resources.Load<AudioClip>(path + "/digging");


            // The greeting plays from the loaded set, and the wave stops one second later through
            // Invoke by method name, so StopWaving must keep its name.
            SoundManager.instance.playSingleSound(_hereIam, 1f);
            Invoke("StopWaving", 1f);
            InteractableAllStuff = false;
        }

        public void GetHang()
        {
            _animator.SetBool("beHang", true);
        }

        public void StopWaving()
        {
            _animator.SetBool("onIdle", true);
            _animator.SetBool("toWave", false);
        }

        public void DigHill(Vector2 position)
        {
            InteractableAllStuff = false;

            // Setting z to y matches the depth rule of the pseudo-3D objects.
            transform.position = new Vector3(position.x, position.y, position.y);
            _animator.SetBool("beHang", false);
            _animator.SetBool("toDig", true);

            SoundManager.instance.playSingleSound(_digging, 1f);
        }

        public void BackToHome()
        {
            transform.localPosition = _homePosition;
            // Mirrored when the home spot lies right of the world origin.
            HorizontalFlip = transform.position.x > 0;
            SortingLayer = "Coulisse";
            _animator.SetBool("beHang", false);
            _animator.SetBool("toArise", false);
        }

        public void AriseToHome()
        {
            _animator.SetBool("toArise", true);
        }

        public void StartToStopThomas(Vector2 position)
        {
            InteractableAllStuff = false;
            BackToHome();
            _animator.SetTrigger("toStopTheClown");
            // Only the hill position is stored; HillPosition returns it as a Vector3 with z 0.
            _hillPosition = position;
        }

        public void StopTalking()
        {
            _animator.SetBool("toTalk", false);
            _animator.SetBool("onIdle", true);

            BackToHome();
        }

        public void ToTalk(string audioName)
        {
            Vector3 pos = transform.position;
            transform.position = new Vector3(pos.x, pos.y, pos.y);

            _animator.SetBool("onIdle", false);
            _animator.SetBool("toTalk", true);
            InteractableAllStuff = false;

            var audioClip = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Mole/" + audioName);
            SoundManager.instance.playSingleSound(audioClip, 1f);
            // StopTalking runs after the clip's length and sends the mole home; audioName must
            // name a clip in the Mole sounds folder.
            Invoke("StopTalking", audioClip.length);
        }


        /// <summary>
        /// Requires the parent object to have a HomeHill.
        /// </summary>
        public bool InteractableAllStuff { set { transform.parent.GetComponent<HomeHill>().InteractableAllStuff = value; } }
        public Vector3 Position { get { return transform.position; } }
        public Vector3 HillPosition { get { return _hillPosition; } }
        public Vector3 HomePosition { get { return _homePosition; } }
    }
}
