/*
 * Per-level team size table plus city employee ids, with a lookup of a level's team limit.
 */
using System.Collections.Generic;

public class EmployeesData {
    public List<string> CityEmployeesIDs;
    public List<TeamItemData> Table;

    public EmployeesData() {
        Table = new List<TeamItemData>();
    }

    /// <summary>
    /// Returns the first row whose Level matches exactly, else 0; rows for levels 1 and 3 give 0
    /// for level 2.
    /// </summary>
    public int GetMaxTeamSize(int level) {
        for (int i = 0; i < Table.Count; ++i) {
            if (level == Table[i].Level) {
                return Table[i].MaxTeamSize;
            }
        }
        return 0;
    }
}

public class TeamItemData {
    public int Level;
    public int MaxTeamSize;

    public TeamItemData() {
    }

    public override string ToString() {
        return Level.ToString();
    }
}
