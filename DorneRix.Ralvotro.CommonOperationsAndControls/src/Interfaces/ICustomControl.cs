// Marker interface of the product's own custom controls (TopicControl, ItemsListControl); written from its users.
namespace DorneRix.Ralvotro.CommonOperationsAndControls.Interfaces
{
    public interface ICustomControl
    {
    }
}
