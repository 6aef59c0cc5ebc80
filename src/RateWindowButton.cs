/*
 * Carries the rating weight a star gives when clicked.
 */
using UnityEngine;

public class RateWindowButton : MonoBehaviour
{
    public int buttonWeight;
}
