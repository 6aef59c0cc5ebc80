/*
 * Each time the object is enabled, it shows the next text from a shuffled list of localized
 * elements, wrapping around at the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeasonChangeSpinnerText : MonoBehaviour {
	[SerializeField]
	private List<LangElement> _avaliableItems;
	[SerializeField]
	private TextMeshController _textMeshController;
	private List<LangElement> randomizedList;
	private int _showIndex = 0;

	void OnEnable () {
		// The shuffle picks at random without replacement and is built once on the first enable,
		// so later enables reuse that order; an empty list shows nothing.
		if(randomizedList == null) {
			randomizedList = new List<LangElement>();
			List<LangElement> copyList = new List<LangElement>(_avaliableItems);
			while(copyList.Count > 0) {
				int index = Random.Range(0, copyList.Count);
				randomizedList.Add(copyList[index]);
				copyList.RemoveAt(index);
			}
		}
		if(randomizedList.Count > 0) {
			_textMeshController.Text = LangManager.GetText(randomizedList[_showIndex]);
			_textMeshController.Commit();
			_showIndex ++;
			if(_showIndex >= randomizedList.Count) {
				_showIndex = 0;
			}
		}
	}
}
