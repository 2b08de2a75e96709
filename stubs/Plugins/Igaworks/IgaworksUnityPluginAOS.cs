// Stand-in for the Igaworks adbrix Android plug-in (IgaworksUnityAOS.IgaworksUnityPluginAOS): analytics calls
// write what they are given to the log.
using UnityEngine;

namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		static void Log(string what)
		{
			Debug.Log("Igaworks stand-in: " + what);
		}

		public static void InitPlugin() { Log("InitPlugin"); }

		public static class Common
		{
			public static void startSession() { Log("startSession"); }
			public static void endSession() { Log("endSession"); }
		}

		public static class Adbrix
		{
			public static void firstTimeExperience(string name) { Log("firstTimeExperience " + name); }
			public static void firstTimeExperience(string name, string param) { Log("firstTimeExperience " + name + " " + param); }
			public static void retention(string name) { Log("retention " + name); }
			public static void retention(string name, string param) { Log("retention " + name + " " + param); }
			public static void buy(string name) { Log("buy " + name); }
			public static void buy(string name, string param) { Log("buy " + name + " " + param); }

			public static void purchase(string productId, double price, string currency, string paymentMethod)
			{
				Log("purchase " + productId + " " + price + " " + currency + " " + paymentMethod);
			}

			public class IgawCommerceProductCategoryModel
			{
				readonly string[] categories;

				IgawCommerceProductCategoryModel(string[] categories) { this.categories = categories; }

				public static IgawCommerceProductCategoryModel create(string c1, string c2, string c3, string c4, string c5)
				{
					return new IgawCommerceProductCategoryModel(new[] { c1, c2, c3, c4, c5 });
				}

				public override string ToString() { return string.Join("/", categories); }
			}

			public static class Commerce
			{
				public static void deeplinkOpen(string url) { Log("Commerce.deeplinkOpen " + url); }
				public static void login(string userId) { Log("Commerce.login " + userId); }
				public static void categoryView(IgawCommerceProductCategoryModel category) { Log("Commerce.categoryView " + category); }
			}
		}
	}
}
