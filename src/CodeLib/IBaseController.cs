// Own framework core: a controller that receives the notifications of its views.
namespace CodeLib
{
    public interface IBaseController
    {
        void OnNotification(string p_event, object p_target, params object[] p_data);
    }
}
