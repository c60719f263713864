using System;

/// <summary>
/// One leaderboard entry. The ordering puts the higher score first; entries with the same name and
/// score are equal.
/// </summary>
public class Score : IComparable<Score>, IEquatable<Score>
{
    public string name;
    public int score;

    public Score(string name, int score)
    {
        this.name = name;
        this.score = score;
    }

    public int CompareTo(Score other)
    {
        int byScore = other.score.CompareTo(this.score);
        return byScore != 0 ? byScore : string.CompareOrdinal(this.name, other.name);
    }

    public bool Equals(Score other)
    {
        return other != null && this.name == other.name && this.score == other.score;
    }

    public override bool Equals(object obj)
    {
        return this.Equals(obj as Score);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(this.name, this.score);
    }
}
