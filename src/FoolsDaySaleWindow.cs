/*
 * Adds nothing of its own to BaseInfoWindow; the constructor is empty.
 */
using UnityEngine;

public class FoolsDaySaleWindow : BaseInfoWindow
{
    public FoolsDaySaleWindow()
	{
		
	}
}
