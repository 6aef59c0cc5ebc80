/*
 * Picks which board tutorial, if any, runs on the given season and level, drives its steps from
 * game events and limits which bonuses can be used. Init matches a table of level numbers, shows
 * the first step and forces its hint cells on the field. Swaps and bonus use hide the current
 * step, and step or bonus events advance it. At the end a closing message shows for two seconds.
 * Tutorials is indexed by the enum value of the current tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FieldTutorialsContoller : MonoBehaviour 
{
    public GameObject TaskZone;
    public Transform TutorialMasksParent;

    public GameObject YourselfGroup;
    public TextMeshController YourselfText;

    public GameObject[] BonusSelectMask;
    public TextMeshController[] BonusSelectText;

    public BonusesController BonusesController;

    private FieldTutorialType _currentTutorial;

    /// <summary>
    /// Built in Init and read again by IsCanUseBonus, so Init must run before any IsCanUseBonus
    /// call.
    /// </summary>
    private TutorialLevelData[] _fieldTutorialData;

    /// <summary>
    /// Indexed by (int)FieldTutorialType, so the element order must follow the enum values.
    /// </summary>
    public FieldTutorial[] Tutorials;
    [SerializeField]
	private FieldController _fc;
    private int _season;
    private int _level;

    /// <summary>
    /// Stays true unless Init finds a tutorial for this level. Every event handler does nothing
    /// while it is true.
    /// </summary>
    private bool _isTutorialComplete = true;

    private int _bonusTutorialType = -1;

    public TutorialInitResult Init(float fieldScale, int season, int level)
    {
        _season = season;
        _level = level;
        _currentTutorial = FieldTutorialType.None;
        var result = new TutorialInitResult();

        // Each entry takes a 1-based level number counted across all seasons. TutorialLevelData
        // splits it into a zero-based season and level.
        _fieldTutorialData = new[]
        {
            new TutorialLevelData(1, FieldTutorialType.ThreeInLine),
            new TutorialLevelData(2, FieldTutorialType.FourInLine),
            new TutorialLevelData(3, FieldTutorialType.Cross),
            new TutorialLevelData(4, FieldTutorialType.FiveInLine),
            new TutorialLevelData(5, FieldTutorialType.BonusSingle),
            new TutorialLevelData(6, FieldTutorialType.BonusLine),
            new TutorialLevelData(9, FieldTutorialType.Down),
            new TutorialLevelData(12, FieldTutorialType.Mixer),
			new TutorialLevelData(21, FieldTutorialType.Back),
            new TutorialLevelData(41, FieldTutorialType.Block),
            new TutorialLevelData(61, FieldTutorialType.UpperLock),
            new TutorialLevelData(81, FieldTutorialType.Back2),
            new TutorialLevelData(101, FieldTutorialType.Spread),
            new TutorialLevelData(161, FieldTutorialType.Explosive),
            new TutorialLevelData(501, FieldTutorialType.Locust),
            new TutorialLevelData(561, FieldTutorialType.TileBreaker),
            new TutorialLevelData(681, FieldTutorialType.Spider),
            new TutorialLevelData(686, FieldTutorialType.Spider2),
            new TutorialLevelData(1001, FieldTutorialType.Mole),
            new TutorialLevelData(1081, FieldTutorialType.Root),
            new TutorialLevelData(1181, FieldTutorialType.Gun),
            new TutorialLevelData(1261, FieldTutorialType.Rock),
            new TutorialLevelData(1421, FieldTutorialType.CabbageButterfly),
            new TutorialLevelData(1681, FieldTutorialType.Snail),
        };

        var borderCrossTutorials = new List<FieldTutorialType>() {FieldTutorialType.Snail};

        // Every entry is checked; if two matched, the later one would be chosen.
        foreach (var item in _fieldTutorialData)
        {
            {
                if (item.IsHaveTutorial(season, level))
                {
                    _currentTutorial = item.GetTutorialType();
                }
            }
        }

        if (_currentTutorial != FieldTutorialType.None)
        {
            
            // The Snail tutorial moves TaskZone to z -40. ReportStepFinished sets z to -1 when a
            // tutorial ends.
            if (borderCrossTutorials.Contains(_currentTutorial))
            {
                TaskZone.transform.localPosition = new Vector3(TaskZone.transform.localPosition.x,
                    TaskZone.transform.localPosition.y, -40);
            }

            _isTutorialComplete = false;
            var res = Tutorials[(int) _currentTutorial].ShowNextStep();

            // Steps are shrunk only on screens narrower than 3:2. For example, a 4:3 screen gives
            // 1.333/1.5, a scale of about 0.889.
            var screenAspect = (float) Screen.width/Screen.height;

            var aspect = 1.5f; 

            if (screenAspect < aspect)
            {
                Tutorials[(int) _currentTutorial].SetScale(screenAspect/aspect);
            }

            if (!res.TutorialEnds)
            {
                // Bonus tutorials switch BonusesController into tutorial mode before the hints are
                // forced.
                if (IsBonusTutorial(_currentTutorial))
                {
                    BonusesController.StartTutorialMode();
                }

                result.Exist = true;

                _fc.ForceHintItems(res.HintCoords);

            }
        }

        return result;
    }

    /// <summary>
    /// Hides the current step after a swap. The next step appears only when ReportStepFinished is
    /// called.
    /// </summary>
    public void ReportSwapEnded()
    {
        if (!_isTutorialComplete)
        {
            Tutorials[(int) _currentTutorial].HideCurrentStep();
        }
    }

    /// <summary>
    /// Advances the tutorial after a finished step. On the last step it shows the tutorial's
    /// closing message for two seconds and marks the tutorial complete. Otherwise it forces the new
    /// step's hint cells.
    /// </summary>
    public void ReportStepFinished()
    {
        if (!_isTutorialComplete)
        {
            var res = Tutorials[(int)_currentTutorial].ShowNextStep();

            if (res.TutorialEnds)
            {
                TaskZone.transform.localPosition = new Vector3(TaskZone.transform.localPosition.x,
                    TaskZone.transform.localPosition.y, -1);
                YourselfGroup.SetActive(true);
                YourselfText.Text = LangManager.GetText(Tutorials[(int) _currentTutorial].PostMessage);
                YourselfText.Commit();
                StartCoroutine(WaitAndHideYourselfGroup());
                _isTutorialComplete = true;
            }
            else
            {
                _fc.ForceHintItems(res.HintCoords);
            }
        }
    }

    private IEnumerator WaitAndHideYourselfGroup()
    {
        yield return new WaitForSeconds(2f);
        YourselfGroup.SetActive(false);
    }

    /// <summary>
    /// Same advance as ReportStepFinished, but only during a BonusSingle, BonusLine or Mixer
    /// tutorial, and TaskZone's depth is left as it is.
    /// </summary>
    public void OnBonusSelected()
    {
        if (!_isTutorialComplete && IsBonusTutorial(_currentTutorial))
        {
            var res = Tutorials[(int)_currentTutorial].ShowNextStep();

            if (res.TutorialEnds)
            {
                YourselfGroup.SetActive(true);
                YourselfText.Text = LangManager.GetText(Tutorials[(int) _currentTutorial].PostMessage);
                YourselfText.Commit();
                StartCoroutine(WaitAndHideYourselfGroup());
                _isTutorialComplete = true;
            }
            else
            {
                _fc.ForceHintItems(res.HintCoords);
            }
        }
    }

    /// <summary>
    /// Same advance as OnBonusSelected, called when a bonus has been used.
    /// </summary>
    public void OnBonusUseEnded()
    {
        if (!_isTutorialComplete && IsBonusTutorial(_currentTutorial))
        {
            var res = Tutorials[(int)_currentTutorial].ShowNextStep();

            if (res.TutorialEnds)
            {
                YourselfGroup.SetActive(true);
                YourselfText.Text = LangManager.GetText(Tutorials[(int) _currentTutorial].PostMessage);
                YourselfText.Commit();
                StartCoroutine(WaitAndHideYourselfGroup());
                _isTutorialComplete = true;
            }
            else
            {
                _fc.ForceHintItems(res.HintCoords);
            }
        }
    }

    public void OnBonusUseStarted()
    {
        if (!_isTutorialComplete)
        {
            Tutorials[(int) _currentTutorial].HideCurrentStep();
        }
    }

    private bool IsBonusTutorial(FieldTutorialType type)
    {
        return type == FieldTutorialType.BonusSingle || type == FieldTutorialType.BonusLine ||
               type == FieldTutorialType.Mixer;
    }

    public bool GetTutorialState()
    {
        return _isTutorialComplete;
    }

    /// <summary>
    /// Only SingleTile, LineVertical and Mixer are limited; any other type returns true. A limited
    /// bonus is allowed from its tutorial's level onward and refused on earlier levels, using the
    /// season and level passed to Init.
    /// </summary>
    public bool IsCanUseBonus(BonusTypes type)
    {
        var bonusTutorialType = FieldTutorialType.None;
        switch (type)
        {
            case BonusTypes.SingleTile:
                bonusTutorialType = FieldTutorialType.BonusSingle;
                break;
            case BonusTypes.LineVertical:
                bonusTutorialType = FieldTutorialType.BonusLine;
                break;
            case BonusTypes.Mixer:
                bonusTutorialType = FieldTutorialType.Mixer;
                break;
        }

        if (bonusTutorialType != FieldTutorialType.None)
        {
            foreach (var item in _fieldTutorialData)
            {
                if (item.GetTutorialType() == bonusTutorialType)
                {
                    if (!item.IsBelowLevel(_season, _level))
                    {
                        return false;
                    }
                    break;
                }
            }
        }

        return true;
    }
}

public class TutorialInitResult
{
    public List<ItemCoords> Coords;
    public bool Exist;
}

public class TutorialLevelData
{
    private int _season;
    private int _level;

    private FieldTutorialType _type;

    /// <summary>
    /// Readable level 1 becomes season 0, level 0.
    /// </summary>
    public TutorialLevelData(int readableLevelNumber, FieldTutorialType type)
    {
        _season = (readableLevelNumber - 1) / Constants.MAX_LEVEL_IN_SEASON;
        _level = (readableLevelNumber - 1) % Constants.MAX_LEVEL_IN_SEASON;
        _type = type;
    }

    public bool IsHaveTutorial(int season, int level)
    {
        if (_season == season && _level == level)
            return true;
        return false;
    }

    /// <summary>
    /// True when this tutorial's level is at or before the given one. An earlier season always
    /// counts; within the same season the level indices are compared with &lt;=.
    /// </summary>
    public bool IsBelowLevel(int season, int level)
    {
        if (_season < season)
            return true;
        if (_season > season)
            return false;
        if (_level <= level)
            return true;

        return false;
    }

    public FieldTutorialType GetTutorialType()
    {
        return _type;
    }
}
