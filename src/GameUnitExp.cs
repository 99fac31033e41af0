/*
 * Holds static cumulative experience thresholds, one array per table, selected by casting the
 * table type to an index. A level is the highest index whose threshold the experience reaches. The
 * tables are built lazily on the first GetLevelByExp or GetExpForLevel call. MaxExp stores each
 * table's last threshold as its cap.
 */
using UnityEngine;

public class GameUnitExp
{
    public const int DefaultCrystalReward = 10;
    private static int[][] expTables;
    /// <summary>
    /// Coin reward indexed by the newly reached level; it has one entry per level of the 16-entry
    /// table.
    /// </summary>
    public static int[] CoinRewardByLevel = new int[16]
    {
        0,
        300,
        200,
        150,
        150,
        120,
        100,
        100,
        100,
        30,
        30,
        30,
        30,
        30,
        30,
        30
    };
    public static int[] MaxExp;
    private static bool initialized;

    public static void Init()
    {
        // Table 0 has 16 levels (0 to 15); table 1 has 4 (0 to 3).
        expTables = new int[2][];
        expTables[0] = new int[16];
        expTables[0][0] = 0;
        expTables[0][1] = 100;
        expTables[0][2] = 300;
        expTables[0][3] = 600;
        expTables[0][4] = 1000;
        expTables[0][5] = 1500;
        expTables[0][6] = 2100;
        expTables[0][7] = 2800;
        expTables[0][8] = 4200;
        expTables[0][9] = 6300;
        expTables[0][10] = 9200;
        expTables[0][11] = 12900;
        expTables[0][12] = 17400;
        expTables[0][13] = 22800;
        expTables[0][14] = 29000;
        expTables[0][15] = 36000;
        expTables[1] = new int[4];
        expTables[1][0] = 0;
        expTables[1][1] = 100;
        expTables[1][2] = 300;
        expTables[1][3] = 600;

        MaxExp = new int[expTables.Length];
        for (int i = 0; i < expTables.Length; i++)
        {
            MaxExp[i] = expTables[i][expTables[i].Length - 1];
        }
        initialized = true;
    }

    public static int GetLevelByExp(int exp, ExpTableType tableType)
    {
        if (!initialized)
        {
            Init();
        }
        // Clamping keeps out-of-range experience on the table: 40000 on table 0 becomes 36000,
        // which is level 15.
        exp = Mathf.Clamp(exp, 0, MaxExp[(int)tableType]);
        int lastLevel = expTables[(int)tableType].Length - 1;
        // Scans downward from the top level. For exp 650 on table 0, the first threshold not above
        // it is 600, so the level is 3.
        for (int level = lastLevel; level > 0; level--)
        {
            if (exp >= expTables[(int)tableType][level])
            {
                return level;
            }
        }
        return 0;
    }

    public static float GetProgressToNextLevel(int exp, ExpTableType tableType)
    {
        // This call also triggers the lazy Init that the lines below rely on.
        int levelByExp = GetLevelByExp(exp, tableType);
        int nextLevel = levelByExp + 1;
        // At the top level there is no next threshold, so progress reads 0.
        if (nextLevel >= expTables[(int)tableType].Length)
        {
            return 0f;
        }
        // For exp 450 on table 0, the level is 2 (threshold 300) and the next threshold is 600, so
        // progress is 150 / 300 = 0.5.
        float expInLevel = exp - expTables[(int)tableType][levelByExp];
        float levelExpSpan = expTables[(int)tableType][nextLevel] - expTables[(int)tableType][levelByExp];
        return expInLevel / levelExpSpan;
    }

    public static int GetExpForLevel(int level, ExpTableType tableType)
    {
        if (!initialized)
        {
            Init();
        }
        // Levels past the table return the final threshold instead of indexing out of range.
        if (level >= expTables[(int)tableType].Length)
        {
            return expTables[(int)tableType][expTables[(int)tableType].Length - 1];
        }
        return expTables[(int)tableType][level];
    }
}
