using UnityEngine;

/// <summary>
/// A cell of the 10 x 10 board: X on world X, Y on world Z.
/// </summary>
public struct GameVector2
{
    public int X { get; set; }
    public int Y { get; set; }

    public GameVector2(int x, int y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Cell i of a ship whose head is at head, counted back from its heading (as CardShip draws it).
    /// </summary>
    public static GameVector2 GetBodyPos(GameVector2 head, int i, Direction dir)
    {
        switch (dir)
        {
            case Direction.Up: return new GameVector2(head.X, head.Y - i);
            case Direction.Right: return new GameVector2(head.X - i, head.Y);
            case Direction.Down: return new GameVector2(head.X, head.Y + i);
            default: return new GameVector2(head.X + i, head.Y);
        }
    }

    /// <summary>
    /// True when b lies within range cells of a, diagonals included.
    /// </summary>
    public static bool CheackGround(GameVector2 a, GameVector2 b, int range)
    {
        return Mathf.Abs(a.X - b.X) <= range && Mathf.Abs(a.Y - b.Y) <= range;
    }

    /// <summary>
    /// Adds this cell and its eight neighbours that the list lacks.
    /// </summary>
    public void getGroundVector_Eight(ref System.Collections.Generic.List<GameVector2> list)
    {
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                var v = new GameVector2(X + x, Y + y);
                if (!list.Contains(v)) list.Add(v);
            }
        }
    }

    public static implicit operator Vector2(GameVector2 v)
    {
        return new Vector2(v.X, v.Y);
    }

    public static implicit operator GameVector2(Vector2 v)
    {
        return new GameVector2((int)v.x, (int)v.y);
    }

    public static bool operator ==(GameVector2 a, GameVector2 b)
    {
        return a.X == b.X && a.Y == b.Y;
    }

    public static bool operator !=(GameVector2 a, GameVector2 b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is GameVector2 && this == (GameVector2)obj;
    }

    public override int GetHashCode()
    {
        return X * 397 ^ Y;
    }

    public override string ToString()
    {
        return "(" + X + ", " + Y + ")";
    }
}

/// <summary>
/// Headings 90 degrees apart about Y: Up is world +Z, Right +X.
/// </summary>
public enum Direction
{
    Up = 0,
    Right = 1,
    Down = 2,
    Left = 3,
}
