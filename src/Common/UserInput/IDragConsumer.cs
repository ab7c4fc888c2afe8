namespace Common.UserInput {

  /// <summary>
  /// While IsDraggable, a press on the object or a child makes UserInputManager drag this object
  /// with the mouse until release.
  /// </summary>
  public interface IDragConsumer {

    void OnUserDragStart();
    void OnUserDragEnd();

    bool IsDraggable { get; set; }
  }
}
