/*
 * Checks the app's pure rules against fixed inputs: coordinate text, number parsing, bearings,
 * byte units, the model objects' computed texts and icons, and HTML entity escaping. One test
 * imports praha.gpx through the Telefon harness and checks what the parse put into App.aktSeznam.
 * The other tests build objects directly and need no phone or server.
 */
using System;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Kompas.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: coordinate texts, number parsing, bearings and units, the GPX
    /// parse, the models' computed texts and icons, and the listing's entities.
    /// </summary>
    public class PravidlaTests
    {
        public PravidlaTests()
        {
            // xUnit builds a new instance for each test, so every test starts on the invariant
            // culture, with '.' as the decimal separator.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void StupneNaStupneMinuty_ObePolokoule()
        {
            // The fraction of a degree times 60 gives the minutes: 0.5 gives 30.000 and 0.25 gives
            // 15.000. Negative values switch N to S and E to W.
            Assert.Equal("N50° 30.000', E14° 15.000'", PomFce.StupneNaStupneMinuty(50.5, 14.25));
            // For -33.87, 0.87 × 60 = 52.2. For -151.21, 0.21 × 60 = 12.6.
            Assert.Equal("S33° 52.200', W151° 12.600'", PomFce.StupneNaStupneMinuty(-33.87, -151.21));
        }

        [Fact]
        public void PrevedNaDouble_TeckaDesetinnaCarkaAMinusNaKonci()
        {
            Assert.Equal(49.75, PomFce.PrevedNaDouble("49.75"));
            var desetinnaCarka = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            desetinnaCarka.NumberFormat.NumberDecimalSeparator = ",";
            desetinnaCarka.NumberFormat.NumberGroupSeparator = " ";
            // The current culture is switched only after the first parse, so the second "49.75"
            // shows that a '.' is read even where ',' is the decimal separator.
            CultureInfo.CurrentCulture = desetinnaCarka;
            Assert.Equal(49.75, PomFce.PrevedNaDouble("49.75"));
            // A minus sign at the end is read as a sign, so "5-" gives -5. Text that is not a
            // number throws FormatException.
            Assert.Equal(-5, PomFce.PrevedNaDouble("5-"));
            Assert.Throws<FormatException>(() => PomFce.PrevedNaDouble("sever"));
        }

        [Fact]
        public void VypoctiAzimut_VeVsechCtyrechKvadrantechOdNulyDo360()
        {
            var start = new GeoCoordinate(50, 14);
            // At latitude 50, 0.01° of longitude is about cos 50° ≈ 0.64 of 0.01° of latitude, so
            // the bearing is about atan(0.64) ≈ 32.7°. The other three quadrants mirror it to
            // about 147°, 213° and 327°, all within 0 to 360.
            Assert.InRange(PomFce.VypoctiAzimut(start, new GeoCoordinate(50.01, 14.01)), 32.5, 33);
            Assert.InRange(PomFce.VypoctiAzimut(start, new GeoCoordinate(49.99, 14.01)), 147, 147.5);
            Assert.InRange(PomFce.VypoctiAzimut(start, new GeoCoordinate(49.99, 13.99)), 212.5, 213);
            Assert.InRange(PomFce.VypoctiAzimut(start, new GeoCoordinate(50.01, 13.99)), 327, 327.5);
            Assert.Equal(180, PomFce.VypoctiAzimut(start, new GeoCoordinate(49.99, 14)), 3);
        }

        [Fact]
        public void HezkeJednotky_KilobajtyAMegabajtyCelociselne()
        {
            // The units are powers of 1024 and the result is cut, not rounded: 500000 / 1024 =
            // 488.3 gives 488, and 50000000 / 1048576 = 47.7 gives 47.
            Assert.Equal("488 kB", PomFce.HezkeJednotky(500000));
            Assert.Equal("47 MB", PomFce.HezkeJednotky(50000000));
        }

        [Fact]
        public void ParsovaniGpx_KeskyWaypointyPodleKoduLogyNalezeneAVelikost()
        {
            // Zapni empties the isolated store first, so the import starts from an empty list.
            Telefon.Zapni().Importuj();
            var kesky = App.aktSeznam.kesky;
            Assert.Equal(new[] { "GC1AAAA", "GC1BBBB", "GC1CCCC", "GC1DDDD" }, kesky.Select(k => k.gckod));
            Keska_Class orloj = kesky[0], hrad = kesky[1], sifra = kesky[2];
            Assert.Empty(orloj.waypointy);
            Assert.Equal(new[] { "PK1BBBB", "FN1BBBB" }, hrad.waypointy.Select(w => w.kodwaypointu));
            Waypoint_Class parkoviste = hrad.waypointy[0];
            Assert.Equal(("Parkoviště", "Parkoviště u brány", "Parking Area"), (parkoviste.nazevwaypointu, parkoviste.popiswaypointu, parkoviste.typwaypointu));
            Assert.Equal(new GeoCoordinate(50.091, 14.401), parkoviste.souradnicewaypointu);
            Log_Class log = orloj.logy[1];
            Assert.Equal(("jana", "Didn't find it", "Nic."), (log.uzivatel, log.typlogu, log.textlogu));
            // The time is compared in UTC, so the result does not depend on the machine's time
            // zone.
            Assert.Equal(new DateTime(2012, 3, 1, 12, 0, 0), log.caslogu.ToUniversalTime());
            Assert.Equal("U orloje. <p>Žluťoučký kůň</p>", orloj.listing);
            Assert.Equal(("Orloj", "Kompas", "pod lavičkou", "1001"), (orloj.nazev, orloj.zakladatel, orloj.hint, orloj.idkesky));
            Assert.Equal((1.5f, 2f), (orloj.obtiznost, orloj.teren));
            Assert.True(orloj.nalezena);
            Assert.False(hrad.nalezena);
            // Hrad has waypoints, yet its active waypoint is still the cache's own coordinates.
            Assert.Equal(hrad.souradnice, hrad.aktivniwaypoint);
            Assert.False(sifra.kdispozici);
            // A size of "-" maps to the number 5.
            Assert.Equal(("-", 5u), (sifra.velikost, sifra.velikost_cislo));
        }

        [Fact]
        public void Keska_IkonaVelikostSouradniceAVzdalenost()
        {
            var keska = new Keska_Class { typkesky = "Multi-cache", velikost = "Small" };
            Assert.Equal("/Images/kesky/multi.png", keska.typ_image);
            // A type with no icon of its own, such as Mega-Event Cache, falls back to the
            // traditional icon.
            Assert.Equal("/Images/kesky/traditional.png", new Keska_Class { typkesky = "Mega-Event Cache" }.typ_image);
            keska.nalezena = true;
            // Once a cache is found, the found icon replaces the type icon.
            Assert.Equal("/Images/logy/found_it.png", keska.typ_image);
            Assert.Equal(2u, keska.velikost_cislo);
            // With no coordinates set, the text is "-".
            Assert.Equal("-", keska.souradnice_stupneminuty);
            keska.aktivniwaypoint = new GeoCoordinate(50.5, 14.25);
            Assert.Equal("N50° 30.000', E14° 15.000'", keska.aktivniwaypoint_stupneminuty);
            keska.vzdalenost = 1523.4;
            // 1523.4 m is more than 1000, so it shows as km with two decimals. 1000 itself stays
            // in metres.
            Assert.Equal("1.52 km", keska.vzdalenost_pekne);
            keska.vzdalenost = 1000;
            Assert.Equal("1000 m", keska.vzdalenost_pekne);
        }

        [Fact]
        public void WaypointALog_IkonyATexty()
        {
            var waypoint = new Waypoint_Class { typwaypointu = "Final Location", souradnicewaypointu = new GeoCoordinate(-50.5, 14.25), vzdalenost = 250.6 };
            Assert.Equal("/Images/waypointy/final.png", waypoint.typ_image);
            Assert.Equal("/Images/waypointy/reference.png", new Waypoint_Class { typwaypointu = "Virtual Stage" }.typ_image);
            Assert.Equal("S50° 30.000', E14° 15.000'", waypoint.souradnicewaypointu_stupneminuty);
            // Metres are rounded, so 250.6 gives 251.
            Assert.Equal("251 m", waypoint.vzdalenost_pekne);
            Assert.Equal("/Images/logy/didnt_find_it.png", new Log_Class { typlogu = "Didn't find it" }.typlogu_image);
            // A type with no icon of its own, here lower-case "found it", gets enabled.png.
            Assert.Equal("/Images/logy/enabled.png", new Log_Class { typlogu = "found it" }.typlogu_image);
        }

        [Fact]
        public void GpsPozice_NeznamaPoziceVyskaARychlost()
        {
            var gps = new GPSPozice_Class();
            Assert.Equal("neznámá", gps.pozice_stupneminuty);
            Assert.Equal(("-", "-"), (gps.nadmorska_vyska, gps.rychlost));
            gps.pozice = new GeoCoordinate(50.5, 14.25) { Altitude = 245.37, Speed = 10 };
            // Altitude keeps one decimal (245.37 gives 245.4). Speed in m/s times 3.6 gives km/h:
            // 10 gives 36.0.
            Assert.Equal(("245.4 mnm", "36.0 km/h"), (gps.nadmorska_vyska, gps.rychlost));
        }

        [Fact]
        public void ConvertExtendedASCII_ZnakyNad127JakoEntity()
        {
            // Each character above 127 becomes a decimal entity, such as Ž as &#381;. ASCII text
            // and tags are left as they are.
            Assert.Equal("&#381;lu&#357;ou&#269;k&#253; <b>k&#367;&#328;</b>", AktKeska.ConvertExtendedASCII("Žluťoučký <b>kůň</b>"));
        }
    }
}
