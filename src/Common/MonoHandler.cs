using System.Collections;
using UnityEngine;

namespace Common {

  /// <summary>
  /// Base of the game's components: small helpers for the object's name, parent, position, scale
  /// and components, and a configuration hook that subclasses fill in.
  /// </summary>
  public class MonoHandler : MonoBehaviour {

    public void SetName(string name) {
      gameObject.name = name;
    }

    /// <summary>
    /// Keeps the world position, as assigning transform.parent does.
    /// </summary>
    public void SetParent(Transform parent) {
      transform.SetParent(parent);
    }

    public void SetLocalPosition(Vector3 localPosition) {
      transform.localPosition = localPosition;
    }

    public void SetScale(float scale) {
      transform.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// Returns the object's component of type T, adding one first when there is none.
    /// </summary>
    public T CheckAndAddComponent<T>() where T : Component {
      T component = GetComponent<T>();
      if (component == null) {
        component = gameObject.AddComponent<T>();
      }
      return component;
    }

    /// <summary>
    /// Does nothing here; subclasses read the keys they need.
    /// </summary>
    public virtual void Initialize(IDictionary configurationDict) {
    }
  }
}
