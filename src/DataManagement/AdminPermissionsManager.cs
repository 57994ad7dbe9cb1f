/*
 * Checks a username, password and set of required permissions against a permissions list kept in
 * title data under the "adminPermissions" key. CheckUserPermissions loads that list through the
 * inherited asynchronous Get and scans every entry. It then reports a single outcome through
 * either the success or the error callback. PFUsersData and PFUserPermissionsData are the shape
 * the stored value is deserialized into.
 */
using JetBrains.Annotations;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataManagement
{
    public class AdminPermissionsDataProvider : TitleDataProvider<PFUsersData>
    {
        public AdminPermissionsDataProvider() : base("adminPermissions")
        {
            
        }

        public void CheckUserPermissions(string username, string password, PlayFabUserPermissions[] requiredPermissions, Action success, ErrorResultHandler error)
        {
            // The lambda runs only once the title data arrives; load or login failures skip it and
            // go straight to the error callback passed as Get's second argument.
            Get(users =>
            {
                // Null means the key was absent from title data, so access is denied rather than
                // treated as an empty user list.
                if (users == null)
                {
                    //if failed to load users, deny access
                    if (error != null)
                    {
                        error("Failed to load users permissions");
                    }
                    return;
                }

                PFUserPermissionsData user = null; bool passOk = false;
                // The scan does not stop at the first match, so if several entries match, the last
                // one decides passOk. User names are compared case-insensitively; passwords must
                // match exactly.
                foreach (var usersPermission in users.UsersPermissions)
                {
                    if (usersPermission.UserName.ToLowerInvariant() == username.ToLowerInvariant() && usersPermission.Password == password)
                    {
                        user = usersPermission;
                        passOk = true;

                        // Any single missing permission clears passOk; an empty
                        // requiredPermissions array leaves it true, so a valid login alone passes.
                        foreach (var permission in requiredPermissions)
                        {
                            if (!usersPermission.HasPermission(permission))
                            {
                                passOk = false;
                            }
                        }
                    }
                }

                // A matching user with missing permissions gets a different message from a wrong
                // name or password.
                if (user != null)
                {
                    if (passOk)
                    {
                        if (success != null)
                        {
                            success();
                        }
                    }
                    else if (error != null)
                    {
                        error("User don't have required permissions");
                    }
                }
                else if (error != null)
                {
                    error("Wrong username or password");
                }
            }, error);
        }
    }

    public class PFUsersData
    {
        public PFUsersData()
        {
            UsersPermissions = new List<PFUserPermissionsData>();
        }

        public List<PFUserPermissionsData> UsersPermissions { get; set; }
        
    }

    public class PFUserPermissionsData
    {
        public PFUserPermissionsData()
        {
        }

        public PlayFabUserPermissions[] Permissions { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        public bool HasPermission(PlayFabUserPermissions permission)
        {
            return Permissions.Contains(permission);
        }
    }
}
