/*
 * Shows the clickable tab of the coulisses panel; pressing it broadcasts
 * "CoulissePanel-tab-click", which CoulissesPanel answers by sliding up or down.
 */
using UnityEngine;
using Common;
using Common.UserInput;
using Common.Messages;

namespace ColoredCrossroads
{
    public class CoulissesPanelTab: MonoSpriteHandler, IUserInputConsumer
    {
        

        public override void Awake()
        {
            base.Awake();

            this.SetName("CoulissesPanelTab");
            this.SortingLayer = "Panel";

        }

        /// <summary>
        /// Takes the panel's sorting order and loads the tab sprite from the world's coulisses
        /// panel folder, throwing if it is absent. It then adds a collider for clicks and places
        /// the tab at a fixed world position.
        /// </summary>
        public void Initialize(string worldName, int panelSortingOrder)
        {
            this.SortingOrder = panelSortingOrder;
            string tabSrc = "Textures/ColoredCrossroads/"+worldName+"/Panel/Coulisses/tab";
            Sprite tabSprite = Resources.Load<Sprite>(tabSrc);
            if(tabSprite != null)
            {
                this.SetSprite(tabSprite);
            }
            else
            {
                throw new System.Exception("The sprite from src: ("+tabSrc+") didn't load!");
            }
            this.CheckAndAddComponent<BoxCollider2D>();
            this.transform.position = new Vector3(-3.5f, -5.75f, 0f);
        }

        public void OnClickDown()
        {
            MessagesManager.instance.SendMessageCommand("CoulissePanel-tab-click", "");
        }

        public void OnClickUp()
        {
            
        }

        public bool RelayClick
        {
            get{ return false; }
            set {}
        }
    }
}
