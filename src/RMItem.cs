/*
 * Shows one purchasable store entry. Setup binds an Item and fills the name label. Once the
 * UnityIAPManager's store controller is initialized, UpdateItemPrice writes the item's localized
 * price to the price label, and Purchase passes the item's pf_item_id to that manager. Two product
 * ids also save their price and name on ShopPopup.sp as the reference bundle, which SetPercentage
 * uses to show how many extra units this item gives for its price. Show and Hide bring the fader
 * to opaque before switching the object, so the switch happens behind the overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Globalization;
using TMPro;

public class RMItem : MonoBehaviour{
	public Item item;
	public string id;
	public TextMeshProUGUI name;
	public TextMeshProUGUI price;
	public RectTransform buyButton;
	public TextMeshProUGUI percentage;
	
	public Image fader;

	/// <summary>
	/// Keeps the item for later price, purchase and percentage lookups; the name label is optional
	/// and skipped when unassigned.
	/// </summary>
	public void Setup(Item i){
		item = i;
		
		if (name != null){
			name.text = i.name;
		}
		

	}

	public void Purchase(){
		print ("purchase RMItem called");
		
		UnityIAPManager.unityiap_manager.OnPurchaseClicked(item.pf_item_id);

	}


	public void UpdateItemPrice()
	{
		 if (UnityIAPManager.unityiap_manager.IsInitialized()){
			 		string bundleToExclude = "cb000";
			 	// Items with either id become the reference bundle on ShopPopup.sp. While its
			 	// lowestBundlePrice is zero, SetPercentage leaves every percentage label
			 	// untouched.
			 	if (item.pf_item_id == bundleToExclude || item.pf_item_id == "gb000")
			 	{
			 		ShopPopup.sp.lowestBundlePrice = UnityIAPManager.unityiap_manager.controller.products.WithID(item.pf_item_id).metadata.localizedPrice;
			 		ShopPopup.sp.lowestBundleCurrencyAm = item.name;
			 	}
			 	
			 	decimal localizedPrice = new decimal(0);
			 	localizedPrice = UnityIAPManager.unityiap_manager.controller.products.WithID(item.pf_item_id).metadata.localizedPrice;
			 	price.text = UnityIAPManager.unityiap_manager.controller.products.WithID(item.pf_item_id).metadata.localizedPriceString;
			 	
			 	// Any exception from SetPercentage, such as an item name that doesn't parse as a
			 	// number, is logged and leaves the label as it was.
			 	if (percentage != null){
					try{
						SetPercentage(localizedPrice);	
					} catch (Exception e){
							print(e.Message);
							print(e.StackTrace);
					}
				}
		 }
		 else
		 {
			print("set price");
			print(item.pf_item_id);
			// Before the store initializes, the price shows as a placeholder.
			price.text = "--";
		 }
		
	}

	/// <summary>
	/// SingleItem entries keep their name. Others store the count as the raw name, which
	/// SetPercentage parses back, and show it with digit grouping, e.g. 25000 as 25,000 under a
	/// culture that groups with commas.
	/// </summary>
	public void UpdateItemName(int n){
		if (item is SingleItem)
			return;
		item.name = n.ToString();
		name.text = string.Format("{0:n0}", n);
	}

	/// <summary>
	/// Both prices become whole numbers by removing the '.', so only their ratio matters, and the
	/// two names are parsed as unit amounts. A 4.99 item of 30000 against a 5.99 bundle of 25000
	/// gives a multiplier of 499/599 ≈ 0.833 and an equivalent of ≈ 20826. That makes 9174 missing
	/// units, and floor(44.05) shows as +44%.
	/// </summary>
	private void SetPercentage(decimal localPrice){
		//04.99
		string currentPrice = localPrice.ToString().Replace(".", string.Empty); //returns 0499
		//convert to decimal without using . or , and using show invariant culture NumberFormat
		decimal currentPriceCalc = decimal.Parse(currentPrice, CultureInfo.InvariantCulture.NumberFormat);
		if (ShopPopup.sp.lowestBundlePrice != new decimal(0))
		{
			decimal bundlePrice = ShopPopup.sp.lowestBundlePrice;
			string _lowestBundlePrice = bundlePrice.ToString().Replace(".", string.Empty);
			decimal lowestBundlePrice = decimal.Parse(_lowestBundlePrice, CultureInfo.InvariantCulture.NumberFormat); //returns 0599
			string  _lowestBundleCurrencyAm = ShopPopup.sp.lowestBundleCurrencyAm;
			decimal lowestBundleCurrencyAm = decimal.Parse(_lowestBundleCurrencyAm, CultureInfo.InvariantCulture.NumberFormat);
			decimal itemName = decimal.Parse(item.name, CultureInfo.InvariantCulture.NumberFormat);
			
			/* example:
			 * UNI 0599 - 0,99 - 25000 coins
			 * Selected 0499 - 0,5 - 1000 coins
			 * bundlePriceMultiplier = 0499/0599 ~ 0.83389 
			 * Unit equivalentPrice = bundlePriceMultiplier * 25000 = 20847.5
			 * Missing Coins = 1000 - 20847.5 = -19847.5
			 * Percentage of more coins = ((-19847.5) / 20847.5) * 100 = -95.19   
			 */
			decimal bundlePriceMultiplier = currentPriceCalc / lowestBundlePrice;
			decimal equivalentCoins = bundlePriceMultiplier * lowestBundleCurrencyAm; // X price currency
			decimal missingCoins = itemName - equivalentCoins;
			decimal percentageNow = missingCoins / equivalentCoins * 100;
			percentage.text = "+" + Math.Floor(percentageNow) + "%";
		
		}
	}

	public void Show(){
		// Fades the overlay in over 0.05 s, activates the object once that completes, then fades
		// the overlay out again.
		fader.DOFade(1, 0.05f).OnComplete(Show2);
	}

	void Show2(){
		gameObject.SetActive(true);
		fader.DOFade(0, 0.05f);
	}

	/// <summary>
	/// The object is deactivated only after the fade-in completes, so the fader is left opaque.
	/// </summary>
	public void Hide(){
		fader.DOFade(1, 0.05f).OnComplete(() => {
			gameObject.SetActive(false);
		});
	}
	
}
