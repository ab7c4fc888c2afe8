using System.Collections;
using UnityEngine;

namespace Common {

  /// <summary>
  /// A MonoHandler drawn by the SpriteRenderer on its own object. UserInputManager ignores
  /// objects whose handler is not Interactable.
  /// </summary>
  public class MonoSpriteHandler : MonoHandler {

    SpriteRenderer _spriteRenderer;
    bool _interactable = true;
    protected bool _horizontalFlip;

    public virtual void Awake() {
      _spriteRenderer = CheckAndAddComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Reads the optional "sprite-reference" (a Resources path) and "sorting-layer-name".
    /// </summary>
    public override void Initialize(IDictionary configurationDict) {
      base.Initialize(configurationDict);

      string spriteReference = configurationDict.GetOrNull<string>("sprite-reference");
      if (spriteReference != null) {
        SetSprite(Resources.Load<Sprite>(spriteReference));
      }

      string sortingLayerName = configurationDict.GetOrNull<string>("sorting-layer-name");
      if (sortingLayerName != null) {
        SortingLayer = sortingLayerName;
      }
    }

    public void SetSprite(Sprite sprite) {
      _spriteRenderer.sprite = sprite;
    }

    public SpriteRenderer GetSpriteRenderer() {
      return _spriteRenderer;
    }

    public string SortingLayer {
      get {
        return _spriteRenderer.sortingLayerName;
      }
      set {
        _spriteRenderer.sortingLayerName = value;
      }
    }

    public int SortingOrder {
      get {
        return _spriteRenderer.sortingOrder;
      }
      set {
        _spriteRenderer.sortingOrder = value;
      }
    }

    /// <summary>
    /// Hide and Show only switch the renderer; the collider still takes clicks.
    /// </summary>
    public void Hide() {
      _spriteRenderer.enabled = false;
    }

    public void Show() {
      _spriteRenderer.enabled = true;
    }

    public bool Interactable {
      get {
        return _interactable;
      }
      set {
        _interactable = value;
      }
    }

    /// <summary>
    /// Mirrors the sprite only, not the children.
    /// </summary>
    public virtual bool HorizontalFlip {
      get {
        return _horizontalFlip;
      }
      set {
        _horizontalFlip = value;
        _spriteRenderer.flipX = value;
      }
    }
  }
}
