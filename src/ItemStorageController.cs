/*
 * Drives a paged collection screen in which each page fills the serialized shelves with
 * consecutive seasons, and the arrow buttons move between pages 0 and MAX_PAGE. Unity runs
 * OnEnable before Start, so FindSeasonPage first moves to the last opened season's page, and Start
 * then refreshes that page and sends two analytics events. Every page change updates _screenIndex,
 * then CalculateButtonVisibility, then EnableIcons.
 */
using UnityEngine;

public class ItemStorageController : MonoBehaviour {

    /// <summary>
    /// Highest zero-based page index, so there are eight pages counting page 0.
    /// </summary>
    private const int MAX_PAGE = 7;
    public tk2dUIItem ExitButton;
    public tk2dUIItem RightButton;
    public tk2dUIItem LeftButton;
	[SerializeField] private tk2dSprite mainBackgroundSprite;
	[SerializeField] private StorageShelf[] _shelfs;

    public Transform WindowPoint;

	private Transform _transform;
	private int _screenIndex;

    public GameObject[] windowTexts;

    void Start() {
        AppController.GetInstance().WindowsController.SetWindowPoint(WindowPoint.position);
		_transform = this.transform;

        CalculateButtonVisibility();
		EnableIcons();

        SendViewData();


        foreach (GameObject text in windowTexts) {
            text.GetComponent<TextMeshController>().ChangeFontOfText();
        }
        SendOpenCollectionData();
	}

    private void SendViewData() {
        AnalyticsSender analyticSender = AppController.GetAnalyticsSender();


        AnalyticsEvent analyticEvent = new AnalyticsEvent();
        analyticEvent.event_id = "7.11";
        analyticEvent.event_category = "screen view";
        analyticEvent.event_name = "achievements";
        analyticEvent.screen = "achievements list";

        analyticSender.SendEvent(analyticEvent);
    }

	private void EnableIcons() {
		for (int i = 0; i < _shelfs.Length; i++) {
            // Shelf groups advance by three per page, and each shelf starts at season group * 4;
            // for example, page 2 and shelf 1 give group 7, whose first item is zero-based season
            // 28.
            _shelfs[i].Initalize(_screenIndex * 3 + i);
		}
	}

	void OnEnable() {
		// OnDisable removes these handlers, so re-enabling the object does not subscribe them
		// twice.
		ExitButton.OnClickUIItem += OnExitButtonPressed;
        LeftButton.OnClickUIItem += OnLeftButtonPressed;
        RightButton.OnClickUIItem += OnRightButtonPressed;


        FindSeasonPage();
	}


	void OnDisable() {
        ExitButton.OnClickUIItem -= OnExitButtonPressed;
        LeftButton.OnClickUIItem -= OnLeftButtonPressed;
        RightButton.OnClickUIItem -= OnRightButtonPressed;
	}

    /// <summary>
    /// Steps toward the page holding openedSeason (one-based), at twelve seasons per page and capped at
    /// MAX_PAGE. For example, openedSeason 30 gives index 2, which is page 2.
    /// </summary>
    private void FindSeasonPage() {
        int index = (UserDataHolder.openedSeason - 1) / 12;
        if (index > 0) {
            // Stepping up from page 0 keeps the result within MAX_PAGE even when openedSeason lies
            // past the last page.
            _screenIndex = 0;
            for (int i = 0; i < index; i++) {
                if (_screenIndex < MAX_PAGE) {
                    _screenIndex++;
                }
                CalculateButtonVisibility();
                EnableIcons();
            }
        }
    }

    private void OnExitButtonPressed(tk2dUIItem obj) {
        AppController.GetInstance().LoadSceneAsync("map");
    }

    private void OnRightButtonPressed(tk2dUIItem obj) {
        // At the last page the index stays put, but the buttons and shelves are still refreshed.
        if (_screenIndex < MAX_PAGE)
            _screenIndex++;
        CalculateButtonVisibility();
		EnableIcons();
    }

    private void OnLeftButtonPressed(tk2dUIItem obj) {
        if (_screenIndex > 0)
            _screenIndex--;
        CalculateButtonVisibility();
        EnableIcons();
    }

    private void CalculateButtonVisibility() {
        // Each arrow is hidden at its end of the range, so no page outside 0 to MAX_PAGE can be
        // requested.
        if (_screenIndex == 0) {
            LeftButton.gameObject.SetActive(false);
        } else {
            LeftButton.gameObject.SetActive(true);
        }

        if (_screenIndex == MAX_PAGE) {
            RightButton.gameObject.SetActive(false);
        } else {
            RightButton.gameObject.SetActive(true);
        }
    }


    void SendOpenCollectionData() {
        AnalyticsSender analyticSender = AppController.GetAnalyticsSender();


        AnalyticsEvent analyticEvent = new AnalyticsEvent();
        analyticEvent.event_id = "7.8";
        analyticEvent.event_name = "achievments";
        analyticEvent.event_category = "screen view";

        // A season counts as passed by the same level-19 check that StorageItem uses to show it as
        // filled.
        int passedSeasons = 0;
        for (int i = 0; i < Constants.MAX_SEASON_COUNT; i++) {
            if (UserDataHolder.IsLevelPassed(i, 19)) {
                passedSeasons++;
            }
        }
        analyticEvent.event_value = passedSeasons;
        analyticEvent.screen = "achievements list";

        analyticSender.SendEvent(analyticEvent);
    }
}
