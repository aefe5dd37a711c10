/// <summary>Game kinds as the server numbers them; activity games are t00 + actId, face-to-face games from t0 on.</summary>
public enum GameType
{
    pvp_1v4 = 0,
    pve_1v4 = 1,
    pvp_2v2 = 2,
    pvp_semifinals = 3,
    pve_activity = 4,
    friendly = 5,
    arcade = 6,
    t00 = 100,
    activity_1v4 = t00,
    t0 = 500
}
