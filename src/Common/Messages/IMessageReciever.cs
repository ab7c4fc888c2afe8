namespace Common.Messages {

  /// <summary>
  /// Registered with MessagesManager under message names; monoHandler is the sender's handler
  /// or null.
  /// </summary>
  public interface IMessageReciever {

    void OnMessage(string messageName, string messageCommand, MonoHandler monoHandler);
  }
}
