/*
 * An item type that adds nothing to BaseItem.
 */
using UnityEngine;

public class Rock : BaseItem
{
}
