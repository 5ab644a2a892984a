/*
 * Stand-in for the Xamarin.Auth package, which no registry here serves: the account record that
 * SecureStorageAccountStore stores as JSON.
 */
using System.Collections.Generic;

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; set; }

        public Account(string username, Dictionary<string, string> properties)
        {
            Username = username;
            Properties = properties;
        }
    }
}
