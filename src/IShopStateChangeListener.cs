/*
 * Listener notified when the shop function or category state changes.
 */
using UnityEngine;

public interface 
IShopStateChangeListener
{ 
	void OnShopFunctionChange(ShopMain.EFunctions toState);
	void OnShopCategoryChange(ShopMain.ECategories toState);
}
