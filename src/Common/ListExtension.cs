using System.Collections.Generic;

/// <summary>
/// Random picks use UnityEngine.Random, so Random.InitState makes them repeatable. Kept outside
/// any namespace because the rule engines call these without importing Common.
/// </summary>
public static class ListExtension {

  /// <summary>
  /// Removes and returns a random item; an empty list throws.
  /// </summary>
  public static T PopRandom<T>(this IList<T> list) {
    int index = UnityEngine.Random.Range(0, list.Count);
    T item = list[index];
    list.RemoveAt(index);
    return item;
  }

  /// <summary>
  /// Returns a random item and leaves it in the list; an empty list throws.
  /// </summary>
  public static T GetRandom<T>(this IList<T> list) {
    return list[UnityEngine.Random.Range(0, list.Count)];
  }

  /// <summary>
  /// Removes and returns the last item; an empty list gives default(T).
  /// </summary>
  public static T Pop<T>(this IList<T> list) {
    if (list.Count == 0) {
      return default(T);
    }
    int index = list.Count - 1;
    T item = list[index];
    list.RemoveAt(index);
    return item;
  }
}
