/*
 * A location source with Start, Stop and a read of the current location.
 */
namespace Service.Location
{
    public interface FineLocationService
    {
        void Start();

        void Stop();

        LocationUpdate GetLocation();
    }
}
