/*
 * Supplies the demand users as an enumerable sequence.
 */
using System.Collections.Generic;

public interface IDemandUsersController
{
    IEnumerable<IDemandUser> GetDemandUsers();
}
