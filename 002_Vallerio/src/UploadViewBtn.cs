/// <summary>
/// Identifies the four upload view buttons, from selecting a cover image to Publish.
/// </summary>
public enum UploadViewBtn
{
    SelectCoverImage,
    DeleteCoverImage,
    Cancel,
    Publish,
}
