// Stand-in for Prime31's Windows Phone store plug-in: not Prime31 nor the Windows Phone Store; it answers unpaid (a purchase is cancelled, no licence is active) unless a test sets AnswerPaid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Prime31.WinPhoneStore
{
	public class ProductLicense
	{
		public string productId;
		public bool isActive;
	}

	public static class Store
	{
		// Stand-in only: set by a test's own call, never by the game or the host; then purchases are paid and every licence is active.
		public static bool AnswerPaid;

		// The product ids of a loaded testing listing; null until one is loaded.
		static HashSet<string> listed;

		public static void loadTestingLicenseXml(string xml) { listed = new HashSet<string>(XDocument.Parse(xml).Descendants("ProductId").Select(e => e.Value)); }

		// The completion gets the receipt, or the error, a frame later.
		public static void requestProductPurchase(string productId, Action<string, Exception> completionHandler)
		{
			Exception error = null;
			if (listed != null && !listed.Contains(productId))
				error = new ArgumentException("No product listing for " + productId);
			else if (!AnswerPaid)
				error = new OperationCanceledException("The purchase of " + productId + " was cancelled");
			var receipt = error != null ? null : new XElement("Receipt", new XElement("ProductReceipt", new XAttribute("ProductId", productId),
				new XAttribute("Id", Guid.NewGuid()), new XAttribute("PurchaseDate", DateTime.UtcNow.ToString("o")))).ToString(SaveOptions.DisableFormatting);
			StandInEvents.Later(() => completionHandler(receipt, error));
		}

		public static ProductLicense getProductLicense(string productId) { return new ProductLicense { productId = productId, isActive = AnswerPaid }; }
	}
}
