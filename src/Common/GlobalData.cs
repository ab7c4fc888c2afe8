using System.Collections.Generic;
using UnityEngine;

namespace Common {

  /// <summary>
  /// Values shared between scenes, such as the world, map level and rule; the one instance
  /// survives scene loads.
  /// </summary>
  public class GlobalData : MonoBehaviour {

    public static GlobalData instance;

    Dictionary<string, object> _items;

    void Awake() {

      if (instance == null) {
        instance = this;
      } else if (instance != this) {
        Destroy(gameObject);
        return;
      }
      DontDestroyOnLoad(gameObject);

      _items = new Dictionary<string, object>();
    }

    public void SetItem<T>(string key, T item) {
      _items[key] = item;
    }

    /// <summary>
    /// A key that was never set gives default(T), e.g. 0 for "map-level" before the menu or
    /// the caravan stored one.
    /// </summary>
    public T GetItem<T>(string key) {
      object item;
      if (_items.TryGetValue(key, out item)) {
        return (T)item;
      }
      return default(T);
    }
  }
}
