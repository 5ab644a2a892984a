/*
 * Keeps one login in the platform's secure storage, saved as a JSON list of Xamarin.Auth accounts
 * under a service id key. SaveAsync first reads the current list through
 * FindAccountsForServiceAsync, empties it and writes back only the new account. SaveUser,
 * GetUsername and GetPassword all use the fixed "Tech-Tips" key and work on the first stored
 * account, returning an empty string when none exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace GarriNia
{
    public class SecureStorageAccountStore
    {
        public static async Task SaveAsync(Account account, string serviceId)
        {
            var accounts = await FindAccountsForServiceAsync(serviceId);
            // Clearing the list before adding keeps at most one account per service, so a new
            // login replaces the previous one.
            accounts.RemoveAll(a => true);
            accounts.Add(account);
            var json = JsonConvert.SerializeObject(accounts);
            await SecureStorage.SetAsync(serviceId, json);
        }
        public static async Task SaveUser(string username, string password)
        {
            
            var props = new Dictionary<string, string>();
            // GetPassword reads the password back from the account properties under this same
            // "password" key.
            props.Add("password", password);
            await SaveAsync(new Account(username, props), "Tech-Tips");
        }
        public static async Task<String> GetUsername()
        {
            var accounts = await FindAccountsForServiceAsync("Tech-Tips");
            if (accounts.Count > 0)
            {
                return accounts.First().Username;
            }
            return "";
        }
        public static async Task<String> GetPassword()
        {
            var accounts = await FindAccountsForServiceAsync("Tech-Tips");
            if (accounts.Count > 0)
            {
                return accounts.First().Properties["password"];
            }
            return "";
        }

        public static async Task<List<Account>> FindAccountsForServiceAsync(string serviceId)
        {
            var result = await SecureStorage.GetAsync(serviceId);
            List<Account> accounts;
            // Any exception while parsing the stored JSON gives an empty list, which callers treat
            // as no saved account.
            try
            {
                accounts = JsonConvert.DeserializeObject<List<Account>>(result);
            }
            catch
            {
                accounts = new List<Account>();
            }
            return accounts;
        }
    }
}
