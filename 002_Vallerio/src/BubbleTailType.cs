/// <summary>
/// Directions for a bubble tail, with None last at value 5.
/// </summary>
public enum BubbleTailType
{
    Left,
    Up,
    Right,
    Down,
    UpperLeft,
    None
}
