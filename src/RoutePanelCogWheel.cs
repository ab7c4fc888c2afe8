using UnityEngine;
using Common;
using Common.Messages;
using Common.UserInput;

namespace ColoredCrossroads
{
	/// <summary>
	/// Sprite of a cog wheel on the RoutePanel.
	/// Clicking the cog wheel moves the panel in and out
	/// </summary>
	public class RoutePanelCogWheel : MonoSpriteHandler, IUserInputConsumer
	{
		Sprite[] _frames;

        int _stepAnimationCounter;

		public override void Awake()
		{
			base.Awake();
			
            SetName("CogWheel");
			transform.position = new Vector3(6.57f, -6, 0);
            SortingLayer = "Panel";
		}
		
        #region Initialize
		/// <summary>
		/// Initialize the cog wheel button
		/// </summary>
		/// <param name="worldName"> Name of the actual world</param>
		/// <param name="panelSortingOrder"> panel sorting order</param>
		public void Initialize(string worldName, int panelSortingOrder)
		{
			SortingOrder = panelSortingOrder;

            string srcSpriteCogWheel = "Textures/ColoredCrossroads/" + worldName + "/Panel/Route/CogWheel";
            
			_frames = Resources.LoadAll<Sprite>(srcSpriteCogWheel);
			// Throws when the folder has no sprites.
			SetSprite(_frames[0]);
			CheckAndAddComponent<BoxCollider2D>();
		}
        #endregion
        #region Wheel
        /// <summary>
        /// The animation step 
        /// </summary>
        void _AnimationWheelStep()
        {
            ++_stepAnimationCounter;
            // The counter runs 1 to 11, so the frames cycle modulo their count and the animation
            // always stops on frame 11 % Length.
            SetSprite(_frames[_stepAnimationCounter % _frames.Length]);
            if (_stepAnimationCounter > 10)
            {
                _stepAnimationCounter = 0;
                CancelInvoke("_AnimationWheelStep");
            }
        }
		/// <summary>
		/// Start animation
		/// </summary>
		public void StartWheelAnimation()
		{
			InvokeRepeating("_AnimationWheelStep", 0, 0.05f);
            var clip = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/CogWheel-3-loop");
            SoundManager.instance.playSingleSound(clip, 1.0f);
		}

        public void OnClickDown()
        {
            // Disabled until RoutePanel finishes moving and sets Interactable again.
            Interactable = false;
            StartWheelAnimation();
            // RoutePanel listens for this message to lower or raise itself.
            MessagesManager.instance.SendMessageCommand("cog-wheel-click", "", null);
        }

        public void OnClickUp()
        {
        }

        public bool RelayClick 
        {
            get { return false; }
            set { }
        }
        #endregion
    }
}
