using System.Collections;
using UnityEngine;

/// <summary>
/// A podium column of the champion mini top: Initialize fills it and hides it; StartAnimation
/// shows it rising RiseHeight units into its place over RiseTime seconds.
/// </summary>
public class ChampionColumn : BaseMiniTopItem
{
    [SerializeField] private TextMeshController _nameTextMesh;
    [SerializeField] private GameObject _column;
    [SerializeField] private float RiseHeight = 100f;
    [SerializeField] private float RiseTime = 0.5f;

    public override void Initialize(MiniTopPersonData person)
    {
        base.Initialize(person);
        _nameTextMesh.Text = person.Name;
        _nameTextMesh.Commit();
        _scoreTextMesh.Text = person.Score.ToString();
        _scoreTextMesh.Commit();
        _personId = person.Id;
        _column.SetActive(false);
    }

    public void StartAnimation()
    {
        _column.SetActive(true);
        StartCoroutine(Rise());
    }

    private IEnumerator Rise()
    {
        Transform columnTransform = _column.transform;
        Vector3 place = columnTransform.localPosition;
        for (float part = 0f; part < 1f; part += Time.deltaTime / RiseTime)
        {
            columnTransform.localPosition = place - new Vector3(0f, RiseHeight * (1f - part), 0f);
            yield return null;
        }
        columnTransform.localPosition = place;
    }
}
