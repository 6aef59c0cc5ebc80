/*
 * A sale info window with no members of its own; all its behavior comes from BaseInfoWindow.
 */
using UnityEngine;

public class SpringcomeSaleWindow : BaseInfoWindow {
}
