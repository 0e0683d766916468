// Stand-in for the phone platform: location (fixes come from the phone's `gps` command), the motion
// sensor (readings from its `compass` command) and the app's isolated-storage settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Phone;

namespace System.Device.Location
{
    public enum GeoPositionAccuracy { Default, High }

    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }

    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate();

        public GeoCoordinate() { }

        public GeoCoordinate(double latitude, double longitude)
        {
            // There is no range check here, while the library's constructor throws
            // ArgumentOutOfRangeException for a latitude outside -90 to 90 or a longitude outside
            // -180 to 180.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; } = double.NaN;
        public double Longitude { get; set; } = double.NaN;
        public double Altitude { get; set; } = double.NaN;
        public double HorizontalAccuracy { get; set; } = double.NaN;
        public double Speed { get; set; } = double.NaN;
        public double Course { get; set; } = double.NaN;
        public bool IsUnknown => Equals(Unknown);

        // Metres along the great circle (haversine, on a sphere of the Earth's mean radius).
        public double GetDistanceTo(GeoCoordinate other)
        {
            // With an unknown coordinate the result here is NaN, while the library throws
            // ArgumentException when a latitude or longitude is NaN.
            double lat1 = Latitude * Math.PI / 180, lat2 = other.Latitude * Math.PI / 180;
            double dLat = lat2 - lat1, dLon = (other.Longitude - Longitude) * Math.PI / 180;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * 6371008.8 * Math.Asin(Math.Sqrt(a));
        }

        // Coordinates are equal by latitude and longitude.
        public override bool Equals(object obj) => obj is GeoCoordinate other && Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
        public static bool operator ==(GeoCoordinate left, GeoCoordinate right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(GeoCoordinate left, GeoCoordinate right) => !(left == right);
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T position) { Location = position; }
        public T Location { get; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position) { Position = position; }
        public GeoPosition<T> Position { get; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; }
    }

    // Reports the phone's fixes while started: Initializing (Disabled while the phone's location is
    // off), Ready at the first fix, then PositionChanged for each fix that moved MovementThreshold
    // metres or more from the last one reported.
    public class GeoCoordinateWatcher
    {
        bool started;
        GeoCoordinate reported;

        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy)
        {
            DesiredAccuracy = desiredAccuracy;
            PhoneHost.Watchers.Add(this);
        }

        public GeoPositionAccuracy DesiredAccuracy { get; }
        public double MovementThreshold { get; set; }
        public GeoPosition<GeoCoordinate> Position { get; private set; } = new GeoPosition<GeoCoordinate>(GeoCoordinate.Unknown);
        public GeoPositionStatus Status { get; private set; } = GeoPositionStatus.NoData;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout)
        {
            // The permission and timeout arguments are ignored here and the result is always true,
            // while the library's TryStart can wait up to the timeout for the location service to
            // start.
            started = true;
            reported = null;
            Report(PhoneHost.LocationOn ? GeoPositionStatus.Initializing : GeoPositionStatus.Disabled);
            return true;
        }

        public void Stop()
        {
            started = false;
            Status = GeoPositionStatus.Disabled;
        }

        // A fix from the phone, or null when its location is turned off.
        internal void Locate(GeoCoordinate fix)
        {
            if (!started) return;
            if (fix == null)
            {
                Report(GeoPositionStatus.Disabled);
                return;
            }
            if (reported != null && Status == GeoPositionStatus.Ready && reported.GetDistanceTo(fix) < MovementThreshold) return;
            reported = fix;
            Position = new GeoPosition<GeoCoordinate>(fix);
            if (Status != GeoPositionStatus.Ready) Report(GeoPositionStatus.Ready);
            PositionChanged?.Invoke(this, new GeoPositionChangedEventArgs<GeoCoordinate>(Position));
        }

        void Report(GeoPositionStatus status)
        {
            Status = status;
            StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(status));
        }
    }
}

namespace Microsoft.Devices.Sensors
{
    public struct AttitudeReading
    {
        public float Yaw { get; internal set; }
    }

    public struct MotionReading
    {
        public AttitudeReading Attitude { get; internal set; }
    }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; internal set; }
    }

    public class Motion
    {
        bool started;

        public Motion() { PhoneHost.Motions.Add(this); }

        /// <summary>
        /// This is always true in this stub, while on a device it depends on the sensors the phone
        /// has.
        /// </summary>
        public static bool IsSupported => true;
        public TimeSpan TimeBetweenUpdates { get; set; }
        public bool IsDataValid { get; private set; }
        public event EventHandler<SensorReadingEventArgs<MotionReading>> CurrentValueChanged;

        public void Start() => started = true;

        // A reading from the phone's compass: yaw in degrees, delivered in radians.
        internal void Read(float yawDegrees)
        {
            if (!started) return;
            IsDataValid = true;
            var reading = new MotionReading { Attitude = new AttitudeReading { Yaw = (float)(yawDegrees * Math.PI / 180) } };
            CurrentValueChanged?.Invoke(this, new SensorReadingEventArgs<MotionReading> { SensorReading = reading });
        }
    }
}

namespace System.IO.IsolatedStorage
{
    // The app's settings: held in memory, written to the app's isolated storage by Save() and when the
    // app closes, read back at first use in the next run.
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings current;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings => current ??= Read();

        public object this[string key]
        {
            get => values[key];
            set => values[key] = value;
        }

        public bool Contains(string key) => values.ContainsKey(key);

        public void Add(string key, object value) => values.Add(key, value);

        // Each value is kept as XML of its own type.
        public void Save()
        {
            var settings = new XElement("Settings");
            foreach (KeyValuePair<string, object> pair in values)
            {
                var value = new XDocument();
                // Values go through XmlSerializer here, so each value's type must suit it, being
                // public with a parameterless constructor, whereas the phone's settings use a data
                // contract serializer.
                using (XmlWriter writer = value.CreateWriter()) new XmlSerializer(pair.Value.GetType()).Serialize(writer, pair.Value);
                settings.Add(new XElement("Value", new XAttribute("Key", pair.Key), new XAttribute("Type", pair.Value.GetType().AssemblyQualifiedName), value.Root));
            }
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream stream = store.OpenFile(FileName, FileMode.Create))
                settings.Save(stream);
        }

        static IsolatedStorageSettings Read()
        {
            var settings = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return settings;
                using (Stream stream = store.OpenFile(FileName, FileMode.Open))
                    foreach (XElement value in XElement.Load(stream).Elements())
                        settings.values[(string)value.Attribute("Key")] = new XmlSerializer(Type.GetType((string)value.Attribute("Type"), true)).Deserialize(value.Elements().First().CreateReader());
            }
            return settings;
        }

        // The app's end: saved when it closes, and read anew in the next run.
        internal static void End(bool save)
        {
            if (save) current?.Save();
            current = null;
        }
    }
}
