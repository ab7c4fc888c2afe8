/*
 * Shows a level preview: a number sprite plus two background layers that cross-fade. Initialize
 * builds all three children and fades the lower layer in from transparent. SetNextLevel advances
 * the number with wrap-around, loads the next background into the upper layer and fades it in,
 * then copies that sprite to the lower layer. Both fades share _visibilityIndex and step alpha by
 * 0.05 every 0.05 s, about one second in all.
 */
using UnityEngine;
using Common;
using Common.LayoutUtils;

namespace ColoredCrossroads
{
    public class ViewLevelHandler : MonoHandler
    {
        private MonoSpriteHandler _backgroundDown = null;
        private MonoSpriteHandler _backgroundUp = null;
        private MonoSpriteHandler _index = null;
        /// <summary>
        /// Level n uses element n - 1, so valid level numbers run from 1 to the array length.
        /// </summary>
        private Sprite[] _spritesOfIndexes;
        private float _visibilityIndex;
        private WorldType _worldType;
        private int _indexOfLevel;

        public void Initialize(WorldType world, int indexOfLevel)
        {

            SetName("ViewLevel");
            _spritesOfIndexes = Resources.LoadAll<Sprite>("Textures/ColoredCrossroads/MapIndexes");
            _index = new GameObject().AddComponent<MonoSpriteHandler>();
            _index.SetSprite(GetIndexSprite(indexOfLevel));
            _index.SortingLayer = "Drag";
            _index.SortingOrder = 3;
            _index.transform.position = new Vector3(0,5,0);
            _index.SetName("IndexHandler");
            _index.SetParent(transform);
            _indexOfLevel = indexOfLevel;

            _backgroundDown = new GameObject().AddComponent<MonoSpriteHandler>();
            _backgroundDown.SortingLayer = "Drag";
            _backgroundDown.SortingOrder = 0;
            _backgroundDown.SetName("BackgroundHandler");
            _backgroundDown.SetParent(transform);
            _worldType = world;
            _backgroundDown.SetSprite(Resources.Load<Sprite>("Textures/ColoredCrossroads/" + world.ToString() + "/Level/" + indexOfLevel.ToString() + "/field-with-coulisses"));
            _backgroundDown.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            InvokeRepeating("InitVisibleBackgroundDownStep", 0, 0.05f);

            _backgroundUp = new GameObject().AddComponent<MonoSpriteHandler>();
            _backgroundUp.SortingLayer = "Drag";
            _backgroundUp.SortingOrder = 0;
            _backgroundUp.SetName("BackgroundTEMPHandler");
            _backgroundUp.SetParent(transform);

            var downPosition = _backgroundDown.transform.position;
            // The lower layer sits 0.1 further along z than the upper one, which shares its
            // sorting layer and order 0, so depth alone orders the two.
            downPosition.z += 0.1f;
            _backgroundDown.transform.position = downPosition;
        }

        private Sprite GetIndexSprite(int indexOfLevel)
        {
            // An indexOfLevel of 0, or one above the array length, throws
            // IndexOutOfRangeException.
            return _spritesOfIndexes[indexOfLevel - 1];
        }

        private void InitVisibleBackgroundDownStep()
        {
            // About 20 steps, one second in all, bring alpha to 1; the index then resets to 0 for
            // the next fade.
            _visibilityIndex += 0.05f;
            _backgroundDown.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, _visibilityIndex);

            if (_visibilityIndex >= 1)
            {
                CancelInvoke("InitVisibleBackgroundDownStep");
                _visibilityIndex = 0;
            }
        }

        private void VisibleBackgroundStep()
        {
            _visibilityIndex += 0.05f;
            _backgroundUp.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, _visibilityIndex);

            // Once the upper layer is opaque, the lower one gets the same sprite, so the next
            // SetNextLevel can fade its new upper image over the current one.
            if (_visibilityIndex >= 1)
            {
                CancelInvoke("VisibleBackgroundStep");
                _visibilityIndex = 0;
                Sprite spriteLevel = Resources.Load<Sprite>("Textures/ColoredCrossroads/" + _worldType.ToString() + "/Level/" + _indexOfLevel.ToString() + "/field-with-coulisses");
                _backgroundDown.SetSprite(spriteLevel);
            }
        }

        public void SetNextLevel()
        {
            // Wraps after the last index sprite: with 5 sprites, 5 becomes 1 and 3 becomes 4.
            _indexOfLevel = _indexOfLevel == _spritesOfIndexes.Length ? 1 : _indexOfLevel + 1;
            _index.SetSprite(GetIndexSprite(_indexOfLevel));
            Sprite spriteLevel = Resources.Load<Sprite>("Textures/ColoredCrossroads/" + _worldType.ToString() + "/Level/" + _indexOfLevel.ToString() + "/field-with-coulisses");
            _backgroundUp.SetSprite(spriteLevel);
            _backgroundUp.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            // A fade still running (the opening one too) is stopped first, as they share
            // _visibilityIndex; the lower layer is then shown whole.
            CancelInvoke();
            _visibilityIndex = 0;
            _backgroundDown.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            // The upper layer, reset to alpha 0 above, now fades in over the lower one.
            InvokeRepeating("VisibleBackgroundStep", 0, 0.05f);
        }

    }
}
