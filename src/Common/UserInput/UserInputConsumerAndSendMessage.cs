using UnityEngine;
using Common.Messages;

namespace Common.UserInput {
  //Base class for any MonoBehavior that wants to consume click messages
  public class UserInputConsumerAndSendMessage : UserInputConsumer {

    //the message to send when this is clicked
    public string _messageName;
    public string _messageCommand;
	  
	  public override void OnClickDown() {
      base.OnClickDown();
      // Only a null name skips sending; an empty name is still sent, and the command may be null.
      if (_messageName != null) {
		    // This needs a MessagesManager in the scene; with none, the static instance is null
		    // and this throws.
		    MessagesManager.instance.SendMessageCommand(_messageName, _messageCommand);
      }
    }
	  
  }
}
