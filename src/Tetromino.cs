using UnityEngine;

/// <summary>
/// The falling piece: follows the head column by column, falls a row per FALL_TIME and, once it
/// lands, leaves its blocks in the Grid and hands over to the next piece.
/// </summary>
public class Tetromino : MonoBehaviour
{
    public static float FALL_TIME = 1f;
    float lastFall;
    bool isPaused;
    TetrominoManager manager;

    void Start()
    {
        this.manager = FindObjectOfType<TetrominoManager>();
        this.lastFall = Time.time;
        this.transform.position = Grid.RoundVector(this.transform.position);
        // A piece that appears where the head points may stick out of a wall; it is pushed inside.
        float shift = 0f;
        foreach (Transform child in this.transform)
        {
            float x = Mathf.Round(child.position.x);
            shift = x < 0 ? Mathf.Max(shift, -x) : x >= Grid.w ? Mathf.Min(shift, Grid.w - 1 - x) : shift;
        }
        this.transform.position += new Vector3(shift, 0);
        if (!this.IsValidPosition())
        {
            this.manager.StartCoroutine(this.manager.OnGameOver());
        }
    }

    void Update()
    {
        if (this.isPaused)
        {
            return;
        }
        float column = Mathf.Round(this.manager.GetPositionFromGyro().x);
        Vector3 step = new Vector3(Mathf.Sign(column - this.transform.position.x), 0);
        // One column at a time, so the piece stops at a wall or a block on the way.
        while (this.transform.position.x != column && this.Move(step))
        {
        }
        if (Time.time - this.lastFall >= FALL_TIME)
        {
            this.lastFall = Time.time;
            if (!this.Move(Vector3.down))
            {
                this.Land();
            }
        }
    }

    bool IsValidPosition()
    {
        foreach (Transform child in this.transform)
        {
            if (!Grid.IsFree(Grid.RoundVector(child.position)))
            {
                return false;
            }
        }
        return true;
    }

    bool Move(Vector3 delta)
    {
        this.transform.position += delta;
        if (!this.IsValidPosition())
        {
            this.transform.position -= delta;
            return false;
        }
        return true;
    }

    void Turn(float angle)
    {
        this.transform.Rotate(0, 0, angle);
        if (!this.IsValidPosition())
        {
            this.transform.Rotate(0, 0, -angle);
        }
    }

    void Land()
    {
        foreach (Transform child in this.transform)
        {
            Vector3 pos = Grid.RoundVector(child.position);
            Grid.grid[(int)pos.x, (int)pos.y] = child;
        }
        FindObjectOfType<ScoreManager>().OnRowsCleared(Grid.DeleteFullRows());
        // The landed piece keeps its tag, so a reset or game over still finds its blocks.
        this.enabled = false;
        this.manager.SpawnNextTetromino();
    }

    public void PivotRight()
    {
        this.Turn(-90);
    }

    public void PivotLeft()
    {
        this.Turn(90);
    }

    public void DropDown()
    {
        // A piece stopped by a game over stays where it is.
        if (!this.enabled)
        {
            return;
        }
        while (this.Move(Vector3.down))
        {
        }
        this.Land();
    }

    public void PauseTetromino()
    {
        this.isPaused = true;
    }

    public void UnpauseTetromino()
    {
        this.isPaused = false;
    }

    public void SetPosition(Vector3 position)
    {
        Vector3 old = this.transform.position;
        this.transform.position = Grid.RoundVector(position);
        if (!this.IsValidPosition())
        {
            this.transform.position = old;
        }
    }

    public void SetTetrominoSprites(Sprite sprite)
    {
        foreach (SpriteRenderer block in this.GetComponentsInChildren<SpriteRenderer>())
        {
            block.sprite = sprite;
        }
    }
}
