using UnityEngine;

namespace Common.UserInput {
  //Base class for any MonoBehavior that wants to consume drag messages
  public class DragConsumer : MonoBehaviour, IDragConsumer {

    /// <summary>
    /// Serialized so it can be set in the inspector; IsDraggable reads and writes this same field.
    /// </summary>
    public bool _isDraggable;

    public virtual void OnUserDragStart() {
    }
    public virtual void OnUserDragEnd() {
    }

    public bool IsDraggable {
      get {
        return _isDraggable;
      }
      set {
        _isDraggable = value;
      }
    }

  }
}
