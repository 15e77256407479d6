/*
 * Describes purchasable bank offers and keeps purchase records in PlayerPrefs. A virtualGood is
 * built from fixed values or from a network JSON object, and its public tag is the stored tag with
 * the bundle identifier appended. BankAssets merges network offer lists into BankBundles.list by
 * tag and lists all tags for store queries. It also records order IDs and bought SKUs as
 * space-joined strings.
 */
using System;
using Mimenia.SDK.Items;
using Prime31;
using System.Collections.Generic;
using Mimenia.SDK.IAP;
using UnityEngine;

namespace Mimenia.SDK.IAP {
    [Serializable]
    public class virtualGood {
        /// <summary>
        /// A stored tag "coins1" with identifier "app" gives "coins1.app".
        /// </summary>
        public string tag {
            get {
                return _tag + "." + CurrentBundle.identifier;
            }
        }

        [UnityEngine.SerializeField]
        string _tag;

        public string page, price, exPrice;
        [Id(typeof(ItemDatabase))]
        public int id;
        public int amount;
        public bankPromoIcons showBanner;
        public int bonusInside;



        /// <summary>
        /// Maps the promo type to a sticker sprite name; any other value gives an empty string.
        /// </summary>
        public string icon {
            get {
                switch (showBanner) {
                    
                case bankPromoIcons.BEST:
                    return "stiker_best";
                    
                case bankPromoIcons.HIT:
                    return "stiker_hit";
                    
                case bankPromoIcons.HOT:
                    return "stiker_hot";
                    
                case bankPromoIcons.NEW:
                    return "stiker_new";
                default:
                    return  string.Empty;
                }
            }
        }

        public virtualGood(string pageName, string tagName, string pPrice, int pItem, int pAmount,
            bankPromoIcons pShowBanner = bankPromoIcons.NONE, string priceEx = "0.00") {
            page = pageName;
            price = pPrice;
            showBanner = pShowBanner;
            _tag = tagName;
            id = pItem;
            amount = pAmount;
            exPrice = priceEx;
        }

        public virtualGood(string pPageName, JsonObject data) {
            update(pPageName, data);
        }

        /// <summary>
        /// Changes only the page, tag and prices; id, amount and showBanner keep their values. A
        /// missing tag becomes empty, a missing price "99.99" and a missing exprice "0.00".
        /// </summary>
        public void update(string pPageName, JsonObject data) {
            page = pPageName;


            if (data.ContainsKey("tag")) {
                _tag = data["tag"].ToString();
            }
            else {
                Debug.LogError("empty tag in network offer");
                _tag = string.Empty;
            }

            if (data.ContainsKey("price")) {
                price = data["price"].ToString();
            }
            else {
                Debug.LogError("empty price in network offer");
                price = "99.99";
            }

            if (data.ContainsKey("exprice")) {
                exPrice = data["exprice"].ToString();
            }
            else
                exPrice = "0.00";

            if (data.ContainsKey("bonus")) {
                List<object> bonuses = (List<object>)data["bonus"];
                for (int i = 0; i < bonuses.Count; i++) {
                    Debug.LogError("error in net bonus of bundle " + tag);
                }
            }
        }
    }

    public static class BankAssets {
        /// <summary>
        /// pData must be a list of JsonObject, or the casts throw; items without a tag are skipped.
        /// </summary>
        public static void checkNetBundle(string pPageName, object pData) {
            List<object> list = (List<object>)pData;

            virtualGood bnd;
            foreach (JsonObject item in list) {

                if (item.ContainsKey("tag")) {
                    // getBundle compares against the suffixed tag, so an existing offer matches
                    // only when the network tag already ends with "." and the bundle identifier.
                    bnd = getBundle(item["tag"].ToString());

                    if (bnd == null) {
                        BankBundles.list.Add(new virtualGood(pPageName, item));
                    }
                    else {
                        bnd.update(pPageName, item);
                    }

                }
            }
        }

        /// <summary>
        /// Returns the first offer whose full tag matches, or null.
        /// </summary>
        public static virtualGood getBundle(string pTag) {
            foreach (var offer in BankBundles.list) {
                if (offer != null && offer.tag == pTag) {
                    return offer;
                }
            }

            return null;
        }

        /// <summary>
        /// Gives the tags in list order, the same as AssetsList but as an array.
        /// </summary>
        public static string[] assets() {
            string[] res = new string[BankBundles.list.Count];

            var i = 0;

            foreach (virtualGood good in BankBundles.list) {
                res[i++] = good.tag;
            }

            return res;
        }

        public static List<string> AssetsList() {
            List<string> res = new List<string>();

            foreach (virtualGood good in BankBundles.list) {
                res.Add(good.tag);
            }

            return res;
        }

        /// <summary>
        /// IDs are stored between spaces, so " 12 " does not match inside " 123 ".
        /// </summary>
        public static bool haveOrder(string pID) {
            string orders = string.Empty;
            if (PlayerPrefs.HasKey("orders")) {
                orders = PlayerPrefs.GetString("orders");
            }

            return orders.Contains(" " + pID + " ");
        }

        public static void addOrder(string pID) {
            string orders = string.Empty;
            if (PlayerPrefs.HasKey("orders")) {
                orders = PlayerPrefs.GetString("orders");
            }

            // An ID already present is not added again; after adding "12" and then "34" the string
            // is " 12  34 ".
            if (!orders.Contains(" " + pID + " ")) {
                orders = orders + " " + pID + " ";
                PlayerPrefs.SetString("orders", orders);
            }
        }

        public static string Buyed() {
            if (PlayerPrefs.HasKey("byed")) {
                return PlayerPrefs.GetString("byed");
            }

            return string.Empty;
        }

        /// <summary>
        /// Appends with one space and no duplicate check; "a" then "b" gives "a b".
        /// </summary>
        public static void addBuy(string sku) {
            string buyed;
            if (PlayerPrefs.HasKey("byed")) {
                buyed = PlayerPrefs.GetString("byed") + " " + sku;
            }
            else buyed = sku;

            PlayerPrefs.SetString("byed", buyed);
        }
    }


}
