/// <summary>
/// Concrete SceneScope keyed by DIComponent that adds no members of its own.
/// </summary>
public class ProjectSceneScope : SceneScope<DIComponent>
{

}
