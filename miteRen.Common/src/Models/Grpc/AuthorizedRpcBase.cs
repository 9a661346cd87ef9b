/*
 * Adds request headers to the Headers map inherited from RpcBase. Each method assigns by key, so
 * calling it again overwrites the earlier value instead of adding a second one.
 */
using System.Globalization;
using miteRen.Common.Enumerations;

namespace miteRen.Common.Models.Grpc
{
    public class AuthorizedRpcBase : RpcBase
    {
        public void AddOSID(string osId)
        {
            Headers["OSID"] = osId;
        }

        public void AddBearerAuthorizationHeader(string apiKey)
        {
            Headers["Authorization"] = "Bearer " + apiKey;
        }

        public void AddLocalizationHeader()
        {
            Headers["Localization"] = CultureInfo.CurrentUICulture.Name;
        }

        public void AddCashierHeader(string? cashierId)
        {
            // A null cashier leaves any existing Cashier header untouched.
            if(cashierId != null)
                Headers["Cashier"] = cashierId;
        }

        public void AddPlatform()
        {
            Platform platform = Platform.Undefined;

            if(OperatingSystem.IsWindows())
            {
                platform = Platform.Windows;
            }
            else
            if(OperatingSystem.IsAndroid())
            {
                platform = Platform.Android;
            }

            // The platform is sent as the enum's integer value. It is Undefined when the OS is
            // neither Windows nor Android.
            Headers["Platform"] = ((int)platform).ToString();
        }
    }
}
