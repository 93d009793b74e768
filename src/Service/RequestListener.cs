/*
 * Callback interface that receives a RequestStatus through Notify.
 */
namespace Service
{
    public interface RequestListener
    {
        void Notify(RequestStatus status);
    }
}
