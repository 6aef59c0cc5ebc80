using UnityEngine;

public class AuthSucessWindow : BaseInfoWindow
{
    public Transform Message;

    [SerializeField]
    private Vector3[] _mainMessagePosition;

    [SerializeField]
    private GameObject _rewardIcon;

    [SerializeField]
    private tk2dUIItem _mainButton;

    public void Init(bool fistTimeLogin)
    {
        // Index 1 is the first-login layout that leaves room for the reward icon; index 0 is used
        // otherwise.
        if (fistTimeLogin)
            Message.localPosition = _mainMessagePosition[1];
        else
            Message.localPosition = _mainMessagePosition[0];

        _rewardIcon.SetActive(fistTimeLogin);

        foreach (GameObject text in windowTexts)
        {
            text.GetComponent<TextMeshController>().ChangeFontOfText();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _mainButton.OnClickUIItem += OnButtonClosePressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _mainButton.OnClickUIItem -= OnButtonClosePressed;
    }
}
