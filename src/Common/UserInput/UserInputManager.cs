using System.Collections.Generic;
using UnityEngine;

namespace Common.UserInput {

  /// <summary>
  /// Turns mouse button 0 into clicks and drags. A press goes to the nearest interactable
  /// collider under the mouse: smallest z, then front-most sorting layer, then highest sorting
  /// order.
  /// </summary>
  public class UserInputManager : MonoBehaviour {

    public static UserInputManager instance;

    bool _freezeEvents;

    /// <summary>
    /// The consumers that got OnClickDown; the release goes to the same ones.
    /// </summary>
    List<IUserInputConsumer> _pressedConsumers = new List<IUserInputConsumer>();

    IDragConsumer _dragConsumer;
    Transform _dragTransform;
    Vector2 _dragOffset;

    void Awake() {

      if (instance == null) {
        instance = this;
      } else if (instance != this) {
        Destroy(gameObject);
      }
    }

    /// <summary>
    /// Frozen, new presses are ignored; a press or drag already under way still ends normally.
    /// </summary>
    public bool FreezeEvents {
      get {
        return _freezeEvents;
      }
      set {
        _freezeEvents = value;
      }
    }

    void Update() {

      if (!_freezeEvents && Input.GetMouseButtonDown(0)) {
        Press(MouseWorldPosition());
      }

      // The release frame moves the object too, so it ends where the button was let go.
      if (_dragTransform != null && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))) {
        Vector2 mousePosition = MouseWorldPosition();
        _dragTransform.position = new Vector3(mousePosition.x + _dragOffset.x, mousePosition.y + _dragOffset.y, _dragTransform.position.z);
      }

      if (Input.GetMouseButtonUp(0)) {
        Release();
      }
    }

    Vector2 MouseWorldPosition() {
      return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    void Press(Vector2 mousePosition) {
      _pressedConsumers.Clear();
      _dragConsumer = null;
      _dragTransform = null;

      Collider2D hit = FindFrontHit(mousePosition);
      if (hit == null) {
        return;
      }

      // The consumers of the hit object, or else of its nearest parent that has any (a button
      // may keep its collider on a child).
      for (Transform holder = hit.transform; holder != null && _pressedConsumers.Count == 0; holder = holder.parent) {
        _pressedConsumers.AddRange(holder.GetComponents<IUserInputConsumer>());
      }

      bool relay = false;
      foreach (IUserInputConsumer consumer in _pressedConsumers) {
        relay |= consumer.RelayClick;
      }
      if (relay) {
        foreach (IUserInputConsumer consumer in hit.GetComponentsInChildren<IUserInputConsumer>()) {
          if (!_pressedConsumers.Contains(consumer)) {
            _pressedConsumers.Add(consumer);
          }
        }
      }

      foreach (IUserInputConsumer consumer in _pressedConsumers.ToArray()) {
        if (IsAlive(consumer)) {
          consumer.OnClickDown();
        }
      }

      // The nearest drag consumer on the hit object or a parent gets the drag start and end even
      // when not draggable; the object holding a draggable one follows the mouse.
      for (Transform holder = hit.transform; holder != null && _dragConsumer == null; holder = holder.parent) {
        _dragConsumer = holder.GetComponent<IDragConsumer>();
        if (_dragConsumer != null && _dragConsumer.IsDraggable) {
          _dragTransform = holder;
        }
      }

      if (_dragConsumer != null) {
        if (_dragTransform != null) {
          _dragOffset = (Vector2)_dragTransform.position - mousePosition;
        }
        _dragConsumer.OnUserDragStart();
      }
    }

    void Release() {
      IDragConsumer dragConsumer = _dragConsumer;
      IUserInputConsumer[] pressedConsumers = _pressedConsumers.ToArray();

      _dragConsumer = null;
      _dragTransform = null;
      _pressedConsumers.Clear();

      if (dragConsumer != null && IsAlive(dragConsumer)) {
        dragConsumer.OnUserDragEnd();
      }

      foreach (IUserInputConsumer consumer in pressedConsumers) {
        if (IsAlive(consumer)) {
          consumer.OnClickUp();
        }
      }
    }

    Collider2D FindFrontHit(Vector2 mousePosition) {
      Collider2D front = null;
      foreach (Collider2D hit in Physics2D.OverlapPointAll(mousePosition)) {
        if (IsInteractable(hit) && (front == null || IsNearer(hit, front))) {
          front = hit;
        }
      }
      return front;
    }

    /// <summary>
    /// An object without a MonoSpriteHandler is always interactable.
    /// </summary>
    static bool IsInteractable(Collider2D hit) {
      MonoSpriteHandler spriteHandler = hit.GetComponent<MonoSpriteHandler>();
      return spriteHandler == null || spriteHandler.Interactable;
    }

    static bool IsNearer(Collider2D hit, Collider2D other) {
      float z = hit.transform.position.z;
      float otherZ = other.transform.position.z;
      if (z != otherZ) {
        return z < otherZ;
      }

      SpriteRenderer spriteRenderer = hit.GetComponent<SpriteRenderer>();
      SpriteRenderer otherSpriteRenderer = other.GetComponent<SpriteRenderer>();
      // An object without a sprite counts as behind every sprite at the same z.
      if (spriteRenderer == null || otherSpriteRenderer == null) {
        return spriteRenderer != null;
      }

      int layer = SortingLayer.GetLayerValueFromName(spriteRenderer.sortingLayerName);
      int otherLayer = SortingLayer.GetLayerValueFromName(otherSpriteRenderer.sortingLayerName);
      if (layer != otherLayer) {
        return layer > otherLayer;
      }
      return spriteRenderer.sortingOrder > otherSpriteRenderer.sortingOrder;
    }

    /// <summary>
    /// False once the component holding the consumer has been destroyed.
    /// </summary>
    static bool IsAlive(object consumer) {
      return (consumer as UnityEngine.Object) != null;
    }
  }
}
