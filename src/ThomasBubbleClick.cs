/*
 * Acts as a click target that destroys its own GameObject on the first click press and never
 * relays clicks.
 */
using UnityEngine;
using Common.UserInput;

namespace ColoredCrossroads
{
    public class ThomasBubbleClick : MonoBehaviour, IUserInputConsumer
    {
        // Click
        public void OnClickDown()
        {
            Destroy(transform.gameObject);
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
