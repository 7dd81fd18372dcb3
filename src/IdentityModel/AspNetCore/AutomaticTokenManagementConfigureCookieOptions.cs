/*
 * Points the default sign-in cookie scheme at AutomaticTokenManagementCookieEvents. The scheme is
 * looked up once, when this configurator is constructed, and every named cookie options build is
 * compared against it.
 */
using IdentityModel.AspNetCore;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

namespace IdentityModel.AspNetCore
{
    public class AutomaticTokenManagementConfigureCookieOptions : IConfigureNamedOptions<Microsoft.AspNetCore.Authentication.Cookies.CookieAuthenticationOptions>, IConfigureOptions<Microsoft.AspNetCore.Authentication.Cookies.CookieAuthenticationOptions>
    {
        private readonly AuthenticationScheme _scheme;
        public AutomaticTokenManagementConfigureCookieOptions(IAuthenticationSchemeProvider provider)
        {
            // Blocks on the asynchronous lookup because a constructor cannot await; the scheme
            // found here stays fixed for this instance's lifetime.
            _scheme = provider.GetDefaultSignInSchemeAsync().GetAwaiter().GetResult();
        }
        //
        // Summary:
        //     Configures the default options.
        //
        // Parameters:
        //   options:
        //     The options.
        public void Configure(Microsoft.AspNetCore.Authentication.Cookies.CookieAuthenticationOptions options)
        {
        }
        //
        // Summary:
        //     Configures the specified options.
        //
        // Parameters:
        //   name:
        //     The name.
        //
        //   options:
        //     The options.
        public void Configure(string name, Microsoft.AspNetCore.Authentication.Cookies.CookieAuthenticationOptions options)
        {
            // Only the scheme whose name equals the default sign-in scheme gets the events type;
            // other cookie schemes keep whatever events they had.
            if (name == _scheme.Name)
            {
                options.EventsType = typeof(AutomaticTokenManagementCookieEvents);
            }
        }
    }
}
