/*
 * Holds the candidate actions of one map event and picks one by weight, caching the choice in
 * selectedEventnum until initialize clears it, so repeated calls return the same action.
 */
using UnityEngine;
using System.Collections.Generic;

public class eventTable  {
  public int id;
  public bool exist;
  public int selectedAction;
	public List<eventAction> eventActions = new List<eventAction>();
  public int selectedEventnum = -1;

	public eventTable() {
	}

  public eventTable( int id, eventAction ev ) {
    this.id = id;
    this.eventActions.Add( ev );
    this.exist = false;
  }

  public void initialize() {
    selectedEventnum  = -1;
    exist             = false;
    selectedAction    = 0;
  }

  /// <summary>
  /// Needs at least one action. Rolls 0 to 9999 against running weight sums, and the first sum not
  /// below the roll wins: weights 3000 and 7000 give index 0 for rolls up to 3000 and index 1
  /// above. If no sum reaches the roll, index 0 is used.
  /// </summary>
  public eventAction getEventNum() {
    if ( selectedEventnum == -1 ) {
      int eventnum = 0;

      if ( eventActions.Count > 1 ) {
        int rand = Random.Range( 0, 10000 ); 
        int acc = 0;
        for( int i = 0; i < eventActions.Count; i++ ) {
          acc += eventActions[i].random ;
          if ( rand <= acc ) {
            eventnum = i;
            break;
          }
        }
      }
      selectedEventnum = eventnum;
      eventActions[selectedEventnum].pid = id;
    }
    selectedAction = eventActions[selectedEventnum].action;

    return eventActions[selectedEventnum];
  }
}
