/// <summary>
/// Search participants give a name, take a found flag, and can be told to stop searching.
/// </summary>
public interface ISearchable
{
    void Found(bool isFound);
    string GetName();
    void StopSearching();
}
