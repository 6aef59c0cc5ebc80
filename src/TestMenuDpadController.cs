/*
 * Lets the d-pad or arrow axes move a highlight over the GameObjects tagged GuiTag. Init collects
 * these objects, sorts them top to bottom and left to right within the GuiError tolerance, and
 * groups them into rows of an AMatrix. Update moves the Current row and column one step per press,
 * wrapping at the edges. SelectGuiItem pulses the chosen object's scale every frame, while
 * ResetGuiItem restores the one being left.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class TestMenuDpadController . Created to help.
/// </summary>
public class TestMenuDpadController : MonoBehaviour
{
    /// <summary>
    /// A mutable struct held in a field, so Update's Current.X-- and Current.Y++ change it in
    /// place. X is the column within a row and Y is the row index.
    /// </summary>
    public struct Pair
    {
        public int X;
        public int Y;
        public Pair(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public string GuiTag = "GameUI";
    /// <summary>
    /// Tolerance in world units: items whose y values differ by no more than GuiError.y share a
    /// row, and x differences within GuiError.x do not reorder items.
    /// </summary>
    public Vector2 GuiError;

    private Pair Current;

    /// <summary>
    /// Direction of the scale pulse, +1 for growing and -1 for shrinking; it carries over between
    /// frames and between items.
    /// </summary>
    private int CurrentSign;
    private AMatrix<GameObject> GuiObjectsMatrix;

    /// <summary>
    /// Input latch that allows one move per press and re-arms only once all four directions are
    /// released.
    /// </summary>
    private bool isCanDo;

    /// <summary>
    /// Needs at least one tagged object, because guiObjects[0] is read unconditionally. With
    /// InitForWindow, only the direct children of go are searched.
    /// </summary>
    private void Init(bool InitForWindow = false, GameObject go = null)
    {
        isCanDo = true;
        CurrentSign = 1;
        Current = new Pair(0, 0);
        GuiObjectsMatrix = new AMatrix<GameObject>();

        GameObject[] guiObjects = InitForWindow
                                  ? FindChildsByTag(GuiTag, go)
                                  : GameObject.FindGameObjectsWithTag(GuiTag);
        SortByPosition(guiObjects);

        GuiObjectsMatrix.AddToNewRow(guiObjects[0]);
        for (int i = 1, j = 0; i < guiObjects.Length; ++i)
        {
            // Each object is compared only with its predecessor. With GuiError.y = 5, y values
            // 100, 98, 80 give the rows {100, 98} and {80}.
            if (guiObjects[i].transform.position.y < guiObjects[i - 1].transform.position.y - GuiError.y)
            {
                GuiObjectsMatrix.AddRow();
                j++;
            }
            GuiObjectsMatrix[j].Add(guiObjects[i]);
        }
    }

    private void Awake()
    {
        Init();
    }

    private void Update()
    {
        // The raw axes must reach full deflection; a diagonal sets two flags and moves the row and
        // the column in one step.
        bool up = (Input.GetAxisRaw("Vertical") >= 1);
        bool down = (Input.GetAxisRaw("Vertical") <= -1);
        bool left = (Input.GetAxisRaw("Horizontal") <= -1);
        bool right = (Input.GetAxisRaw("Horizontal") >= 1);

        if (isCanDo)
        {
            isCanDo = false;
            if ((right || left || down || up))
            {
                // Restores the item being left before Current changes, so only the selected item
                // pulses.
                ResetGuiItem(Current.X, Current.Y);
            }
            if (up)
            {
                // Row 0 is the topmost row, so up decreases Y.
                Current.Y--;
                if (Current.Y < 0)
                {
                    Current.Y = GuiObjectsMatrix.RowsCount - 1;
                }
            }
            if (down)
            {
                Current.Y++;
                if (Current.Y > GuiObjectsMatrix.RowsCount - 1)
                {
                    Current.Y = 0;
                }
            }
            if (left)
            {
                Current.X--;
                if (Current.X < 0)
                {
                    Current.X = GuiObjectsMatrix[Current.Y].Count - 1;
                }
            }
            if (right)
            {
                Current.X++;
                if (Current.X > GuiObjectsMatrix[Current.Y].Count - 1)
                {
                    Current.X = 0;
                }
            }

            // Rows can differ in length, so after a vertical move X is clamped to the new row's
            // last item; X = 3 moving into a 2-item row becomes 1.
            if (Current.X > GuiObjectsMatrix[Current.Y].Count - 1)
            {
                Current.X = GuiObjectsMatrix[Current.Y].Count - 1;
            }
        }

        if (!right && !left && !up && !down)
        {
            isCanDo = true;
        }

        // Runs every frame, even without input, which is what drives the pulse.
        SelectGuiItem(Current.X, Current.Y);
    }
    /// <summary>
    /// Selects the GUI item.
    /// </summary>
    /// <param name='x'>
    /// x index.
    /// </param>
    /// <param name='y'>
    /// y index.
    /// </param>
    private void SelectGuiItem(int x, int y)
    {
        // Each call changes x and y scale by 0.01 * 8 / 20 = 0.004, so growing from 1.0 to 1.2
        // takes 50 frames; z stays the same because the added vector has z = 0.
        float MaxScale = 1.2f;
        float MinScale = 1.0f;
        float Step = (float)8.0;
        Transform current = GuiObjectsMatrix[y][x].transform;
        if (current.localScale.x >= MaxScale)
        {
            CurrentSign = -1;
        }
        if (current.localScale.x <= MinScale)
        {
            CurrentSign = +1;
        }
        current.localScale += (CurrentSign * new Vector3(0.01f, 0.01f)) * Step / 20;
    }
    /// <summary>
    /// Resets the GUI item.
    /// </summary>
    /// <param name='x'>
    /// x index.
    /// </param>
    /// <param name='y'>
    /// y index.
    /// </param>
    private void ResetGuiItem(int x, int y)
    {
        // Sets all three axes to 1, which is also the lower bound of the pulse.
        GuiObjectsMatrix[y][x].transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Sorts the items by position.
    /// </summary>
    /// <param name='GuiObjects'>
    /// Gui objects.
    /// </param>
    private void SortByPosition(GameObject[] GuiObjects)
    {
        // Bubble sort that puts higher items first, with items whose y values lie within
        // GuiError.y ordered left to right. With GuiError = (5, 5), a at (10, 100) and b at (0,
        // 102) swap, because b is not clearly lower and a is more than 5 to the right of b.
        for (int i = 0; i < GuiObjects.Length; i++)
        {
            for (int j = 0; j < GuiObjects.Length - 1; j++)
            {
                Vector3 v = GuiObjects[j].GetComponent<Transform>().position;
                Vector3 v2 = GuiObjects[j + 1].GetComponent<Transform>().position;
                if (v.y < v2.y - GuiError.y || (v.y < v2.y + GuiError.y && v.x > v2.x + GuiError.x))
                {
                    GameObject buff = GuiObjects[j];
                    GuiObjects[j] = GuiObjects[j + 1];
                    GuiObjects[j + 1] = buff;
                }
            }
        }
    }

    /// <summary>
    /// Looks only at direct children of parent, not deeper descendants, and returns null when
    /// parent is null.
    /// </summary>
    private GameObject[] FindChildsByTag(string tag, GameObject parent)
    {
        if (parent != null)
        {
            List<GameObject> returnedArr = new List<GameObject>();
            foreach (Transform child in parent.transform)
            {
                if (child.tag == GuiTag)
                {
                    returnedArr.Add(child.gameObject);
                }
            }
            return returnedArr.ToArray();
        }
        return null;
    }

    /// <summary>
    /// Jagged grid stored as a list of rows; the rows can have different lengths.
    /// </summary>
    private class AMatrix<T>
    {
        private List<List<T>> matrix;

        public AMatrix()
        {
            matrix = new List<List<T>>();
        }

        /// <summary>
        /// Adds the row.
        /// </summary>
        public void AddRow()
        {
            matrix.Add(new List<T>());
        }
        /// <summary>
        /// Adds to new row.
        /// </summary>
        /// <param name='value'>
        /// Value.
        /// </param>
        public void AddToNewRow(T value)
        {
            AddRow();
            matrix[matrix.Count - 1].Add(value);
        }

        /// <summary>
        /// Gets the count of rows.
        /// </summary>
        /// <value>
        /// The count of rows.
        /// </value>
        public int RowsCount
        {
            get
            {
                return matrix.Count;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Returns the row list itself, so Init adds items through this indexer.
        /// </summary>
        public List<T> this[int index]
        {
            get
            {
                return matrix[index];
            }
        }
    }
}
