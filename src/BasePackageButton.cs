using System;
using UnityEngine;

/// <summary>
/// A coin package of the bank: Init shows its coins, its store price (the default price with "$"
/// while the store has none) and its old price; a click raises OnPackageButtonPressed with Type.
/// </summary>
public class BasePackageButton : MonoBehaviour
{
    public event Action<PurchaseType> OnPackageButtonPressed;

    public PurchaseType Type;

    [SerializeField] private tk2dUIItem _button;
    [SerializeField] private TextMeshController _coinsTextMesh;
    [SerializeField] private TextMeshController _priceTextMesh;
    [SerializeField] private TextMeshController _oldPriceTextMesh;

    public virtual void Init()
    {
        PaymentController payment = AppController.GetInstance().PaymentController;
        _coinsTextMesh.Text = UserDataHolder.GetCoinsFromPurchaseType(Type).ToString();
        _coinsTextMesh.Commit();
        _priceTextMesh.Text = payment.GetPriceForPackage(Type);
        _priceTextMesh.Commit();
        _oldPriceTextMesh.Text = payment.GetOldPrice(Type).ToString("0.##") + " " + payment.GetCurrencyForPackage(Type);
        _oldPriceTextMesh.Commit();
    }

    protected virtual void OnEnable()
    {
        _button.OnClickUIItem += Button_OnClickUIItem;
    }

    protected virtual void OnDisable()
    {
        _button.OnClickUIItem -= Button_OnClickUIItem;
    }

    private void Button_OnClickUIItem(tk2dUIItem obj)
    {
        if (OnPackageButtonPressed != null)
        {
            OnPackageButtonPressed(Type);
        }
    }
}
