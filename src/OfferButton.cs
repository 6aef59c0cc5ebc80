using UnityEngine;

public class OfferButton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Empty, so calling it has no effect.
    /// </summary>
    public void SetImage()
    {
    }

    public void SetLink()
    {
    }
}
