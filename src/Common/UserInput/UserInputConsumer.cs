using UnityEngine;

namespace Common.UserInput {
	//Base class for any MonoBehavior that wants to consume click messages
	public class UserInputConsumer : MonoBehaviour, IUserInputConsumer {

	  /// <summary>
	  /// Serialized so it can be set in the inspector; RelayClick reads and writes this same field.
	  /// </summary>
	  public bool _relay; //if set, the messsage gets passed along to children of the raycasts top hit

	  public virtual void OnClickDown() {
	  }
	  public virtual void OnClickUp() {
	  }

	  public bool RelayClick {
	    get {
	      return _relay;
	    }
	    set {
	      _relay = value;
	    }
	  }

	}
}
