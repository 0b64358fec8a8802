/// <summary>
/// Shop popup part that is initialized with its ShopPopup and later unloaded.
/// </summary>
public interface IShopPopupComponent
{
    void Initialize(ShopPopup popup);

    void Unload();
}
