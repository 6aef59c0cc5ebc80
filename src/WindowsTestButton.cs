using System;
using UnityEngine;

/// <summary>
/// A WindowsTester button: shows a window type's name; a click raises OnButtonPressed with the type.
/// </summary>
public class WindowsTestButton : MonoBehaviour
{
    public event Action<WindowType> OnButtonPressed;

    [SerializeField] private tk2dUIItem _button;
    [SerializeField] private TextMeshController _nameTextMesh;

    private WindowType _type;

    public void Initalize(WindowType type, string name)
    {
        _type = type;
        _nameTextMesh.Text = name;
        _nameTextMesh.Commit();
    }

    private void OnEnable()
    {
        _button.OnClickUIItem += Button_OnClickUIItem;
    }

    private void OnDisable()
    {
        _button.OnClickUIItem -= Button_OnClickUIItem;
    }

    private void Button_OnClickUIItem(tk2dUIItem obj)
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed(_type);
        }
    }
}
