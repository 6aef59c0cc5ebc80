/*
 * Shows a pooled number of up to five digit sprites that rises and fades over one second, then
 * returns itself to the pool. StartAnimation activates the object, lays out the digits and records
 * the start position. Update then samples AlphaChange and PosChange by elapsed time. OnEffectEnded
 * restores full alpha and hands the object to the controller, which calls Deactivate.
 */
using UnityEngine;

public class TaskParticlePoints : MonoBehaviour {
    private const float SPEED = 1f;
    public tk2dSprite[] Numbers;
    public Transform NumbersParent;
    public AnimationCurve AlphaChange;
    public AnimationCurve PosChange;

    private float _timer;
    private bool _isAnimated;
    private Vector3 _defaultPos;
    private TaskParticlesController _controller;
    private Transform _transform;
    private Color _mColor;

    public void Init(TaskParticlesController controller, Transform poolParent, float scale) {
        this._controller = controller;
        this._transform = base.transform;
        this._transform.parent = poolParent;
        this._transform.localPosition = Vector3.zero;
        base.gameObject.SetActive(false);
    }

    public void StartAnimation(int points, Vector3 position, TaskPointsType type) {
        // The layout starts from a fixed base on every call, so offsets from a previous use do not
        // add up.
        this.NumbersParent.localPosition = new Vector3(-24f, 0f, 0f);
        base.gameObject.SetActive(true);
        this._transform.localPosition = position;
        // The cap keeps the text to at most five characters, one for each Numbers slot.
        if (points > 99999) {
            points = 99999;
        }
        float xOffset = 0f;
        float yOffset = 4f;
        var values = points.ToString().ToCharArray();
        if (type == TaskPointsType.Back) {
            yOffset = 32f;
        }
        // Each missing digit hides its slot and shifts the group right by 8. For example, 120
        // fills three slots and hides two, which puts the parent at (-24 + 16, 4) = (-8, 4), or at
        // (-8, 32) for Back.
        for (int i = 0; i < 5; i++) {
            if (values.Length > i) {
                this.Numbers[i].gameObject.SetActive(true);
                this.CheckValue(i, values[i]);
            } else {
                xOffset += 8f;
                this.Numbers[i].gameObject.SetActive(false);
            }
        }
        this.ChooseColor(type);
        this.ChangeNumberColors(this._mColor);
        this.NumbersParent.localPosition += new Vector3(xOffset, yOffset, 0f);
        this._isAnimated = true;
        this._defaultPos = this.NumbersParent.localPosition;
    }

    private void ChooseColor(TaskPointsType type) {
        switch (type) {
            default:
                this._mColor = Color.white;
                break;
        }
    }

    private void CheckValue(int spriteIndex, char value) {
        // The character itself is used as the sprite name.
        this.Numbers[spriteIndex].SetSprite(new string(new char[] { value }));
    }

    private void Update() {
        if (this._isAnimated) {
            if (this._timer < 1f) {
                this._timer += Time.deltaTime * SPEED;
                var alpha = this.AlphaChange.Evaluate(this._timer);
                // Alpha follows the curve, while the RGB of the first digit is kept, so the color
                // set in StartAnimation carries through.
                Color newColor = new Color(this.Numbers[0].color.r, this.Numbers[0].color.g, this.Numbers[0].color.b, alpha);
                this.ChangeNumberColors(newColor);
                var offset = this.PosChange.Evaluate(this._timer);
                this.NumbersParent.localPosition = this._defaultPos + new Vector3(0, offset);
            } else {
                // _isAnimated stays true. Update stops once Deactivate disables the object,
                // because Unity does not call Update on inactive objects.
                this._timer = 0f;
                this.OnEffectEnded();
            }
        }
    }

    private void ChangeNumberColors(Color color) {
        for (int i = 0; i < this.Numbers.Length; i++) {
            this.Numbers[i].color = color;
        }
    }

    public void OnEffectEnded() {
        this.NumbersParent.localPosition = Vector3.zero;
        Color newColor = new Color(this.Numbers[0].color.r, this.Numbers[0].color.g, this.Numbers[0].color.b, 1f);
        this.ChangeNumberColors(newColor);
        this._controller.OnParticleMoveEnded(this);
    }

    public void Deactivate() {
        base.gameObject.SetActive(false);
        this._transform.localPosition = Vector3.zero;
    }
}
