using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Typed reads from configuration dictionaries. JSON numbers arrive as long or double and are
/// converted to the asked type; enums also come from their names. Kept outside any namespace
/// because the node classes call these without importing Common.
/// </summary>
public static class DictionaryExtension {

  public static T GetOrThrow<T>(this IDictionary dict, string key) {
    if (!dict.Contains(key)) {
      throw new KeyNotFoundException("Missing key \"" + key + "\"");
    }
    return ConvertTo<T>(dict[key]);
  }

  /// <summary>
  /// A missing key gives default(T): null for strings, dictionaries, lists and nullables, 0 for
  /// numbers.
  /// </summary>
  public static T GetOrNull<T>(this IDictionary dict, string key) {
    if (!dict.Contains(key)) {
      return default(T);
    }
    return ConvertTo<T>(dict[key]);
  }

  public static TValue GetOrNull<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) {
    TValue value;
    if (dict.TryGetValue(key, out value)) {
      return value;
    }
    return default(TValue);
  }

  /// <summary>
  /// A missing key or a null value gives defaultValue.
  /// </summary>
  public static T GetOrDefault<T>(this IDictionary dict, string key, T defaultValue) {
    if (!dict.Contains(key) || dict[key] == null) {
      return defaultValue;
    }
    return ConvertTo<T>(dict[key]);
  }

  static T ConvertTo<T>(object value) {
    if (value == null) {
      return default(T);
    }
    if (value is T) {
      return (T)value;
    }

    Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
    if (type.IsEnum) {
      string name = value as string;
      if (name != null) {
        return (T)Enum.Parse(type, name, true);
      }
      return (T)Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
    }
    return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
  }
}
