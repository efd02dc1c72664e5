// Stand-in for the resource manager SDK: an asset container's meta record.
namespace ResourceManagerSystem.Service
{
    public class ContainerMeta
    {
        public string name;
    }
}
