/*
 * A cog wheel sprite on the Panel layer that advances through frames loaded from the world's
 * CogWheel folder and plays a click sound on each step. Initialize must run before any click,
 * because SetNextFrame reads the frame array it fills.
 */
using Common;
using UnityEngine;

namespace ColoredCrossroads
{
    public class CommandPanelCogWheel : MonoSpriteHandler
    {
        Sprite[] _frames;
        int _actualFrame;
        
        public override void Awake()
        {
            base.Awake();
            SetName("CommandPanel-CogWheel");
            transform.position = new Vector3(7.5f, -6f);
            SortingLayer = "Panel";
           
            CheckAndAddComponent<CommandPanelCogWheelClick>();
        }
        

        public void Initialize(string worldName, int panelSortingOrder = 0)
        {
            SortingOrder = panelSortingOrder;

            var path = "Textures/ColoredCrossroads/" + worldName + "/Panel/Command/CogWheel";
            _frames = Resources.LoadAll<Sprite>(path);
            SetSprite(_frames[0]);
            CheckAndAddComponent<BoxCollider2D>();
        }


        public void SetNextFrame()
        {
            _actualFrame++;
            // Wraps around: with four frames the index runs 1, 2, 3, 0 and repeats.
            _actualFrame %= _frames.Length;
            SetSprite(_frames[_actualFrame]);
            var clip = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/CogWheel");
            SoundManager.instance.playSingleSound(clip, 1);
        }

    }
}
