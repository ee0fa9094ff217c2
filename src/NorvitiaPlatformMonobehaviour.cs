/*
 * Base component for the per-platform store objects; every purchase hook is an empty virtual for
 * subclasses to override, and Awake keeps the object across scene loads so state and IAPString
 * persist.
 */
using UnityEngine;

/// <summary>
/// Base platform interface.
/// </summary>
public abstract class NorvitiaPlatformMonobehaviour : MonoBehaviour
{	
	public enum PurchaseState 
	{
		Purchasing,
		Restoring,
		Idle	
	}
	
	public PurchaseState state = PurchaseState.Idle;
	
	public string IAPString = string.Empty;
	
	public void Awake ()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public virtual void EnableIAPEvents()
	{
	}
	
	public virtual void DisableIAPEvents()
	{
	}
	
	public virtual void StartIAPurchase()
	{
	}
	
	public virtual void RestorePurchases()
	{
	}
	
	protected virtual void FinishPurchase()
	{
	}
	
	protected virtual void PurchaseSuccessful(bool restoring)
	{
	}
}
