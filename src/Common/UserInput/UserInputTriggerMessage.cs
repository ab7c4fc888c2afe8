/*
 * On click down, sends the configured message name and command to the MessagesManager instance's
 * registered receivers; release does nothing here.
 */
using UnityEngine;
using Common.Messages;

namespace Common.UserInput {
  public class UserInputTriggerMessage : MonoHandler, IUserInputConsumer {

    //the message to send when this is clicked
    public string _messageName;
    public string _messageCommand;


    public virtual void OnClickDown() {
      if (_messageName != null) {
        MessagesManager.instance.SendMessageCommand(_messageName, _messageCommand);
      }
    }
    public virtual void OnClickUp() {

    }

    public bool RelayClick {
      get {
        // Writes are ignored, so clicks are never relayed to children.
        return false;
      }
      set {
      }
    }
  }
}
