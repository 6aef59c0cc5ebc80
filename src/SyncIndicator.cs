/*
 * Sets the Animator integer "sync_state" to 1 while syncing, 2 on success and 3 on failure.
 */
using UnityEngine;

public class SyncIndicator : MonoBehaviour {
	private const string SYNC_STATE_KEY = "sync_state";
	public Animator MainAnimator;
	
	public void ShowIndicator () {
		MainAnimator.SetInteger(SYNC_STATE_KEY, 1);
	}
	
	public void HideIndicator (bool result) {
		if(result){
			MainAnimator.SetInteger(SYNC_STATE_KEY, 2);
		}else {
			MainAnimator.SetInteger(SYNC_STATE_KEY, 3);
		}
	}
}
