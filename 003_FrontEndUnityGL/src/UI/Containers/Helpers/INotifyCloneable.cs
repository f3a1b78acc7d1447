/*
 * Declares one hook, NotifyCloned, through which implementers are told of cloning.
 */
namespace FrontEnd.UnityGL.UI.Containers.Helpers
{
    public interface INotifyCloneable
    {
        void NotifyCloned();
    }
}
