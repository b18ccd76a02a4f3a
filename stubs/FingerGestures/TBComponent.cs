// Stand-in for FingerGestures' toolbox base class, written from the game's calls: it keeps the
// finger's index and position, and sends a message by method name, with the component as its
// argument, to its own object unless the message names a target object.
using UnityEngine;

public class TBComponent : MonoBehaviour
{
	public delegate void EventHandler<T>(T sender) where T : TBComponent;

	public class Message
	{
		public string methodName;
		public GameObject target;

		public Message(string methodName) => this.methodName = methodName;
	}

	public int FingerIndex { get; protected set; }
	public Vector2 FingerPos { get; protected set; }

	protected bool Send(Message message)
	{
		GameObject target = message.target ? message.target : gameObject;
		target.SendMessage(message.methodName, this);
		return true;
	}
}
