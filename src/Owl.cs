/*
 * Moves the owl between its home and an owl port, makes it talk, and shows a draggable bubble with
 * a task. Movement acts on the parent transform, not on the owl itself. A start call computes a
 * step vector and starts a timer that moves the parent every 0.1 s. When the steps run out, a
 * landing timer takes over and lowers it 0.085 ten times at 0.05 s. Animator triggers mark each
 * phase, and the animator's current state backs IsStayOnPort and IsStayOnPlace.
 */
using Common;
using Common.Messages;
using Common.UserInput;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColoredCrossroads
{
    public class Owl : MonoSpriteHandler, IUserInputConsumer
    {
        private Vector3 _homePosition;
        /// <summary>
        /// Fly and landing constants offset depth from y; the landing value is also added to the
        /// target y, so ten landing drops of 0.085 (0.85 in total) bring the owl down onto the
        /// target.
        /// </summary>
        private const float _FLYzPOSITION = -3f;
        private const float _LANDINGzPOSITION = .85f;
        private Vector2 _vectorOfMove;
        /// <summary>
        /// Remaining timer ticks for whichever flight or landing phase is running.
        /// </summary>
        private int _invokeCounter;
        private Animator _animator;
        private AudioClip _audioFly;
        private AudioClip _audioTalking;
        private OwlTextBubble _textBubble;

        private List<string> _tasksList;
        private Transform _positionContainer;

        public override void Awake()
        {
            base.Awake();
            SetName("Owl");
            _animator = GetComponent<Animator>();

            var path = "Sounds/ColoredCrossroads/Owl";
            _audioFly = Resources.Load<AudioClip>(path + "/fly");
            _audioTalking = Resources.Load<AudioClip>(path + "/iam-happy-owl");

            _tasksList = ReadTasksFromFile();

            // The owl needs a parent at Awake; that parent is what gets moved, flipped and placed.
            _positionContainer = transform.parent;
        }

        private List<string> ReadTasksFromFile()
        {
            var tasksList = new List<string>();

            var worldName = GlobalData.instance.GetItem<WorldType>("world").ToString();
            var path = "Configs/" + worldName + "/OwlTasks/tasks";
            var configText = Resources.Load<TextAsset>(path);

            // The asset must be a JSON array of strings, since each element is cast to string in
            // the loop.
            var tasksStringList = (IList)MiniJSON.Json.Deserialize(configText.ToString());
            foreach (string taskText in tasksStringList)
            {
                tasksList.Add(taskText);
            }

            return tasksList;
        }

        public void Initialize()
        {
            _homePosition = _positionContainer.localPosition;
            _homePosition.z = -0.001f;
        }
        public void SetPositionAt(Vector2 position)
        {
            // z equals y, so depth follows vertical position.
            var newPos = new Vector3(position.x, position.y, position.y);
            _positionContainer.position = newPos;
        }

        public override bool HorizontalFlip
        {
            set
            {
                _horizontalFlip = value;
                // The flip is applied only when the world-space x scale is exactly 1 or -1 and
                // disagrees with the request, so setting the same value twice does not flip back.
                if ((value && _positionContainer.lossyScale.x == 1) || (!value && _positionContainer.lossyScale.x == -1))
                {
                    var newScale = _positionContainer.localScale;
                    newScale.x *= -1;
                    _positionContainer.localScale = newScale;
                }
            }
        }

        private void _Landing()
        {
            var pos = _positionContainer.position;
            pos.y -= .085f;
            _positionContainer.position = pos;

            --_invokeCounter;
            if (_invokeCounter < 1)
                CancelInvoke("_Landing");
        }
        private void _Flying()
        {
            var pos = _positionContainer.position;
            pos.x += _vectorOfMove.x;
            pos.y += _vectorOfMove.y;
            // While flying z is y - 3; on landing it is reset to y - 0.85.
            pos.z = pos.y + _FLYzPOSITION;
            _positionContainer.position = pos;

            --_invokeCounter;
            if (_invokeCounter < 1)
            {
                SoundManager.instance.stopLoopingSound("fly");
                CancelInvoke("_Flying");
                _animator.SetTrigger("landing");
                pos.z = pos.y - _LANDINGzPOSITION;
                _positionContainer.position = pos;
                _invokeCounter = 10;
                InvokeRepeating("_Landing", 0, 0.05f);
            }
        }
        public void StartFlyOnPosition(Vector2 owlPortPosition)
        {
            owlPortPosition.y += _LANDINGzPOSITION;
            var thisPos2 = new Vector2(_positionContainer.position.x, _positionContainer.position.y);
            var distance = Vector2.Distance(owlPortPosition, thisPos2);
            // One step per 0.2 units; a distance of 1.0 gives 5 steps of 0.2. Under 0.2 still
            // takes one step.
            int amount = Mathf.Max(1, (int)(distance / 0.2f));
            // Dividing by amount makes the last tick end exactly on the target; the flight takes
            // amount × 0.1 s.
            _vectorOfMove = (owlPortPosition - thisPos2) / amount;
            
            SoundManager.instance.playLoopingSound(_audioFly, "fly", 2, 1);
            _animator.SetTrigger("toFly");
            _invokeCounter = amount;
            // Facing follows the sign of the x step: moving left flips the parent.
            HorizontalFlip = _vectorOfMove.x < 0;

            InvokeRepeating("_Flying", 0, 0.1f);
        }
        public void StartTalkingBeforeThomas()
        {
            _animator.SetTrigger("startToTalk");
            SoundManager.instance.playSingleSound(_audioTalking, 1);
        }
        public void StartFlyBackToHome()
        {
            // The home target in world space is the parent's parent position plus the stored local
            // home offset, raised by the landing drop.
            var pos = new Vector2(_positionContainer.parent.transform.position.x + _homePosition.x, _positionContainer.parent.transform.position.y + _homePosition.y);
            pos.y += _LANDINGzPOSITION;
            var thisPos2 = new Vector2(_positionContainer.position.x, _positionContainer.position.y);
            var distance = Vector2.Distance(pos, thisPos2);
            var amount = Mathf.Max(1, (int)(distance / 0.2f));
            _vectorOfMove = (pos - thisPos2) / amount;

            SoundManager.instance.playLoopingSound(_audioFly, "fly", 2, 1);
            HorizontalFlip = _vectorOfMove.x < 0;
            _animator.SetTrigger("toFlyHome");
            _invokeCounter = amount;

            InvokeRepeating("_FlyingToHome", 0, 0.1f);
        }

        private void _FlyingToHome()
        {
            var pos = _positionContainer.position;
            pos.x += _vectorOfMove.x;
            pos.y += _vectorOfMove.y;
            pos.z = pos.y + _FLYzPOSITION;
            _positionContainer.position = pos;

            --_invokeCounter;
            if (_invokeCounter < 1)
            {
                SoundManager.instance.stopLoopingSound("fly");
                CancelInvoke("_FlyingToHome");
                _animator.SetTrigger("landingAtHome");
                pos.z = pos.y - _LANDINGzPOSITION;
                _positionContainer.position = pos;
                _invokeCounter = 10;
                InvokeRepeating("_LandingAtHome", 0, 0.05f);
            }
        }

        private void _LandingAtHome()
        {
            var pos = _positionContainer.position;
            pos.y -= .085f;
            _positionContainer.position = pos;

            --_invokeCounter;
            if (_invokeCounter < 1)
            {
                CancelInvoke("_LandingAtHome");
                // After the drop the parent snaps to its exact local home and its x scale is reset
                // to 1, which clears any flip.
                _positionContainer.localPosition = _homePosition;
                var localScale = _positionContainer.localScale;
                localScale.x = 1;
                _positionContainer.localScale = localScale;
            }
        }

        public void CreateBubbleWithText()
        {
            // Only one bubble exists at a time; a new one replaces the old.
            if (_textBubble)
                Destroy(_textBubble.gameObject);
            _textBubble = new GameObject().AddComponent<OwlTextBubble>();

            // Once the task list is empty it is read from the file again.
            if (_tasksList.Count == 0)
                _tasksList = ReadTasksFromFile();

            _textBubble.Initialize(_positionContainer.position, _tasksList.PopRandom());
            _textBubble.SetParent(_positionContainer);

            _textBubble.CheckAndAddComponent<PolygonCollider2D>();
            _textBubble.CheckAndAddComponent<DragConsumer>().IsDraggable = true;
        }

        public void DestroyBubbleWithText()
        {
            if (_textBubble != null)
            {
                Destroy(_textBubble.gameObject);
                _textBubble = null;
            }
        }

        public bool ExistsTextBubble
        {
            get { return _textBubble != null; }
        }

        public bool IsStayOnPort
        {
            // Reads the current state on animator layer 0.
            get { return _animator.GetCurrentAnimatorStateInfo(0).IsName("StayOnPort"); }
        }

        public bool IsStayOnPlace
        {
            get { return _animator.GetCurrentAnimatorStateInfo(0).IsName("StayOnPlace"); }
        }

        public void OnClickDown()
        {
            // A click sends the owl home only while it is in the StayOnPlace state; other clicks
            // are ignored.
            if (IsStayOnPlace)
            {
                StartFlyBackToHome();
            }
        }

        public void OnClickUp()
        {
        }

        public bool RelayClick { get { return false; } set { } }
    }
}   
