/*
 * Shows or hides the loading indicator object, pointing every anchor in anchors at the given
 * camera when shown and clearing them when hidden.
 */
using UnityEngine;

public class LoadingIndicatorController : MonoBehaviour 
{
	[SerializeField] private tk2dCameraAnchor[] anchors;
	
	public void ShowLoadingIndicator(Camera targetCamera)
	{
		gameObject.SetActive(true);

		
		foreach(tk2dCameraAnchor anchor in anchors)
		{
			anchor.AnchorCamera = targetCamera;
		}
	}

	public void HideLoadingIndicator()
	{
		gameObject.SetActive(false);
		
		foreach(tk2dCameraAnchor anchor in anchors)
		{
			anchor.AnchorCamera = null;
		}
	}
}
