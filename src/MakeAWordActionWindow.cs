/*
 * Adds no behaviour of its own; everything comes from BaseInfoWindow.
 */
using UnityEngine;

public class MakeAWordActionWindow : BaseInfoWindow
{
}
