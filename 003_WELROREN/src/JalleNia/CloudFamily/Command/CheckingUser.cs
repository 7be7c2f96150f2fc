// Written from its callers (the Comprehensive commands, FormCollide): the licence check. A user may run
// a command only with a stored, still valid login, the one CommonHelp.GetUserTime reads from
// USER_INFO_FILE in the install folder. Nothing shipped writes that login (the sign-in's server is not
// here), so the check refuses.
using System;
using JalleNia.CloudFamily.Utils;

namespace JalleNia.CloudFamily.Command
{
    public static class CheckingUser
    {
        public static bool CheckUser()
        {
            return CommonHelp.GetUserTime() != null;
        }
    }
}

namespace WELROREN.PluginRevitAPI
{
    public static class PluginRevitAPIUtils
    {
        public static class AuthorizationHelper
        {
            // The same rule as CheckingUser.CheckUser; a refused user cannot open the form.
            public static void PluginAuthorizationCheck()
            {
                if (!JalleNia.CloudFamily.Command.CheckingUser.CheckUser())
                {
                    throw new UnauthorizedAccessException("No valid login: sign in first.");
                }
            }
        }
    }
}
