using UnityEngine;

/// <summary>
/// The board: the landed blocks by cell, and the rules on them. A cell whose block was destroyed
/// reads as empty, so a reset board needs no clearing.
/// </summary>
public static class Grid
{
    public static int w = 10;
    public static int h = 16;
    public static Transform[,] grid = new Transform[w, h];

    public static Vector3 RoundVector(Vector3 v)
    {
        return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), v.z);
    }

    public static bool IsFree(Vector3 pos)
    {
        int x = (int)pos.x, y = (int)pos.y;
        return x >= 0 && x < w && y >= 0 && y < h && grid[x, y] == null;
    }

    public static bool IsRowFull(int y)
    {
        for (int x = 0; x < w; x++)
        {
            if (grid[x, y] == null)
            {
                return false;
            }
        }
        return true;
    }

    public static void DeleteRow(int y)
    {
        for (int x = 0; x < w; x++)
        {
            if (grid[x, y] != null)
            {
                Object.Destroy(grid[x, y].gameObject);
            }
            grid[x, y] = null;
        }
    }

    public static void DecreaseRowsAbove(int y)
    {
        for (int row = y + 1; row < h; row++)
        {
            for (int x = 0; x < w; x++)
            {
                grid[x, row - 1] = grid[x, row];
                grid[x, row] = null;
                if (grid[x, row - 1] != null)
                {
                    grid[x, row - 1].position += Vector3.down;
                }
            }
        }
    }

    // Returns how many rows were full.
    public static int DeleteFullRows()
    {
        int rows = 0;
        for (int y = 0; y < h; y++)
        {
            if (IsRowFull(y))
            {
                DeleteRow(y);
                DecreaseRowsAbove(y);
                rows++;
                y--;
            }
        }
        return rows;
    }
}
