/*
 * Keeps a scoreboard of kill counts in the static players list, rebuilt from the local player and
 * enemy units and sorted by points, with ownPlayerIndex tracking the local player's row. Init
 * starts the display, and Update then refreshes it once a second while isActive. After
 * FinalStatistics sets isFinal, refreshes stop rebuilding the list and only copy enemy kill counts
 * into existing rows. StatisticsShow writes the rows into parallel UI lists and highlights the
 * local player's background.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatisticsPlayers : MonoBehaviour
{
    public static StatisticsPlayers instance;

    /// <summary>
    /// Seconds accumulated since the last refresh; it is reset to 0 after each refresh.
    /// </summary>
    private float refreshTimer;

    /// <summary>
    /// When true, StatisticsShow stops rebuilding the list and only updates points through
    /// FinalStatistics.
    /// </summary>
    private bool isFinal;

    public static bool isActive;

    /// <summary>
    /// Row of the local player in players. It is null until the first rebuild, and SortedValues
    /// moves it whenever that row is swapped.
    /// </summary>
    public static int? ownPlayerIndex;

    /// <summary>
    /// PlayersName, PlayersPoint and PlayersBgs are indexed in parallel by row, and StatisticsShow
    /// needs at least as many name and point labels as there are players.
    /// </summary>
    public List<UILabel> PlayersName = new List<UILabel>();

    public List<UILabel> PlayersPoint = new List<UILabel>();

    public List<UISprite> PlayersBgs = new List<UISprite>();

    public static List<MyTypeInfo> players = new List<MyTypeInfo>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Hides name labels and highlight backgrounds; point labels are left as they were.
    /// </summary>
    private void DisableAllPlayer()
    {
        foreach (UILabel label in PlayersName)
        {
            label.gameObject.SetActive(false);
        }

        foreach (UISprite background in PlayersBgs)
        {
            background.gameObject.SetActive(false);
        }
    }

    public void FinalStatistics()
    {
        this.isFinal = true;
        if (GameController.enemyGameUnits == null)
        {
            return;
        }

        foreach (GameUnit unit in GameController.enemyGameUnits)
        {
            if (unit.photonView.owner == null)
            {
                continue;
            }

            // Rows are matched by the Photon owner ID string. A unit with no matching row is
            // ignored, and a zero kill count never overwrites stored points.
            foreach (MyTypeInfo info in StatisticsPlayers.players)
            {
                if (info.Id == unit.photonView.owner.ID.ToString())
                {
                    if (unit.gameUnitInfo.KillCount > 0)
                    {
                        info.Points = unit.gameUnitInfo.KillCount;
                    }

                    break;
                }
            }
        }
    }

    public void StatisticsUpdate()
    {
        if (PhotonNetwork.offlineMode)
        {
            this.isFinal = false;
            // Offline ids are list positions, so the player is "0" and enemies are "1", "2" and so
            // on. Bots are named by the same count, so the first enemy becomes "Bot 1".
            List<MyTypeInfo> list = new List<MyTypeInfo>();
            list.Add(new MyTypeInfo
            {
                Name = (!string.IsNullOrEmpty(Settings.playerName)) ? Settings.playerName : "PLAYER",
                Points = GameController.player.gameUnitInfo.KillCount,
                Id = list.Count.ToString()
            });

            // The local player is added first, so this is 0 before sorting.
            StatisticsPlayers.ownPlayerIndex = list.Count - 1;
            if (GameController.enemyGameUnits != null)
            {
                foreach (GameUnit unit in GameController.enemyGameUnits)
                {
                    list.Add(new MyTypeInfo
                    {
                        Name = "Bot " + list.Count,
                        Points = unit.gameUnitInfo.KillCount,
                        Id = list.Count.ToString()
                    });
                }
            }

            if (list.Count > 0)
            {
                // Clear empties the old list object before the reference is replaced, so anything
                // still holding the old list sees it empty.
                StatisticsPlayers.players.Clear();
                StatisticsPlayers.players = list;
            }
            else
            {
                Debug.Log("Empty statistics");
            }
        }
        else
        {
            // Online, nothing is rebuilt until the local player and its Photon owner exist, so the
            // previous list stays as it was.
            if (GameController.player == null || GameController.player.photonView.owner == null)
            {
                return;
            }

            this.isFinal = false;
            List<MyTypeInfo> list = new List<MyTypeInfo>();
            if (GameController.player == null)
            {
                return;
            }

            list.Add(new MyTypeInfo
            {
                Name = GameController.player.photonView.owner.name,
                Points = GameController.player.gameUnitInfo.KillCount,
                Id = GameController.player.photonView.owner.ID.ToString()
            });

            StatisticsPlayers.ownPlayerIndex = list.Count - 1;
            if (GameController.enemyGameUnits != null)
            {
                foreach (GameUnit unit in GameController.enemyGameUnits)
                {
                    // Enemy units without a Photon owner are left out of the online list.
                    if (unit.photonView.owner != null)
                    {
                        list.Add(new MyTypeInfo
                        {
                            Name = unit.photonView.owner.name,
                            Points = unit.gameUnitInfo.KillCount,
                            Id = unit.photonView.owner.ID.ToString()
                        });
                    }
                }
            }

            if (list.Count > 0)
            {
                StatisticsPlayers.players.Clear();
                StatisticsPlayers.players = list;
            }
            else
            {
                Debug.Log("Empty statistics");
            }
        }

        this.SortedValues();
    }

    /// <summary>
    /// Sorts by Points, highest first: for each i, any later row j with more points is swapped into
    /// i. For example, points [2, 5, 3] with own index 0: i=0, j=1 gives [5, 2, 3] and own index 1;
    /// then i=1, j=2 gives [5, 3, 2] and own index 2.
    /// </summary>
    private void SortedValues()
    {
        if (StatisticsPlayers.players.Count < 2)
        {
            return;
        }

        for (int i = 0; i < StatisticsPlayers.players.Count; i++)
        {
            for (int j = i + 1; j < StatisticsPlayers.players.Count; j++)
            {
                // Rows with equal points are never swapped with each other.
                if (StatisticsPlayers.players[i].Points >= StatisticsPlayers.players[j].Points)
                {
                    continue;
                }

                // ownPlayerIndex is int?, so when it is null both comparisons are false and
                // nothing is tracked.
                if (i == StatisticsPlayers.ownPlayerIndex)
                {
                    StatisticsPlayers.ownPlayerIndex = j;
                }
                else if (j == StatisticsPlayers.ownPlayerIndex)
                {
                    StatisticsPlayers.ownPlayerIndex = i;
                }

                // Field contents are swapped rather than the objects, so each MyTypeInfo stays at
                // its index and any reference held elsewhere will see different player data.
                int points = StatisticsPlayers.players[j].Points;
                string playerName = StatisticsPlayers.players[j].Name;
                string playerId = StatisticsPlayers.players[j].Id;
                StatisticsPlayers.players[j].Points = StatisticsPlayers.players[i].Points;
                StatisticsPlayers.players[j].Name = StatisticsPlayers.players[i].Name;
                StatisticsPlayers.players[j].Id = StatisticsPlayers.players[i].Id;
                StatisticsPlayers.players[i].Points = points;
                StatisticsPlayers.players[i].Name = playerName;
                StatisticsPlayers.players[i].Id = playerId;
            }
        }
    }

    /// <summary>
    /// In final mode nothing is hidden first, so rows shown earlier stay visible.
    /// </summary>
    private void StatisticsShow()
    {
        if (!this.isFinal)
        {
            this.DisableAllPlayer();
            this.StatisticsUpdate();
        }
        else
        {
            this.FinalStatistics();
        }

        // Throws ArgumentOutOfRangeException if there are more players than name or point labels.
        for (int i = 0; i < StatisticsPlayers.players.Count; i++)
        {
            this.PlayersName[i].gameObject.SetActive(true);
            this.PlayersName[i].text = StatisticsPlayers.players[i].Name;
            this.PlayersPoint[i].text = StatisticsPlayers.players[i].Points.ToString();
        }

        this.BgsPlayersEnable();
    }

    /// <summary>
    /// Shows only the local player's background. If ownPlayerIndex is unset or past the end of
    /// PlayersBgs, it logs the player count and an error instead.
    /// </summary>
    private void BgsPlayersEnable()
    {
        if (StatisticsPlayers.ownPlayerIndex != null && StatisticsPlayers.ownPlayerIndex < this.PlayersBgs.Count)
        {
            this.PlayersBgs[StatisticsPlayers.ownPlayerIndex.Value].gameObject.SetActive(true);
        }
        else
        {
            Debug.Log(StatisticsPlayers.players.Count);
            Debug.LogError("Не добавлен фон выделения пользователя");
        }
    }

    /// <summary>
    /// Shows the board immediately and restarts the one-second timer.
    /// </summary>
    public void Init()
    {
        StatisticsPlayers.isActive = true;
        this.StatisticsShow();
        this.refreshTimer = 0f;
    }

    private void Update()
    {
        if (!StatisticsPlayers.isActive)
        {
            return;
        }

        this.refreshTimer += Time.deltaTime;
        // Resetting to 0 rather than subtracting 1 drops any time beyond the second, so refreshes
        // happen at slightly over one-second intervals.
        if (this.refreshTimer >= 1f)
        {
            this.StatisticsShow();
            this.refreshTimer = 0f;
        }
    }

    /// <summary>
    /// One scoreboard row holding a display name, kill-count points, and an id, which is the Photon
    /// owner ID online or the list position offline.
    /// </summary>
    public class MyTypeInfo
    {
        private int points;

        private string name;

        private string id;

        public int Points
        {
            get
            {
                return this.points;
            }
            set
            {
                this.points = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }
    }
}
