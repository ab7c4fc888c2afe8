/*
 * The tab that toggles the stuff tray. Initialize loads the world's tab sprite, adds a collider
 * and fixes the tab at (-5.32, -5.75, 0). A click sends "StuffPanel-tab-click", which StuffPanel
 * uses to slide the tray out or back in.
 */
using UnityEngine;
using Common;
using Common.UserInput;
using Common.Messages;

namespace ColoredCrossroads
{
    public class StuffPanelTab : MonoSpriteHandler, IUserInputConsumer
    {
        public void Initialize(string worldName, int panelSortingOrder)
        {
            SortingOrder = panelSortingOrder;

            string src = "Textures/ColoredCrossroads/" + worldName + "/Panel/Stuff/tab";
            Sprite background = Resources.Load<Sprite>(src);

            // A missing tab sprite throws here rather than leaving an invisible, unclickable tab,
            // because the collider is added only after the sprite is set.
            if (background != null)
            {
                SetSprite(background);
            }
            else
            {
                throw new System.Exception("The sprite from src: (" + src + ") didn't load!");
            }

            CheckAndAddComponent<BoxCollider2D>();

            // This sets a world position, so the tab starts at the same spot whatever its parent's
            // position is.
            transform.position = new Vector3(-5.32f, -5.75f, 0);
        }

        public override void Awake()
        {
            base.Awake();

            SetName("StuffPanelTab");
            SortingLayer = "Panel";
        }

        // USER INPUT

        // Click
        // Called, when a Collider of this GameObject gets clicked
        public void OnClickDown()
        {
            MessagesManager.instance.SendMessageCommand("StuffPanel-tab-click");
        }

        public void OnClickUp()
        {
        }

        // this class doesn't "relay" clicks
        public bool RelayClick
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
    }
}
