// Stand-in for Xamarin.Forms.GoogleMaps (a map renderer and Google's geocoder, not rebuilt): a Map view that
// holds pins and raises MapClicked when the phone taps it, and a geocoder over a small table of its own.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class Pin
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position point) { Point = point; }
        public Position Point { get; }
    }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public event EventHandler<MapClickedEventArgs> MapClicked;
        public void SendMapClicked(Position point) => MapClicked?.Invoke(this, new MapClickedEventArgs(point));
    }

    public class Geocoder
    {
        static readonly (string Address, Position Position)[] Places =
        {
            ("Rua das Acácias, 45 - Jardim Aquarius, São José dos Campos - SP, 12246-000", new Position(-23.2210, -45.9060)),
            ("Rua Paraná, 300 - Vila Ema, São José dos Campos - SP, 12243-000", new Position(-23.1990, -45.8950)),
            ("Avenida São João, 2200 - Jardim Colinas, São José dos Campos - SP, 12242-000", new Position(-23.2040, -45.9080)),
            ("Rua XV de Novembro, 100 - Centro, Jacareí - SP, 12327-000", new Position(-23.3050, -45.9660)),
        };

        static string[] Words(string text) =>
            text.ToLowerInvariant().Split(new[] { ' ', ',', '-' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>The places sharing the most words with the address, best first; none when no word matches.</summary>
        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address) =>
            Task.FromResult(Places.Select(p => (p.Position, Score: Words(p.Address).Intersect(Words(address ?? "")).Count()))
                .Where(p => p.Score > 0).OrderByDescending(p => p.Score).Select(p => p.Position));

        /// <summary>The address of the nearest place in the table.</summary>
        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position) =>
            Task.FromResult(Places.OrderBy(p => Math.Pow(p.Position.Latitude - position.Latitude, 2) + Math.Pow(p.Position.Longitude - position.Longitude, 2))
                .Select(p => p.Address).Take(1));
    }
}
