/*
 * Clickable hand icon that destroys its parent object, and with it itself, on press; release does
 * nothing and RelayClick is always true with the setter ignored.
 */
namespace ColoredCrossroads
{
    using Common.UserInput;
    using UnityEngine;

    public class HandIconClick : MonoBehaviour, IUserInputConsumer
    {
        public void OnClickDown() {
            Destroy(transform.parent.gameObject);
        }

        public void OnClickUp()
        {
        }

        public bool RelayClick
        {
            get
            {
                return true;
            }

            set
            {
            }
        }
    }
}
