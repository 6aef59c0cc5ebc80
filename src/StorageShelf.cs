/*
 * Gives its items consecutive seasons starting at group * 4, so group 2 begins at season 8.
 */
using UnityEngine;

public class StorageShelf : MonoBehaviour {
    [SerializeField]private StorageItem[] _items;

    public void Initalize(int group) {
        int elementIndex = group * 4;

        for (int i = 0; i < _items.Length; i++) {
            _items[i].Initalize(elementIndex);
            elementIndex++;
        }
    }
}
