using System;
using UnityEngine;

/// <summary>
/// Sits on a field cell and reports a click on it with the cell's world position, which
/// FieldController matches against its items while a booster waits for a target.
/// </summary>
public class CellsListner : MonoBehaviour
{
    public static event Action<Vector3> OnCellClick;

    private void OnMouseDown()
    {
        if (OnCellClick != null)
        {
            OnCellClick(transform.position);
        }
    }
}
