/*
 * Draggable spade on the home hill: Awake stores its start local position as home, the phrase
 * methods set the animator's idle, drag and dig flags, StartToBury moves it to a world point,
 * plays the dig sound and starts digging, and ending a drag sends "mole-spade-drag-end" without
 * moving it back.
 */
namespace ColoredCrossroads
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Common;
    using Common.UserInput;
    using Common.Messages;

    public class Spade : MonoSpriteHandler, IDragConsumer
    {
        public Vector3 _homePosition;
        private Animator _animator;

        /// <summary>
        /// Assigned from outside; StartToBury plays it.
        /// </summary>
        public AudioClip _digAudio;

        public override void Awake()
        {
            base.Awake();
            SetName("Spade");
            _animator = GetComponent<Animator>();
            // Public, but Awake sets it to the start position, which BackToHome restores.
            _homePosition = transform.localPosition;
        }

        public void SetDefaultPhrase()
        {
            _animator.SetBool("toDrag", false);
            _animator.SetBool("toDig", false);
            _animator.SetBool("onIdle", true);
        }
        public void SetDragPhrase()
        {
            _animator.SetBool("toDig", false);
            _animator.SetBool("onIdle", false);
            _animator.SetBool("toDrag", true);
        }

        public void BackToHome()
        {
            // Flags are reset first so the spade is idle when it reaches home.
            SetDefaultPhrase();

            transform.localPosition = _homePosition;
        }

        public void StartToBury(Vector3 position)
        {
            // Turns off the whole hill group through the parent HomeHill, which must exist.
            InteractableAllStuff = false;

            transform.position = position;
            SoundManager.instance.playSingleSound(_digAudio, 1f);

            _animator.SetBool("toDrag", false);
            _animator.SetBool("onIdle", false);
            _animator.SetBool("toDig", true);
        }

        public bool InteractableAllStuff { set { transform.parent.GetComponent<HomeHill>().InteractableAllStuff = value; } }

        public Vector3 Position { get { return transform.position; } }

        public void OnUserDragStart()
        {
            SetDragPhrase();
        }
        public void OnUserDragEnd()
        {
            MessagesManager.instance.SendMessageCommand("mole-spade-drag-end", "", null);
        }

        public bool IsDraggable { get { return true; } set { } }
    }
}
