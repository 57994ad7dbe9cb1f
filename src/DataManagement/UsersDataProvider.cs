/*
 * PlayFab data provider for user account info whose GetAll returns null without making any
 * request.
 */
using System.Collections.Generic;
using PlayFab.AdminModels;

namespace DataManagement
{
    public class UsersDataProvider : PlayFabDataProvider<UserAccountInfo>
    {
        public List<UserAccountInfo> GetAll()
        {
            return null;
        }
    }
}
