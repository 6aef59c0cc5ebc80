/*
 * Shows a points bar with three thresholds from Init: bronze, silver and gold. RefreshProgressBar
 * sets the text and the clip width, and turns on each star whose threshold is strictly below the
 * points. Init must run first.
 */
using UnityEngine;

public class ProgressBarController : MonoBehaviour
{
    private const string ANIMATION_KEY = "active";

    [SerializeField] private tk2dClippedSprite barSprite;
    [SerializeField] private TextMesh pointsText;
    [SerializeField] private GameObject[] EnabledStars;

    private float[] _pointsTask;

    public void Init(TaskData task)
    {
        _pointsTask = new float[] { task.Terms.Bronze, task.Terms.Silver, task.Terms.Gold };
    }

    public void RefreshProgressBar(int points)
    {
        pointsText.text = points.ToString();
        barSprite.ClipRect = new Rect(0f, 0f, CalculateBarLength(points), 1f);

        for (int i = 0; i < EnabledStars.Length; i++)
        {
            // The loop indexes three thresholds, so EnabledStars is expected to have at most three
            // entries.
            EnabledStars[i].SetActive(_pointsTask[i] < points);
        }
    }
    private float CalculateBarLength(int points)
    {
        float result = 0f;
        // The three thresholds map to fixed bar fractions of 0.5, 0.74 and 1.
        float[] lengthArray = { .5f, .74f, 1f };

        // With thresholds 100, 200 and 300 and 150 points, i is 1. The fraction is
        // (150-100)/(200-100) = 0.5, and 0.5*(0.74-0.5)+0.5 gives 0.62.
        if (points < _pointsTask[_pointsTask.Length - 1])
        {
            for (int i = 0; i < lengthArray.Length; i++)
            {
                // A threshold of 0 is skipped. If no threshold matches, the result stays 0.
                if (points <= _pointsTask[i] && _pointsTask[i] > 0f)
                {
                    if (i > 0)
                    {
                        float min = _pointsTask[i - 1];
                        float y1 = lengthArray[i - 1];
                        result = ((points - min) / (_pointsTask[i] - min));
                        result = result * (lengthArray[i] - y1);
                        result = result + y1;
                    }
                    else
                    {
                        // Below the first threshold the bar grows linearly: 50 of 100 points gives
                        // 0.25.
                        result = (points / _pointsTask[i]) * lengthArray[i];
                    }
                    break;
                }
            }
        }
        else
        {
            result = 1f;
        }

        return result;
    }
}
