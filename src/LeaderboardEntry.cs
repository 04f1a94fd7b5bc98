/// <summary>
/// Plain data holder; the constructor stores the three values as given.
/// </summary>
public class LeaderboardEntry
{
    public string name;

    public long id;

    public int score;

    public LeaderboardEntry(string name, long id, int score)
    {
        this.name = name;
        this.id = id;
        this.score = score;
    }
}
