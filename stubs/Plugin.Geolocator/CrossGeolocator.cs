// Stand-in for the Xam.Plugin.Geolocator package, which no registry here serves.
// It reads the phone's GPS, which is not here: Current is the GPS that the host program hands in
// (stubs/PhoneHost); without one, a position request fails as it does on a phone with no fix.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }

        Task<Position> GetPositionAsync(TimeSpan? timeout = null);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; set; } = new NoFix();

        class NoFix : IGeolocator
        {
            public double DesiredAccuracy { get; set; }

            public Task<Position> GetPositionAsync(TimeSpan? timeout = null)
            {
                return Task.FromException<Position>(new InvalidOperationException("no GPS fix"));
            }
        }
    }
}
