using UnityEngine;

/// <summary>
/// One day of the everyday gift: the label reads "Today" on the gift's day and "Day N" (N one-based)
/// on the others, and the Today mark shows on the gift's day only.
/// </summary>
public class EveryDayGiftNode : MonoBehaviour
{
    [SerializeField] private TextMeshController _dayTextMesh;
    [SerializeField] private GameObject _todayMark;

    public void Initalize(int day, bool isToday)
    {
        _dayTextMesh.Text = isToday ? LangManager.GetText(LangElement.daily_reward_today) : string.Format(LangManager.GetText(LangElement.daily_reward_day), day + 1);
        _dayTextMesh.Commit();
        _todayMark.SetActive(isToday);
    }
}
