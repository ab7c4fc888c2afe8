namespace Common {

  public static class ObjectExtension {

    /// <summary>
    /// A plain cast, usable where T is a type parameter without constraints.
    /// </summary>
    public static T Cast<T>(this object obj) {
      return (T)obj;
    }
  }
}
