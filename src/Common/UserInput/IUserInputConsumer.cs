namespace Common.UserInput {

  /// <summary>
  /// Gets the press and release of a click from UserInputManager.
  /// </summary>
  public interface IUserInputConsumer {

    void OnClickDown();
    void OnClickUp();

    /// <summary>
    /// When true, the click is also passed to the consumers in the children of the hit object.
    /// </summary>
    bool RelayClick { get; set; }
  }
}
