// Stand-in for Prime31's Windows Store plug-ins (MetroStore, MetroEssentials): not Prime31 nor the Windows Store; the store answers unpaid (no active licence, a purchase changes nothing) unless a test sets AnswerPaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Prime31;
using UnityEngine;

namespace MetroStore
{
	public class ProductLicense
	{
		public string productId;
		public bool isActive;
	}

	public class ListingInformation
	{
		public string formattedPrice;
		public string description;
		public Dictionary<string, string> productListings = new Dictionary<string, string>();
	}

	public static class Store
	{
		// Stand-in only: set by a test's own call, never by the game or the host; then every licence is active and a purchase changes it.
		public static bool AnswerPaid;

		public static event Action licenseChangedEvent;

		// The licence changes (licenseChangedEvent, a frame later) only when the purchase is paid.
		public static void requestProductPurchase(string productId)
		{
			if (AnswerPaid)
				StandInEvents.Later(() => licenseChangedEvent.fire());
			else
				Debug.Log("MetroStore: the purchase of " + productId + " was cancelled");
		}

		public static ProductLicense getProductLicense(string productId) { return new ProductLicense { productId = productId, isActive = AnswerPaid }; }

		// Reads a store simulator's listing file (ListingInformation/App and Product elements, each with MarketData) from Application.dataPath.
		public static void loadTestingLicenseXmlFile(string fileName, Action<ListingInformation> completionHandler)
		{
			var listing = XDocument.Load(Path.Combine(Application.dataPath, fileName)).Descendants("ListingInformation").First();
			var info = new ListingInformation { formattedPrice = price(listing.Element("App")), description = (string)listing.Descendants("Description").FirstOrDefault() };
			foreach (var product in listing.Elements("Product"))
				info.productListings[(string)product.Attribute("ProductId")] = price(product);
			StandInEvents.Later(() => completionHandler(info));
		}

		static string price(XElement item)
		{
			var market = item == null ? null : item.Element("MarketData");
			return market == null ? string.Empty : (string)market.Element("CurrencySymbol") + (string)market.Element("Price");
		}
	}
}

namespace MetroEssentials
{
	// There is no settings charm and no snapped view on this machine: registrations have nothing to attach to.
	public static class SettingsPane
	{
		public static void registerSettingsCommand(string label, Action handler) {}
	}

	public static class Snap
	{
		public static void registerForSnapChanges(Action<bool> handler) {}
	}
}
