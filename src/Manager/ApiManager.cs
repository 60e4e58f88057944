/*
 * Wraps the remote API's user, card, token and purchase endpoints as blocking static calls, backed
 * by a small cache in Xamarin.Essentials Preferences. Each request builds a GET URL from
 * App.AppSettings.ApiEndpoint plus query parameters with a key from Security.Encrypt, waits on the
 * result, and deserializes the JSON body with Newtonsoft. Card and user results are kept as JSON
 * wrapped in CacheItem under fixed keys for seven calendar days. RedeemToken and BuyProduct
 * refresh the user entry with the returned games, and DeleteCache blanks an entry so the next read
 * goes to the network. A failed request or non-success status yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;
using JalneVia.Entities;
using JalneVia.Enums;
using JalneVia.Extensions;
using JalneVia.Helpers;

namespace JalneVia.Manager
{
    public class ApiManager
    {
        /// <summary>
        /// Lifetime of a cache entry in calendar days, counted from the entry's creation date; see
        /// GetFromCache.
        /// </summary>
        private const int MAX_DAYS_CACHE = 7;

        /// <summary>
        /// Wraps the value with the current local time and serializes the wrapper, overwriting any
        /// earlier entry under the same key.
        /// </summary>
        private static void StoreOnCache(string key, string value)
        {
            CacheItem cache = new CacheItem()
            {
                CreationDate = DateTime.Now,
                Data = value
            };

            Preferences.Set(key, JsonConvert.SerializeObject(cache));
        }

        /// <summary>
        /// Blanking the data is enough to invalidate the entry: GetFromCache returns the stored
        /// empty string, which every caller treats as a miss.
        /// </summary>
        public static void DeleteCache(string key)
        {
            StoreOnCache(key, string.Empty);
        }

        private static string GetFromCache(string key)
        {
            string cacheSerialized = Preferences.Get(key, string.Empty);

            if (!string.IsNullOrEmpty(cacheSerialized))
            {
                CacheItem cache = JsonConvert.DeserializeObject<CacheItem>(cacheSerialized);

                if (cache != null)
                {
                    // Compares dates only, so an entry created on a Monday at 23:00 is still
                    // returned on the following Sunday and expires once the local date reaches the
                    // next Monday, whatever the hour.
                    if (cache.CreationDate.AddDays(MAX_DAYS_CACHE).Date > DateTime.Now.Date)
                    {
                        return cache.Data;
                    }
                }
            }

            // Empty means missing, deserialized to null, or expired; callers test the result with
            // string.IsNullOrEmpty.
            return string.Empty;
        }

        /// <summary>
        /// Serves the cached user when present without checking externalID, so the entry written by
        /// RedeemToken or BuyProduct is returned for up to seven days; this method itself never
        /// writes the cache.
        /// </summary>
        public static GetUserResponse GetUser(string externalID)
        {
            string cache = GetFromCache("cache_getuser");

            if (!string.IsNullOrEmpty(cache))
            {
                return JsonConvert.DeserializeObject<GetUserResponse>(cache);
            }

            GetUserResponse response = null;

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage httpResponse = null;

                try
                {
                    // The key parameter is Security.Encrypt applied to the external ID alone, and
                    // the ID is appended to the query as given.
                    string url = App.AppSettings.ApiEndpoint + "GetUser/?externalID=" + externalID + "&key=" + Security.Encrypt(externalID);

                    // .Result blocks the calling thread until the request completes; any
                    // exception, including a timeout, leaves httpResponse null and the method
                    // returns null.
                    httpResponse = httpClient.GetAsync(url).Result;
                }
                catch(Exception ex)
                {

                }

                if (httpResponse != null && httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<GetUserResponse>(httpResponse.Content.ReadAsStringAsync().Result);
                }
            }

            return response;
        }

        /// <summary>
        /// The cache holds the full card set before filtering, so the gameList filter at the end
        /// runs on every call and one cached entry serves any list of games.
        /// </summary>
        public static GetCardsResponse GetCards(string externalID, List<int> gameList, int languageID)
        {
            GetCardsResponse response = null;

            string cache = GetFromCache("cache_getcards");

            if (!string.IsNullOrEmpty(cache))
            {
                response = JsonConvert.DeserializeObject<GetCardsResponse>(cache);

                // Only cached results are shuffled in place; fresh network results keep the
                // server's order.
                response.Cards.Shuffle();
            }
            else
            {

                using (HttpClient httpClient = new HttpClient())
                {
                    HttpResponseMessage httpResponse = null;

                    try
                    {
                        string url = App.AppSettings.ApiEndpoint + "GetCards/" + GetUrlCardsParams(externalID, languageID);

                        httpResponse = httpClient.GetAsync(url).Result;
                    }
                    catch (Exception ex)
                    {

                    }

                    if (httpResponse != null && httpResponse.IsSuccessStatusCode)
                    {
                        response = JsonConvert.DeserializeObject<GetCardsResponse>(httpResponse.Content.ReadAsStringAsync().Result);

                        // Only successful transactions are cached, so an error response leads to a
                        // new request on the next call.
                        if (response != null && response.TransactionStatus == TransactionStatusType.Success)
                        {
                            StoreOnCache("cache_getcards", JsonConvert.SerializeObject(response));
                        }
                    }
                }
            }

            if (response != null && response.Cards != null)
            {
                // Keeps cards whose CardGame, cast to int, appears in gameList; for example
                // gameList [1, 3] drops every card of game 2. An empty list empties Cards.
                response.Cards = response.Cards.Where(x => gameList.Contains((int)x.CardGame)).ToList();
            }

            return response;
        }

        /// <summary>
        /// Same flow as GetCards, but under its own cache key, with no game filter, and the
        /// response body is cached exactly as received rather than re-serialized.
        /// </summary>
        public static GetCardsResponse GetTrialCards(string externalID,int languageID)
        {
            string cache = GetFromCache("cache_trialcards");

            if (!string.IsNullOrEmpty(cache))
            {
                GetCardsResponse response = JsonConvert.DeserializeObject<GetCardsResponse>(cache);

                response.Cards.Shuffle();

                return response;
            }

            GetCardsResponse result = null;

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage httpResponse = null;

                try
                {
                    string url = App.AppSettings.ApiEndpoint + "GetTrialCards/" + GetUrlTrialCardsParams(externalID, languageID);

                    httpResponse = httpClient.GetAsync(url).Result;
                }
                catch (Exception ex)
                {

                }

                if (httpResponse != null && httpResponse.IsSuccessStatusCode)
                {
                    string cacheResult = httpResponse.Content.ReadAsStringAsync().Result;

                    result = JsonConvert.DeserializeObject<GetCardsResponse>(cacheResult);

                    if (result != null && result.TransactionStatus == TransactionStatusType.Success)
                    {
                        StoreOnCache("cache_trialcards", cacheResult);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// On success the user cache is replaced with a GetUserResponse holding only the returned
        /// Games, so later GetUser calls see the updated list without a request.
        /// </summary>
        public static RedeemTokenRespone RedeemToken(string externalID, string token)
        {
            RedeemTokenRespone response = null;

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage httpResponse = null;

                try
                {
                    string url = App.AppSettings.ApiEndpoint + "RedeemToken/" + GetUrlReddemParams(externalID, token);

                    httpResponse = httpClient.GetAsync(url).Result;
                }
                catch (Exception ex)
                {
                    
                }

                if (httpResponse != null && httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<RedeemTokenRespone>(httpResponse.Content.ReadAsStringAsync().Result);

                    if(response != null && response.TransactionStatus == TransactionStatusType.Success)
                    {
                        StoreOnCache("cache_getuser", JsonConvert.SerializeObject(new GetUserResponse() { Games = response.Games }));
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Same request and user-cache refresh as RedeemToken, with the product's integer value in
        /// place of the token.
        /// </summary>
        public static BuyProductResponse BuyProduct(string externalID, Product product)
        {
            BuyProductResponse response = null;

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage httpResponse = null;

                try
                {
                    string url = App.AppSettings.ApiEndpoint + "BuyProduct/" + GetUrlProductParams(externalID, product);

                    httpResponse = httpClient.GetAsync(url).Result;
                }
                catch (Exception ex)
                {

                }
                if (httpResponse != null && httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<BuyProductResponse>(httpResponse.Content.ReadAsStringAsync().Result);

                    if (response != null && response.TransactionStatus == TransactionStatusType.Success)
                    {
                        StoreOnCache("cache_getuser", JsonConvert.SerializeObject(new GetUserResponse() { Games = response.Games }));
                    }
                }
            }

            return response;
        }

        private static string GetUrlCardsParams(string externalID,int languageID)
        {
            // The key covers externalID followed by languageID, e.g. "abc" and 2 give "abc2".
            return "?externalID=" + externalID + "&language=" + languageID + "&key=" + Security.Encrypt(externalID + languageID);
        }

        private static string GetUrlTrialCardsParams(string externalID, int languageID)
        {
            return "?externalID=" + externalID + "&language=" + languageID + "&key=" + Security.Encrypt(externalID + languageID);
        }

        private static string GetUrlProductParams(string externalID, Product product)
        {
            // string.Concat on the enum's int value gives the same text as the + form above, e.g.
            // "abc" and product 5 give "abc5".
            return "?externalID=" + externalID + "&product=" + (int)product + "&key=" + Security.Encrypt(string.Concat(externalID, (int)product));
        }

        private static string GetUrlReddemParams(string externalID, string token)
        {
            // The token is URL-escaped in the query, but the key is computed over the token as
            // passed in.
            return "?externalID=" + externalID + "&token=" + Uri.EscapeDataString(token) + "&key=" + Security.Encrypt(string.Concat(externalID, token));
        }
    }

    /// <summary>
    /// Stored form of every cache entry; Data holds JSON text, or an empty string after
    /// DeleteCache.
    /// </summary>
    public class CacheItem
    {
        public DateTime CreationDate;

        public string Data;
    }
}
