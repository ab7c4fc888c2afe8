/*
 * Pseudo-3D coulisse handler that puts its sprite on the "Coulisse" sorting layer when it starts.
 */
namespace ColoredCrossroads
{
    using UnityEngine;
    using Common;
    using Common.UserInput;
    using Common.Messages;

    public class GeneralCoulisseSpriteHandler : Pseudo3dCoulisseSpriteHandler
    {
        public void Start()
        {
            SortingLayer = "Coulisse";
        }
    }
}
