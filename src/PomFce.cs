/*
 * Stateless static helpers for coordinate text, lenient number parsing, the bearing between two
 * coordinates, a byte-count label, and an extension that turns a sequence into an
 * ObservableCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Device.Location;
using Microsoft.Xna.Framework;

namespace Kompas
{
    public static class PomFce
    {
        /// <summary>
        /// Each coordinate becomes a hemisphere letter taken from its sign, whole degrees, and
        /// decimal minutes to three places. For example, 50.5, -14.25 gives "N50° 30.000', W14°
        /// 15.000'".
        /// </summary>
        public static String StupneNaStupneMinuty(Double sirka, Double delka)
        {
            try
            {
                return ((sirka > 0) ? "N" : "S") +
                    Math.Floor(Math.Abs(sirka)) +
                    "° " + ((Math.Abs(sirka) - Math.Floor(Math.Abs(sirka))) * 60).ToString("0.000") +
                    "', " +
                    ((delka > 0) ? "E" : "W") +
                    Math.Floor(Math.Abs(delka)) +
                    "° " + ((Math.Abs(delka) - Math.Floor(Math.Abs(delka))) * 60).ToString("0.000") +
                    "'";
            }
            catch (Exception)
            {
                return "-";
            }
        }

        /// <summary>
        /// Tries the current culture first, then again with dots turned into commas, then with
        /// every minus sign removed and the result negated. If the last try fails, its exception
        /// reaches the caller. For example, "49.5" rejected by the culture is retried as "49,5".
        /// </summary>
        public static Double PrevedNaDouble(String vstup)
        {
            try
            {
                return Convert.ToDouble(vstup);
            }
            catch (Exception)
            {
                try
                {
                    return Convert.ToDouble(vstup.Replace(".", ","));
                }
                catch (Exception)
                {
                    return Convert.ToDouble(vstup.Replace("-", "")) * (-1);
                }
            }
        }

        /// <summary>
        /// Initial great-circle bearing from pozice1 towards pozice2, in degrees clockwise from
        /// north; coordinates pass through Single for MathHelper. From 0,0 to 0,-1, Atan2 gives
        /// -90, which is returned as 270.
        /// </summary>
        public static Double VypoctiAzimut(GeoCoordinate pozice1, GeoCoordinate pozice2)
        {
            Double lat1 = MathHelper.ToRadians((Single)pozice1.Latitude);
            Double lon1 = MathHelper.ToRadians((Single)pozice1.Longitude);
            Double lat2 = MathHelper.ToRadians((Single)pozice2.Latitude);
            Double lon2 = MathHelper.ToRadians((Single)pozice2.Longitude);
            // Atan2 returns between -π and π, so the modulo leaves the value unchanged and it can
            // be negative here.
            Double azimut = MathHelper.ToDegrees((Single)(Math.Atan2(Math.Sin(lon2 - lon1) * Math.Cos(lat2), Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(lon2 - lon1)) % (2 * Math.PI)));
            // Shifted into 0 to under 360 degrees, whichever quadrant the target lies in.
            return (azimut + 360) % 360;
        }

        public static String HezkeJednotky(Int64 jednotka)
        {
            // Integer division truncates: 1,048,575 bytes gives "1023 kB", and 5,000,000 gives "4
            // MB".
            jednotka /= 1024;
            if (jednotka < 1024) return jednotka + " kB";
            else return (jednotka / 1024) + " MB";
        }

        /// <summary>
        /// Collects a sequence, such as a LINQ result, into a new ObservableCollection, so that
        /// bound lists follow its changes.
        /// </summary>
        public static ObservableCollection<T> ToObservable<T>(this IEnumerable<T> kolekce)
        {
            return new ObservableCollection<T>(kolekce);
        }
    }
}
