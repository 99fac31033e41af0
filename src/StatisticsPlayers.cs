using System.Collections.Generic;
using UnityEngine;

public class StatisticsPlayers : MonoBehaviour
{
    public static StatisticsPlayers instance;

    private float refreshTimer;

    private bool isFinal;

    public static bool isActive;

    public static int? ownPlayerIndex;

    public List<UILabel> PlayersName = new List<UILabel>();

    public List<UILabel> PlayersPoint = new List<UILabel>();

    public List<UISprite> PlayersBgs = new List<UISprite>();

    public static List<MyTypeInfo> players = new List<MyTypeInfo>();

    private void Awake()
    {
        instance = this;
    }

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
        if (GameController.aen == null)
        {
            return;
        }

        foreach (GameUnit unit in GameController.aen)
        {
            if (unit.photonView.ࢯ == null)
            {
                continue;
            }

            foreach (MyTypeInfo info in StatisticsPlayers.players)
            {
                if (info.Id.ToString() == unit.photonView.ࢯ.bdy.ToString())
                {
                    if (unit.gameUnitInfo.bfg > 0)
                    {
                        info.Points = unit.gameUnitInfo.bfg;
                    }

                    break;
                }
            }
        }
    }

    public void StatisticsUpdate()
    {
        if (PhotonNetwork.bdo)
        {
            this.isFinal = false;
            List<MyTypeInfo> list = new List<MyTypeInfo>();
            list.Add(new MyTypeInfo
            {
                Name = (!string.IsNullOrEmpty(Settings.bfr)) ? Settings.bfr : "PLAYER",
                Points = GameController.aem.gameUnitInfo.bfg,
                Id = list.Count.ToString()
            });

            StatisticsPlayers.ownPlayerIndex = list.Count - 1;
            if (GameController.aen != null)
            {
                foreach (GameUnit current in GameController.aen)
                {
                    list.Add(new MyTypeInfo
                    {
                        Name = "Bot " + list.Count,
                        Points = current.gameUnitInfo.bfg,
                        Id = list.Count.ToString()
                    });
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
        else
        {
            if (GameController.aem.photonView.ࢯ == null)
            {
                return;
            }

            this.isFinal = false;
            List<MyTypeInfo> list2 = new List<MyTypeInfo>();
            if (GameController.aem == null)
            {
                return;
            }

            list2.Add(new MyTypeInfo
            {
                Name = GameController.aem.photonView.ࢯ.ࡒ,
                Points = GameController.aem.gameUnitInfo.bfg,
                Id = GameController.aem.photonView.ࢯ.bdy.ToString()
            });

            StatisticsPlayers.ownPlayerIndex = list2.Count - 1;
            if (GameController.aen != null)
            {
                foreach (GameUnit current2 in GameController.aen)
                {
                    if (current2.photonView.ࢯ != null)
                    {
                        list2.Add(new MyTypeInfo
                        {
                            Name = current2.photonView.ࢯ.ࡒ,
                            Points = current2.gameUnitInfo.bfg,
                            Id = current2.photonView.ࢯ.bdy.ToString()
                        });
                    }
                }
            }

            if (list2.Count > 0)
            {
                StatisticsPlayers.players.Clear();
                StatisticsPlayers.players = list2;
            }
            else
            {
                Debug.Log("Empty statistics");
            }
        }

        this.SortedValues();
    }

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
                if (StatisticsPlayers.players[i].Points >= StatisticsPlayers.players[j].Points)
                {
                    continue;
                }

                if (i == StatisticsPlayers.ownPlayerIndex)
                {
                    StatisticsPlayers.ownPlayerIndex = j;
                }
                else if (j == StatisticsPlayers.ownPlayerIndex)
                {
                    StatisticsPlayers.ownPlayerIndex = i;
                }

                int points = StatisticsPlayers.players[j].Points;
                string value = StatisticsPlayers.players[j].Name;
                string value2 = StatisticsPlayers.players[j].Id.ToString();
                StatisticsPlayers.players[j].Points = StatisticsPlayers.players[i].Points;
                StatisticsPlayers.players[j].Name = StatisticsPlayers.players[i].Name;
                StatisticsPlayers.players[j].Id = StatisticsPlayers.players[i].Id;
                StatisticsPlayers.players[i].Points = points;
                StatisticsPlayers.players[i].Name = value;
                StatisticsPlayers.players[i].Id = value2;
            }
        }
    }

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

        for (int i = 0; i < StatisticsPlayers.players.Count; i++)
        {
            this.PlayersName[i].gameObject.SetActive(true);
            this.PlayersName[i].bar = StatisticsPlayers.players[i].Name;
            this.PlayersPoint[i].bar = StatisticsPlayers.players[i].Points.ToString();
        }

        this.BgsPlayersEnable();
    }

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
        if (this.refreshTimer >= 1f)
        {
            this.StatisticsShow();
            this.refreshTimer = 0f;
        }
    }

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
