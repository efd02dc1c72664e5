/// <summary>
/// None is pinned to -1, so Tag, Memo and Measure take 0, 1 and 2.
/// </summary>
public enum EditType
{
    None = -1,
    Tag,
    Memo,
    Measure,
}
