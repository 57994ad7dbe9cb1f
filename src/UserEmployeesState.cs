/*
 * Employee ids owned by the user, plus a count of bonus slots.
 */
using System.Collections.Generic;

public class UserEmployeesState
{
    public List<string> EmployeeIDs;

    public int BonusSlotsCount;
}
