/*
 * Initializes as the base handler does, then sets the Unity tag to "DestinationCoulisse" only when
 * the configuration's "tag" entry is "destination".
 */
using Common;
using System.Collections;
using UnityEngine;

namespace ColoredCrossroads {
	
	public class CCGameObject : MonoHandler {

		public override void Initialize(System.Collections.IDictionary configurationDict){
			
			base.Initialize(configurationDict);
			var configTag = configurationDict.GetOrDefault<string>("tag", null);
			if (configTag == "destination")
				tag = "DestinationCoulisse"; 
		}
	}
}
