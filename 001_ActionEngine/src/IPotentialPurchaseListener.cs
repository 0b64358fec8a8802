/*
 * Decides the PurchaseProcessingResult for a potential purchase's event arguments.
 */
using UnityEngine.Purchasing;

public interface IPotentialPurchaseListener
{
    PurchaseProcessingResult ProcessPotentialPurchase(PurchaseEventArgs e);
}
