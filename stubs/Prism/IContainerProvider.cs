// Stand-in for Prism's IContainerProvider (Prism is not served here); Host only keeps it.
namespace Prism.Ioc
{
    public interface IContainerProvider
    {
    }
}
