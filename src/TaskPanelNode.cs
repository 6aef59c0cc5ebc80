/*
 * Represents one task slot. Init activates it, sets the icon and count, caches its position and
 * hides the check mark. RefreshText shows the check mark when the count reaches zero.
 */
using UnityEngine;


public class TaskPanelNode : MonoBehaviour {

    [SerializeField]
    private tk2dSprite taskIcon;
    [SerializeField]
    private TextMesh taskText;

    private Vector3 _pos;

    [SerializeField]
    private GameObject _check;

    public void Init(TaskType type, int value)
    {
        gameObject.SetActive(true);
        taskIcon.SetSprite(TaskParticle.GetSpriteName(type));
        RefreshText(value);
        // The position is cached, so after the node moves GetPos returns the old value until
        // RefreshPos runs.
        _pos = transform.position;
        _check.SetActive(false);
    }

    public void RefreshPos() {
        _pos = transform.position;
    }

    public Vector3 GetPos() {
        return _pos;
    }

    public void RefreshText(int value)
    {
        if (value == 0)
        {
            // If the node itself is inactive, activeInHierarchy is false, so SetActive(true) still
            // runs.
            if (!_check.activeInHierarchy) {
                _check.SetActive(true);
            }
        } else {
            _check.SetActive(false);
        }
        taskText.text = value.ToString();
    }

    public void Deactivate() {
        gameObject.SetActive(false);
    }
}
