/*
 * Named hill sprite placed 0.1 lower in z than a given point, which can be told to play its
 * burying animation through the "toBury" animator flag.
 */
namespace ColoredCrossroads
{
    using UnityEngine;
    using Common;


    public class Hill : MonoSpriteHandler
    {
        public override void Awake()
        {
            base.Awake();
            SetName("Hill");
        }

        public void Initialize(Vector3 position)
        {
            transform.position = new Vector3(position.x, position.y, position.z - 0.1f);
        }

        public void ToBury()
        {
            GetComponent<Animator>().SetBool("toBury", true);
        }

    }
}
