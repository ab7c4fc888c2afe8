/*
 * Builds a panel on the right that stacks destination coulisses vertically, one for each given
 * name, each loaded from that name's prefab folder under the world's textures. Initialize sets up
 * the background and measures it. CreateAndSet7Coulisses instantiates the coulisses, then scales
 * and spaces them to fit the panel height. ReInitialize destroys the current ones and builds a new
 * set.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace ColoredCrossroads
{
    public class DestinationCoulissePanel : MonoSpriteHandler
    {
        private string _worldName;
        private string _coulissesSourcePath;
        private float _panelWidth;
        private float _panelHeight;

        private List<DummyDestinationCoulisse> _coulisses;

        public void Initialize(string worldName, List<string> picked7Names)
        {
            _worldName = worldName;
	        string panelSrc = "Textures/ColoredCrossroads/"+worldName+"/Panel/Destination/background";
	        Sprite panelSprite = Resources.Load<Sprite>(panelSrc);
	        this.SetSprite(panelSprite);
	        this.SetName("DestinationCoulissePanel");
	        this.SortingLayer = "Panel";
	        this.transform.position = new Vector3(7.5f, -0.764f, 0f);
	        // The sprite's own bounds give the unscaled height that CreateAndSet7Coulisses fits
	        // the stack into.
	        _panelWidth = this.GetSpriteRenderer().sprite.bounds.size.x;
	        _panelHeight = this.GetSpriteRenderer().sprite.bounds.size.y;
		
	        _coulisses = new List<DummyDestinationCoulisse>();
	        CreateAndSet7Coulisses(picked7Names);            
        }

        public void ReInitialize(List<string> picked7Names)
        {
            foreach(var coulisse in _coulisses)
            {
                // The old coulisses are destroyed before the list is cleared, because
                // CreateAndSet7Coulisses only clears references and would leave them in the scene.
                Destroy(coulisse.gameObject);
            }
            _coulisses.Clear();

            CreateAndSet7Coulisses(picked7Names);          
        }

        public void CreateAndSet7Coulisses(List<string> picked7Names)
        {
	        if(_coulisses.Count > 0) { _coulisses.Clear(); }
			
            float coulissesHeight = 0f; // общая высота всех коулиссес без учета расстояния между ними

            foreach(string coulisseName in picked7Names)
            {
		        DummyDestinationCoulisse newCoulisse = Object.Instantiate(Resources.Load<GameObject>("Textures/ColoredCrossroads/"+_worldName+"/Coulisses/Destination/"+coulisseName+"/prefab")).AddComponent<DummyDestinationCoulisse>();
		        newCoulisse.Initialize(new Dictionary<string, object>());
                newCoulisse.SetParent(this.transform);
                newCoulisse.SetPrefabFolderForPrimary("Textures/ColoredCrossroads/"+_worldName+"/Coulisses/Destination/"+coulisseName);
				newCoulisse.SetName(coulisseName);
			    newCoulisse.PrefixName = coulisseName;
			    _coulisses.Add(newCoulisse);
			    coulissesHeight += newCoulisse.Height;
            }

            // вычисляем нужный масштаб, чтобы все 7 великолепных умещались впритык
            float scaleY = _panelHeight / (coulissesHeight + 1.4f);
            // Panel height 10 with coulisses totalling 7 gives scaleY = 10 / 8.4 ≈ 1.19, so the
            // gap becomes 0.38 and the scale stays 1. Coulisses totalling 12 give 10 / 13.4 ≈ 0.75
            // with the default 0.1 gap.
            float gapY = 0.1f;

            // если масштаб больше 1, то добавляем отступы, чтобы покрыть всю высоту
            if (scaleY > 1f)
            {
                gapY = (scaleY - 1) * 2;
                scaleY = 1;
            }

            // выставляем позиции и масштаб
            float originPositionY = 4.3f; // левый-нижний угол самой нижней коулиссы
			
	        foreach(var coulisse in _coulisses)
			{
				coulisse.SetPanelScale(scaleY);
				// The first name ends up topmost: each coulisse's height, read after scaling, plus
				// the gap is subtracted from 4.3 before its bottom-left corner is placed at X
				// 7.25.
				originPositionY -= coulisse.Height + gapY;
	            coulisse.SetLeftBottomOnPosition(new Vector3(7.25f, originPositionY, 0f));
	        }
        }

        public float LeftBorderCoordinate
        {
            get
            {
                // World-space left edge of the rendered background.
                return this.GetSpriteRenderer().bounds.min.x;
            }
        }
    }
}
