/*
 * Records the finger index and position of a tap, then notifies OnTap subscribers and sends
 * message. It always returns true, and nothing here reads tapMode.
 */
using UnityEngine;

[AddComponentMenu( "FingerGestures/Toolbox/Tap" )]
public class TBTap : TBComponent
{
	public enum TapMode
	{
		SingleTap = 0,
		DoubleTap = 1
	}

	public TapMode tapMode;

	public Message message = new Message( "OnTap" );

	public event EventHandler<TBTap> OnTap;

	public bool RaiseTap( int fingerIndex, Vector2 fingerPos )
	{
		FingerIndex = fingerIndex;
		FingerPos = fingerPos;

		if( OnTap != null )
			OnTap( this );

		Send( message );
		
		return true;
	}
}
