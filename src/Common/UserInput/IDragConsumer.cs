namespace Common.UserInput {

  /// <summary>
  /// A press on the object or a child gets OnUserDragStart, its release OnUserDragEnd; while
  /// IsDraggable, UserInputManager also drags this object with the mouse until release.
  /// </summary>
  public interface IDragConsumer {

    void OnUserDragStart();
    void OnUserDragEnd();

    bool IsDraggable { get; set; }
  }
}
