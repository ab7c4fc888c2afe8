/*
 * Plays a pigeon flight that carries a command symbol across the scene, then hands that command on
 * by message. FlyPigeonsWithCommandTo builds two pigeon sprites and a shadow background with the
 * symbol as its child. It starts the flying animation, turns interaction off and starts a looping
 * sound. It then schedules _FlyPigeonsOneStep every 0.1 s to move pigeons and background an equal
 * share of the distance. When those steps run out, the background is destroyed,
 * "pigeons-stop-flying" is sent with the command name, and _FlyPigeonsAtPlaceOneStep hovers for
 * ten more ticks before removing the pigeons. Both phases count down the shared _stepsOfFlying
 * field.
 */
using UnityEngine;
using Common;
using Common.UserInput;
using Common.Messages;

namespace ColoredCrossroads
{
    public class Dovecote : MonoSpriteHandler, IDragConsumer
    {
        private Vector3 _homePosition;
        private MonoSpriteHandler _pigeonR;
        private MonoSpriteHandler _pigeonL;
        private MonoSpriteHandler _backgroundHandler;
        private string _commandName;
        private Vector2 _vectorOfMove;
        private int _stepsOfFlying;
        private Animator _animator;
        private AudioClip _flyAudio;

        // Awake
        public override void Awake()
        {
            base.Awake();
            SetName("Dovecote");
            _animator = GetComponent<Animator>();
            _flyAudio = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Pigeons/fly");
        }

        // Update
        public void Update()
        {
            // set z to y - this will manage z-ordering
            Vector3 newPos = transform.position;
            // Update runs every frame, so z keeps tracking y while the dovecote is dragged. For
            // example, at y -3 the z becomes -3.
            newPos.z = transform.position.y;
            transform.position = newPos;
        }

        // initialize
        // kinda like awake
        public void Initialize(Vector3 position)
        {
            SetLocalPosition(position);
            _homePosition = position;
            // LoadAll returns every clip under that folder, and the whole array goes to
            // playSingleSound.
            AudioClip[] hrku = Resources.LoadAll<AudioClip>("Sounds/ColoredCrossroads/Pigeons/hrku");
            SoundManager.instance.playSingleSound(hrku);
        }

        private void _FlyPigeonsAtPlaceOneStep()
        {
            // Second phase: the pigeons no longer move; each 0.1 s tick only counts down the 10
            // set in _FlyPigeonsOneStep, so this lasts about one second.
            _stepsOfFlying--;

            if (_stepsOfFlying < 1)
            {
                CancelInvoke("_FlyPigeonsAtPlaceOneStep");

                SoundManager.instance.stopLoopingSound("pigeonsFly");

                // The pigeons are destroyed only here, after the hover, so the fields point at
                // live objects through both phases.
                Destroy(_pigeonL.gameObject);
                Destroy(_pigeonR.gameObject);

                _animator.SetTrigger("onIdle");

                // Interaction comes back last, so a new flight cannot begin while the previous
                // pigeons still exist.
                Interactable = true;
            }
        }

        private void _FlyPigeonsOneStep()
        {
            // Every tick adds the same offset to both pigeons and the background; the symbol is a
            // child of the background, so it travels with it.
            _pigeonL.transform.position = _pigeonL.transform.position + new Vector3(_vectorOfMove.x, _vectorOfMove.y, 0);
            _pigeonR.transform.position = _pigeonR.transform.position + new Vector3(_vectorOfMove.x, _vectorOfMove.y, 0);
            _backgroundHandler.transform.position = _backgroundHandler.transform.position + new Vector3(_vectorOfMove.x, _vectorOfMove.y, 0);

            _stepsOfFlying--;

            if (_stepsOfFlying < 1)
            {
                CancelInvoke("_FlyPigeonsOneStep");

                // The hover phase counts down this same field. Without the reset it would start at
                // 0, drop below 1 on its first tick and end the hover at once.
                _stepsOfFlying = 10;

                // destroy background
                Destroy(_backgroundHandler.gameObject);

                // wait for 1 second
                InvokeRepeating("_FlyPigeonsAtPlaceOneStep", 0.0f, 0.1f);

                // let Panel know the pigeons stopped and send command!
                MessagesManager.instance.SendMessageCommand("pigeons-stop-flying", _commandName);
            }

        }

        public void FlyPigeonsWithCommandTo(Vector2 startPosition, Vector2 endPosition, string commandName)
        {
            // create them pigeons
            string src = "Textures/ColoredCrossroads/Pigeons/Pigeon/prefab";

            // Pidgeon R
            GameObject pigeonRObject = GameObject.Instantiate((GameObject)Resources.Load(src));
            _pigeonR = pigeonRObject.GetComponent<MonoSpriteHandler>();

            _pigeonR.SetParent(transform);

            // Subtracting the negated offsets places R at start + (0.56, 0.5) and L at start +
            // (-0.72, 0.5). L is then mirrored by negating its x scale.
            _pigeonR.transform.position = startPosition - new Vector2(-0.56f, -0.5f);
            _pigeonR.SetName("Pigeon");

            // Pigeon L.
            GameObject pigeonLObject = GameObject.Instantiate((GameObject)Resources.Load(src));
            _pigeonL = pigeonLObject.GetComponent<MonoSpriteHandler>();

            _pigeonL.SetParent(transform);

            _pigeonL.transform.position = startPosition - new Vector2(0.72f, -0.5f);
            _pigeonL.SetName("Pigeon");
            _pigeonL.transform.localScale = new Vector3(_pigeonL.transform.localScale.x * -1, _pigeonL.transform.localScale.y, _pigeonL.transform.localScale.z);

            // create background

            string worldName = GlobalData.instance.GetItem<WorldType>("world").ToString();

            _backgroundHandler = new GameObject().AddComponent<MonoSpriteHandler>();

            string backgroundPath = "Textures/ColoredCrossroads/" + worldName + "/Panel/Route/" + "inside-shadow";
            Sprite background = Resources.Load<Sprite>(backgroundPath);

            _backgroundHandler.SetSprite(background);

            _backgroundHandler.transform.position = startPosition;

            _backgroundHandler.SetParent(transform);
            _backgroundHandler.SetName("Background");

            _backgroundHandler.SortingLayer = "Drag";

            _commandName = commandName;

            // Create Symbol
            MonoSpriteHandler symbolHandler = new GameObject().AddComponent<MonoSpriteHandler>();

            // The symbol sprite is looked up by the command name, so each command needs a sprite
            // of that exact name in the world's Symbols folder.
            string symbolPath = "Textures/ColoredCrossroads/" + worldName + "/Panel/Route/" + "Symbols/" + commandName;
            Sprite symbolSprite = Resources.Load<Sprite>(symbolPath);

            symbolHandler.SetSprite(symbolSprite);

            symbolHandler.transform.position = startPosition;

            // Parenting the symbol to the background lets _FlyPigeonsOneStep move only the
            // background and still carry the symbol.
            symbolHandler.SetParent(_backgroundHandler.transform);
            symbolHandler.SetName("Symbol");

            symbolHandler.SortingLayer = "Drag";

            symbolHandler.transform.position = new Vector3(symbolHandler.transform.position.x, symbolHandler.transform.position.y, -1);

            // adjust z-coordinate to create illusion of extracting the symbol from dovecote
            _backgroundHandler.transform.position = new Vector3(_backgroundHandler.transform.position.x, _backgroundHandler.transform.position.y, -0.5f);

            // Fly from position
            _animator.SetTrigger("pigeonsFlying");

            // set interactable to false
            Interactable = false;

            SoundManager.instance.playLoopingSound(_flyAudio, "pigeonsFly", 2);

            float stepLength = 0.33f;

            // One step per 0.33 units, rounded: a distance of 3.3 gives 10 steps of 0.1 s. A
            // shorter flight than 0.165 still takes one step.
            _stepsOfFlying = Mathf.Max(1, Mathf.RoundToInt(Vector2.Distance(startPosition, endPosition) / stepLength));

            // The per-tick offset is the full displacement divided by the step count. From (0,0)
            // to (1.32,0) gives 4 steps of (0.33,0), so the flight ends exactly at endPosition.
            _vectorOfMove = (endPosition - startPosition) / _stepsOfFlying;

            // First phase: a repeat delay of 0.1 s per step, starting with no initial delay.
            InvokeRepeating("_FlyPigeonsOneStep", 0.0f, 0.1f);
        }

        // USER ^v^ INPUT ^v^ 

        // Drag
        public void OnUserDragStart()
        {
        }

        // Drag end
        public void OnUserDragEnd()
        {
            // The drag end itself is not handled here; it is only broadcast for receivers of
            // "dovecote-drag-end".
            MessagesManager.instance.SendMessageCommand("dovecote-drag-end");
        }

        // This class is draggable
        public bool IsDraggable
        {
            get
            {
                // Always draggable; the setter is empty, so assignments have no effect.
                return true;
            }
            set
            {
            }
        }
    }
}
