/*
 * Shows a tutorial's steps one at a time. ShowNextStep hides the previous step, shows the next one
 * with its localized tip and returns its hint cells. After the last step it deactivates this
 * object and reports the end. _currentStep counts the steps shown, so index _currentStep-1 is the
 * visible one.
 */
using System.Collections.Generic;
using UnityEngine;

public class FieldTutorial : MonoBehaviour
{
    public TutorialStepObject[] Steps;

    private int _currentStep;

    public LangElement PostMessage = LangElement.tutorial_end;

    /// <summary>
    /// Scales every step except bonus-select steps in x and y only.
    /// </summary>
    public void SetScale(float scale)
    {
        foreach (var step in Steps)
        {
            if (!step.IsBonusSelect)
            {
                step.Root.transform.localScale = new Vector3(scale, scale, 1);
            }
        }
    }

    public ShowTutorialResult ShowNextStep()
    {
        var result = new ShowTutorialResult();

        if (_currentStep < Steps.Length)
        {
            if (_currentStep > 0)
            {
                Steps[_currentStep - 1].Root.SetActive(false);
            }

            Steps[_currentStep].Root.SetActive(true);
            Steps[_currentStep].TextMesh.Text = LangManager.GetText(Steps[_currentStep].Tip);
            Steps[_currentStep].TextMesh.Commit();
            result.HintCoords = Steps[_currentStep].HintCoords;
            _currentStep++;
            result.TutorialEnds = false;
        }
        else
        {
            gameObject.SetActive(false);
            result.TutorialEnds = true;   
        }

        return result;
    }

    /// <summary>
    /// Hides the visible step without advancing, so the next ShowNextStep call shows the following
    /// step.
    /// </summary>
    public void HideCurrentStep()
    {
        if (_currentStep > 0)
        {
            Steps[_currentStep-1].Root.SetActive(false);                
        }           
    }
}

public class ShowTutorialResult
{
    public bool TutorialEnds;
    public List<ItemCoords> HintCoords;
}

[System.Serializable]
public class TutorialStepObject
{
    public GameObject Root;
    public TextMeshController TextMesh;
    public LangElement Tip;
    public List<ItemCoords> HintCoords;
    public bool IsBonusSelect;
}
