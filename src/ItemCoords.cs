/*
 * Holds a serializable cell position (I, J) that prints as "(I,J)", for example "(2,5)".
 */
using System;
using UnityEngine;

[Serializable]
public struct ItemCoords
{
    public int I;
    public int J;

    public ItemCoords(int i, int j)
    {
        I = i;
        J = j;
    }

    public override string ToString()
    {
        return string.Format("({0},{1})", I, J);
    }
}
