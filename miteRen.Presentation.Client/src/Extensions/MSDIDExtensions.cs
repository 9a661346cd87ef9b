/*
 * Adds an extension that reads the "email" claim from an MSAL authentication result's
 * ClaimsPrincipal. It yields null instead of throwing when that claim is absent.
 */
using Microsoft.Identity.Client;
using System.Linq;

namespace miteRen.Presentation.Client.Extensions;

public static class MSDIDExtensions
{
    public static string GetEmail(this AuthenticationResult authResult)
    {
        // The more correct way to extract the email address from a result would be 
        // to leverage claims. However, this has presented barriers for those new to the 
        // Microsoft Identity platform.
        // https://learn.microsoft.com/en-us/azure/active-directory/develop/id-tokens#using-claims-to-reliably-identify-a-user-subject-and-object-id
        return authResult.ClaimsPrincipal.FindFirst("email")?.Value;
    }
}
