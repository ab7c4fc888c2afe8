using UnityEngine;

namespace Common {

  public static class VectorExtension {

    /// <summary>
    /// Each component becomes 1 or -1 by its sign; 0 counts as positive, as in Mathf.Sign.
    /// </summary>
    public static Vector3 GetSignVector(this Vector3 vector) {
      return new Vector3(Mathf.Sign(vector.x), Mathf.Sign(vector.y), Mathf.Sign(vector.z));
    }
  }
}
