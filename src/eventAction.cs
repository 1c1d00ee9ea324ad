/*
 * Holds one possible outcome of a map event: an action code, int options, message strings and a
 * selection weight in random that eventTable.getEventNum reads.
 */
using UnityEngine;

public class eventAction  {
  public int pid;
  public int action;
  public int random;
  public bool active;
  public int xy;
  public GameObject eventObj;
  public int originalEventID;

  public int[]  option = new int[0];
  public string[]  message = new string[0];

	public eventAction() {
	}

  /// <summary>
  /// Copies both arrays one element at a time and sets the weight to 10000, the whole span of the 0
  /// to 9999 roll.
  /// </summary>
  public eventAction( int action, int[] option, string[] message ) {
    this.action = action;
    for( int i = 0; i < option.Length; i++ ) {
      this.addOtion( option[i] );
    }
    for( int i = 0; i < message.Length; i++ ) {
      this.addMessage( message[i] );
    }
    this.random = 10000;
  }

  /// <summary>
  /// MemberwiseClone is shallow, so the clone shares the option and message arrays and eventObj
  /// until an add call gives it a resized array of its own.
  /// </summary>
  public eventAction Clone() {
    return (eventAction) MemberwiseClone();
  }

  public void addOtion( int op ) {
    System.Array.Resize( ref option , option.Length + 1 );
    option[option.Length-1] = op;
  }

  public void addMessage( string msg ) {
    System.Array.Resize( ref message , message.Length + 1 );
    message[message.Length-1] = msg;
  }
}
