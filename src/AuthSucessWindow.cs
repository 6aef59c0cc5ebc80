/*
 * A confirmation window after social sign-in that moves the message and shows a reward icon only
 * for a first-time login. Its main button reuses the base close handler.
 */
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

    public void Init(bool firstTimeLogin)
    {
        // Index 1 is used for a first login and index 0 otherwise, so the serialized array needs
        // at least two positions.
        if (firstTimeLogin)
            Message.localPosition = _mainMessagePosition[1];
        else
            Message.localPosition = _mainMessagePosition[0];

        _rewardIcon.SetActive(firstTimeLogin);

        foreach (GameObject windowText in windowTexts)
        {
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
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
