using Common.UserInput;
using System.Collections.Generic;
using UnityEngine;

namespace Common.Messages {
  //Any UI (ex: a 3D button) wants an instance of this so it can send messages to anything that 
  //may care about the message
  public class MessagesManager : MonoBehaviour {

    public static MessagesManager instance;
    Dictionary<string, List<IMessageReciever>> _messageRecieverListDict;

    void Awake() {

      if (instance == null) {
        instance = this;
      } else if (instance != this) {
        // Unlike SoundManager this does not return, so the copy still builds its own map before it
        // is destroyed.
        Destroy(gameObject);
      }

      _messageRecieverListDict = new Dictionary<string, List<IMessageReciever>>();
    }

    /// <summary>
    /// Receivers are called in the order they registered, and a name nobody registered for is
    /// dropped without error.
    /// </summary>
    public void SendMessageCommand(string messageName, string messageCommand = null, MonoHandler monoHandler = null /* optional handler supplied to the reciever so it can get at it */) {
      List<IMessageReciever> list = _messageRecieverListDict.GetOrNull(messageName);
      if (list != null) {
        foreach (IMessageReciever mb in list) {
          mb.OnMessage(messageName, messageCommand, monoHandler);
        }
      }
    }

    /// <summary>
    /// Nothing guards against duplicates, so a receiver registered twice gets each message twice,
    /// and there is no way to unregister.
    /// </summary>
    public void RegisterMessageReciever(string messageName, IMessageReciever messageReciever) {
      List<IMessageReciever> list = _messageRecieverListDict.GetOrNull(messageName);
      if (list == null) {
        list = new List<IMessageReciever>();
        // The list is created the first time its name is registered.
        _messageRecieverListDict[messageName] = list;
      }

      list.Add(messageReciever);


    }
  }
}
