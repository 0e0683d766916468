using System.Device.Location;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xunit;

namespace Kompas.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, through the app's pages on the phone. Distance order of
    /// the test list from 50.08 14.42: Orloj, Šifra, Hrad, Skála.
    /// </summary>
    public class UlohyTests
    {
        /// <summary>
        /// These are indexes in the distance-sorted list of the summary: Orloj 0, Šifra 1, Hrad 2,
        /// Skála 3.
        /// </summary>
        const int Orloj = 0, Hrad = 2;

        /// <summary>
        /// This reads the list back from storage, so the asserts check what was saved, not only
        /// what is in memory.
        /// </summary>
        static SeznamKesek_Class Praha => Telefon.Ulozeny("praha");

        [Fact]
        public void U01_Start_UkazeSeznamySerazenePodleNazvuNeboTextBezSeznamu()
        {
            // The string given to Zapni holds the answers to the dialogs in the order they appear.
            // This test passes none.
            Telefon t = Telefon.Zapni();
            Assert.StartsWith("== MainPage ==", t.Obrazovka);
            Assert.Contains("nenalezenyTextBlock: žádné seznamy kešek", t.Obrazovka);
            Assert.Contains("GPS: inicializace", t.Obrazovka);
            t.Importuj("zlin.2012");
            t.Importuj("brno");
            t.Udelej("quit");

            string obrazovka = Telefon.Restartuj().Obrazovka;
            // After a restart, lists are in name order, so brno comes before zlin.2012 whatever
            // order they were imported in.
            Assert.Matches(@"\[0\] brno .*\n\s*\[1\] zlin.2012 ", obrazovka);
            Assert.DoesNotContain("nenalezenyTextBlock", obrazovka);
        }

        [Fact]
        public void U02_Gps_StavPoziceAPosledniFixVNastaveni()
        {
            Telefon t = Telefon.Zapni();
            // The first fix has no accuracy, so "-" is shown.
            Assert.Contains("GPS: běží... (přesnost: -)", t.Udelej("gps 50.07 14.42"));
            string obrazovka = t.Udelej("gps 50.08 14.42 10");
            // 0.08 × 60 = 4.800' and 0.42 × 60 = 25.200'.
            Assert.Contains("aktualniPoziceTextBlock: N50° 4.800', E14° 25.200'", obrazovka);
            Assert.Contains("GPS: běží... (přesnost: 10.0 m)", obrazovka);
            Assert.Contains("GPS: zakázána", t.Udelej("gps off"));
            t.Udelej("quit");
            // Turning GPS off keeps the last fix. Quitting stores it, and the stored fix is the
            // second one, not the first.
            Assert.Equal(new GeoCoordinate(50.08, 14.42), IsolatedStorageSettings.ApplicationSettings["posledni_pozice"]);
        }

        [Fact]
        public void U03_Import_SeznamZAdresyAJehoChyby()
        {
            Telefon t = Telefon.Zapni("ok");
            Assert.Contains("Chyba! prázdná cesta", t.Udelej("tap importujButton"));
            // An address that is not .gpx is rejected before any download starts.
            Assert.Contains("Chyba! zadejte cestu k souboru gpx", t.Udelej("type adresaTextBox " + Server.Adresa + "praha.txt", "tap importujButton"));
            string obrazovka = t.Importuj();
            Assert.Contains("stavNapisTextBlock: Staženo!", obrazovka);
            Assert.Contains("stavPrenesenoTextBlock: 5 kB/5 kB", obrazovka);
            Assert.Contains("[0] praha | tradiční: | 1 | multi: | 1 | unknown: | 1 | earth: | 1", obrazovka);
            Assert.Equal(4, Praha.kesky.Count);
            Assert.Equal(2, Praha.kesky.Single(k => k.gckod == "GC1AAAA").logy.Count);
            Assert.Equal(2, Praha.kesky.Single(k => k.gckod == "GC1BBBB").waypointy.Count);

            // The "ok" given to Zapni answers this dialog. The duplicate is then kept under the
            // name with a date suffix in parentheses.
            Assert.Contains("Seznam s tímto názvem již existuje!", t.Importuj());
            Assert.Matches(@"\[1\] praha_\(\d+-\d+-\d+\) ", t.Obrazovka);
            Assert.Contains("stavPrenesenoTextBlock: Hledaný soubor nebyl nalezen", t.Importuj("nenalezeno"));
            Assert.Contains("nějaký zádrhel při parsování dat z gpx", t.Importuj("rozbity"));
            // This is done twice to show that a failed parse leaves the page able to import again.
            Assert.Contains("nějaký zádrhel při parsování dat z gpx", t.Importuj("rozbity"));
            t.Udelej("type adresaTextBox " + Server.Adresa + "pomalu.gpx", "tap importujButton", "tap zrusButton");
            Assert.Contains("stavNapisTextBlock: Stahování zrušeno", t.CekejNa("Stahování zrušeno"));
            t.Udelej("type adresaTextBox " + Server.Adresa + "prerusene.gpx", "tap importujButton");
            // This waits for partial progress so that the cancel lands in the middle of the
            // transfer.
            t.CekejNa("kB/5 kB");
            Assert.Contains("stavNapisTextBlock: Stahování zrušeno", t.Udelej("tap zrusButton", "wait 0.5"));
            // Cancelling, both while waiting and part way through a transfer, must not close the
            // app.
            Assert.False(t.Zavrena);
        }

        [Fact]
        public void U04_Prejmenovani_SeznamJednouPodNovymNazvemIPoRestartu()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            // Confirming the rename with the name unchanged keeps the same file.
            t.Udelej("hold seznamyListBox 0 Přejmenovat", "tap prejmenujButton");
            Assert.True(Telefon.Existuje("kesky/praha.xml"));
            t.Udelej("hold seznamyListBox 0 Přejmenovat", "type prejmenujTextBox brno", "tap prejmenujButton");
            Assert.Contains("[0] brno ", t.Obrazovka);
            Assert.DoesNotContain("[1]", t.Obrazovka);
            Assert.True(Telefon.Existuje("kesky/brno.xml"));
            Assert.False(Telefon.Existuje("kesky/praha.xml"));
            t.Udelej("quit");

            t = Telefon.Restartuj();
            string poRestartu = t.Obrazovka;
            Assert.Contains("[0] brno ", poRestartu);
            Assert.DoesNotContain("[1]", poRestartu);
            t.Importuj("zlin");
            // Renaming onto an existing name is refused, and the other list keeps its file.
            Assert.Contains("Seznam s tímto názvem již existuje!", t.Udelej("hold seznamyListBox 1 Přejmenovat", "type prejmenujTextBox brno", "tap prejmenujButton"));
            Assert.True(Telefon.Existuje("kesky/zlin.xml"));
        }

        [Fact]
        public void U05_Smazani_SeznamIJehoSouborZmizi()
        {
            Telefon t = Telefon.Zapni("ok");
            t.Importuj();
            Assert.Contains("Smazat seznam?", t.Udelej("hold seznamyListBox 0 Smazat"));
            Assert.DoesNotContain("[0] praha", t.Obrazovka);
            Assert.False(Telefon.Existuje("kesky/praha.xml"));
            Assert.Contains("nenalezenyTextBlock: žádné seznamy kešek", t.Obrazovka);
        }

        [Fact]
        public void U06_OtevreniSeznamu_KeskyZalozkyAVzdalenostiIBezGps()
        {
            // Two answers are queued, and both are accepted.
            Telefon t = Telefon.Zapni("ok\nok");
            t.Udelej("type adresaTextBox " + Server.Adresa + "praha.gpx", "tap importujButton");
            // The list opens only after the import has finished and the button label is back.
            t.CekejNa("importujButton: (importovat)\n");
            Assert.Contains("== PridejWaypoint ==", t.Udelej("tap seznamyListBox 0", "tap seznamVsechKesekListBox 0", "bar mapa", "bar přidat waypoint"));
            // With no fix, distances stay 0 and the pages still open.
            Assert.Equal(0, App.aktSeznam.kesky[0].vzdalenost);
            Assert.Contains("aktualniPoziceTextBlock: neznámá", t.Udelej("back", "back", "back", "back"));
            // A fix followed by turning GPS off leads the list to offer the last known position.
            t.Udelej("gps 50.08 14.42 10", "gps off");
            string obrazovka = t.Udelej("tap seznamyListBox 0");
            Assert.Contains("GPS zakázana! chcete použít poslední známou pozici?", obrazovka);
            Assert.Contains("seznamKesekPivot: [vše (4)] | tradiční (1) | multi (1) | unknown (1) | earth (1)", obrazovka);
            Assert.Matches(@"\[0\] Orloj .*\n\s*\[1\] Šifra .*\n\s*\[2\] Hrad .*\n\s*\[3\] Skála ", obrazovka);
            Assert.InRange(App.aktSeznam.kesky[0].vzdalenost, 770, 790);
            Assert.InRange(App.aktSeznam.kesky[0].azimut, 0, 10);
            SeznamKesek_Class otevreny = App.aktSeznam;
            t.Udelej("back");
            t.Importuj("brno");
            // Importing another list does not change the list that was open before.
            Assert.Equal("praha", otevreny.nazev);
        }

        [Fact]
        public void U07_Razeni_PodleKoduSestupneAVelikostiVzestupne()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            // Picker index 3 sorts by code. Descending gives GC1DDDD down to GC1AAAA: Skála,
            // Šifra, Hrad, Orloj.
            string sestupne = t.Udelej("tap seznamyListBox 0", "bar seřadit sestupně", "tap seraditDleListPicker 3");
            Assert.Matches(@"\[0\] Skála .*\n\s*\[1\] Šifra .*\n\s*\[2\] Hrad .*\n\s*\[3\] Orloj ", sestupne);
            // Picker index 2 sorts by size. Šifra's "-" ranks 5, so it comes last.
            string vzestupne = t.Udelej("bar seřadit vzestupně", "tap seraditDleListPicker 2");
            Assert.Matches(@"\[0\] Orloj .*\n\s*\[1\] Hrad .*\n\s*\[2\] Skála .*\n\s*\[3\] Šifra ", vzestupne);
        }

        [Fact]
        public void U08_SkrytiNalezenych_ZmiziAVrati()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            t.Udelej("tap seznamyListBox 0", "tap seznamKesekPivot 1");
            string skryte = t.Udelej("bar skryj nalezené kešky");
            Assert.DoesNotContain("Orloj", skryte);
            Assert.Contains("zobraz nalezené kešky", skryte);
            Assert.Contains("Orloj", t.Udelej("bar zobraz nalezené kešky"));
            t.Udelej("bar skryj nalezené kešky", "back");
            // Hiding found caches does not last once the list is closed and opened again.
            Assert.Contains("vše (4)", t.Udelej("tap seznamyListBox 0"));
            t.Udelej("bar skryj nalezené kešky", "tap seznamVsechKesekListBox 0", "bar označit za nalezenou");
            // Marking a cache found while found caches are hidden only hides it. The saved list
            // still has all four.
            Assert.Equal(4, Praha.kesky.Count);
            string znovu = t.Udelej("back");
            Assert.DoesNotContain("Šifra", znovu);
            Assert.Contains("Hrad", znovu);
        }

        [Fact]
        public void U09_StrankaKesky_DetailyListingLogyWaypointyAVzdalenost()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            Assert.Contains("vzdalenostTextBlock: 1.81 km", t.OtevriKesku(Hrad) + t.Udelej("wait 0.5"));
            Assert.InRange(App.aktkeska.azimut, 300, 315);
            Assert.Contains("velikost:\nRegular\nobtížnost:\n3\nterén:\n2.5", t.Udelej("tap GPSPivot 1"));
            // The listing is given to the browser with characters above 127 as entities.
            Assert.Contains("listingWebBrowser: Dv&#283; zast&#225;vky.", t.Udelej("tap GPSPivot 2"));
            Assert.Contains("[0] /Images/logy/write_note.png | pepa | Write note", t.Udelej("tap GPSPivot 3"));
            string waypointy = t.Udelej("tap GPSPivot 4");
            Assert.Contains("[0] /Images/waypointy/park.png | Parkoviště | N50° 5.460', E14° 24.060'", waypointy);
            Assert.Contains("[1] /Images/waypointy/final.png | Cíl", waypointy);
            t.Udelej("gps 50.091 14.401 5", "wait 0.5");
            // From 50.091, 14.401 to Hrad at 50.09, 14.40: 111 m north and 71.5 m east, √(111² +
            // 71.5²) ≈ 132 m.
            Assert.Equal("132 m", t.Prvek<TextBlock>("vzdalenostTextBlock").Text);
        }

        [Fact]
        public void U10_Kompas_SeverASmerKCiliTextemIStrelkami()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            t.OtevriKesku(Orloj);
            string obrazovka = t.Udelej("compass -40");
            Assert.Contains("smerTextBlock: sever: -40°", obrazovka);
            // The target arrow angle of -35° equals 325 − 360 here.
            Assert.Contains("azimutTextBlock: waypoint: 325°", obrazovka);
            Assert.Contains("severPolygon: -40°", obrazovka);
            Assert.Contains("smerPolygon: -35°", obrazovka);
        }

        [Fact]
        public void U11_HintALogOnline()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            t.OtevriKesku(Orloj);
            Assert.Contains("message: pod lavičkou", t.Udelej("bar hint"));
            Assert.Contains("browser: http://www.geocaching.com/seek/log.aspx?ID=1001", t.Udelej("bar zalogovat online"));
            t.Udelej("back", "tap seznamVsechKesekListBox " + Hrad);
            // Hrad has no hint, so the hint button is disabled.
            Assert.Contains("bar: hint (disabled)", t.Udelej("bar hint"));
        }

        [Fact]
        public void U12_OznaceniNalezene_PriznakTextMenuAUlozeni()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            t.OtevriKesku(Hrad);
            Assert.Contains("označit za nenalezenou", t.Udelej("bar označit za nalezenou"));
            // Each toggle is saved at once.
            Assert.True(Praha.kesky.Single(k => k.gckod == "GC1BBBB").nalezena);
            Assert.Contains("| označit za nalezenou |", t.Udelej("bar označit za nenalezenou"));
            Assert.False(Praha.kesky.Single(k => k.gckod == "GC1BBBB").nalezena);
            // An already found cache offers to unmark it.
            Assert.Contains("| označit za nenalezenou |", t.Udelej("back", "tap seznamVsechKesekListBox " + Orloj));
        }

        [Fact]
        public void U13_AktivniCil_WaypointAVychoziSouradnice()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            t.OtevriKesku(Hrad);
            string aktivni = t.Udelej("wait 0.5", "tap GPSPivot 4", "hold waypointyListBox 0 Nastavit jako aktivní", "tap GPSPivot 0", "wait 0.5");
            Assert.Contains("Parkoviště\nN50° 5.460', E14° 24.060'\n1.83 km", aktivni);
            Assert.Equal("1.83 km", t.Prvek<TextBlock>("vzdalenostTextBlock").Text);
            t.Udelej("gps 50.0915 14.4015 5", "wait 0.5");
            // The target is the parking at 50.091, 14.401. 0.0005° is 55.6 m north and 35.7 m
            // east, which gives 66 m.
            Assert.Equal("66 m", t.Prvek<TextBlock>("vzdalenostTextBlock").Text);
            string vychozi = t.Udelej("bar výchozí", "wait 0.5");
            Assert.Contains("Výchozí souřadnice\nN50° 5.400', E14° 24.000'", vychozi);
            // The default button is disabled while the target is already the cache's own
            // coordinates.
            Assert.Contains("výchozí (disabled)", vychozi);
            // 0.0015° is 166.8 m north and 107.2 m east, √(166.8² + 107.2²) ≈ 198 m.
            Assert.Equal("198 m", t.Prvek<TextBlock>("vzdalenostTextBlock").Text);
            // 0.0005° north is 55.6 m and 0.0015° east is 107.2 m, which gives 121 m.
            Assert.Contains("Výchozí souřadnice\nN50° 5.400', E14° 24.000'\n121 m", t.Udelej("gps 50.0905 14.4015 5", "wait 0.5"));
            Assert.Equal(App.aktkeska.souradnice, App.aktkeska.aktivniwaypoint);
        }

        [Fact]
        public void U14_VypnutiAZapnutiGps()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            t.Udelej("quit");
            t = Telefon.Restartuj();
            t.OtevriKesku(Orloj);
            string vypnuto = t.Udelej("bar Vypni GPS", "gps 50.09 14.43 5");
            Assert.Contains("statusTextBlock: GPS: vypnuta", vypnuto);
            // While GPS is switched off, incoming fixes are ignored.
            Assert.DoesNotContain("přesnost: 5.0 m", vypnuto);
            Assert.Contains("bar: hint | výchozí | Zapni GPS", vypnuto);
            // Switching GPS back on goes through initialisation before it shows a fix.
            Assert.Contains("statusTextBlock: GPS: inicializace", t.Udelej("bar Zapni GPS"));
            Assert.Contains("statusTextBlock: GPS: běží... (přesnost: 5.0 m)", t.Udelej("gps 50.09 14.43 5"));
            t.Udelej("wait 0.5");
            Assert.Equal("724 m", t.Prvek<TextBlock>("vzdalenostTextBlock").Text);
        }

        [Fact]
        public void U15_PridaniWaypointu_VeStupnichAMinutachSChybamiVstupu()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            t.OtevriKesku(Hrad);
            t.Udelej("bar přidat waypoint");
            // The checks run in order: empty fields, then range, then name.
            Assert.Contains("Prázdný vstup! některé pole zůstalo nevyplněno", t.Udelej("type waypointSirkaTextBox", "bar uložit"));
            Assert.Contains("Špatný formát souřadnic! šířka -90° až 90°, délka -180° až 180°", t.Udelej("type waypointSirkaTextBox 95", "bar uložit"));
            Assert.Contains("Waypoint musí mít název!", t.Udelej("type waypointSirkaTextBox 50.1", "bar uložit"));
            string obrazovka = t.Udelej("type waypointJmenoTextBox studna", "tap veStupnichAMinutachRadioButton",
                "type waypointSirkaStupneTextBox 50", "type waypointSirkaMinutyTextBox 30", "tap sirkaCheckBox",
                "type waypointDelkaStupneTextBox 14", "type waypointDelkaMinutyTextBox 15", "tap delkaCheckBox", "bar uložit", "tap GPSPivot 4");
            Assert.Contains("sirkaCheckBox: [ ] S", obrazovka);
            Assert.Contains("studna | S50° 30.000', W14° 15.000'", obrazovka);
            // The hemisphere boxes make both values negative: S50.5, W14.25 is stored as -50.5,
            // -14.25.
            Assert.Contains(Praha.kesky.Single(k => k.gckod == "GC1BBBB").waypointy, w => w.nazevwaypointu == "studna" && w.souradnicewaypointu == new GeoCoordinate(-50.5, -14.25));
            // A new waypoint is added after the two imported ones, at index 2.
            Assert.Contains("waypointJmenoTextBox: [studna]", t.Udelej("hold waypointyListBox 2 Upravit"));
        }

        [Fact]
        public void U16_UpravaWaypointu_NazevPopisSouradniceAAktivniCil()
        {
            Telefon t = Telefon.Zapni("ok");
            t.Importuj();
            t.OtevriKesku(Hrad);
            string uprava = t.Udelej("tap GPSPivot 4", "hold waypointyListBox 0 Nastavit jako aktivní", "wait 0.5", "hold waypointyListBox 0 Upravit");
            Assert.Contains("PageTitle: upravit waypoint", uprava);
            Assert.Contains("waypointJmenoTextBox: [Parkoviště]", uprava);
            t.Udelej("type waypointJmenoTextBox Brána", "type waypointPopisTextBox Vchod", "back");
            // Leaving with back discards the edits.
            Assert.Equal(("Parkoviště", "Parkoviště u brány"), (App.aktkeska.waypointy[0].nazevwaypointu, App.aktkeska.waypointy[0].popiswaypointu));
            t.Udelej("hold waypointyListBox 0 Upravit", "type waypointJmenoTextBox Brána", "type waypointPopisTextBox Vchod", "type waypointSirkaTextBox 50.0915", "bar uložit");
            // 0.0915 × 60 = 5.490'.
            Assert.Contains("| Brána | N50° 5.490', E14° 24.060' | 1.86 km", t.Udelej("wait 0.5"));
            Waypoint_Class ulozeny = Praha.kesky.Single(k => k.gckod == "GC1BBBB").waypointy[0];
            Assert.Equal(("Brána", "Vchod"), (ulozeny.nazevwaypointu, ulozeny.popiswaypointu));
            Assert.Equal(new GeoCoordinate(50.0915, 14.401), ulozeny.souradnicewaypointu);
            // Editing the active waypoint also moves the active target.
            Assert.Equal(new GeoCoordinate(50.0915, 14.401), App.aktkeska.aktivniwaypoint);
        }

        [Fact]
        public void U17_SmazaniWaypointu_UlozeniANavratCileNaKesku()
        {
            Telefon t = Telefon.Zapni("ok\nok");
            t.Importuj();
            t.OtevriKesku(Hrad);
            t.Udelej("bar mapa", "tap mapa 1", "wait 0.5", "tap Smazat", "back", "wait 0.5");
            Assert.Equal("1.81 km", t.Prvek<TextBlock>("vzdalenostTextBlock").Text);
            Assert.Equal("Cíl", Praha.kesky.Single(k => k.gckod == "GC1BBBB").waypointy.Single().nazevwaypointu);
            t.Udelej("tap GPSPivot 4", "hold waypointyListBox 0 Nastavit jako aktivní", "wait 0.5", "hold waypointyListBox 0 Smazat");
            Assert.Empty(Praha.kesky.Single(k => k.gckod == "GC1BBBB").waypointy);
            // Deleting the active waypoint returns the target to the cache's coordinates.
            Assert.Equal(App.aktkeska.souradnice, App.aktkeska.aktivniwaypoint);
            Assert.Contains("Výchozí souřadnice", t.Udelej("tap GPSPivot 0", "wait 0.5"));
            Assert.Equal("1.81 km", t.Prvek<TextBlock>("vzdalenostTextBlock").Text);
        }

        [Fact]
        public void U18_MapaSeznamu_PushpinyZalozkyPoctyADetailKesky()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            string mapa = t.Udelej("tap seznamyListBox 0", "tap seznamKesekPivot 2", "bar mapa");
            // The counts cover every type, while the pins show only the current tab's caches plus
            // the position.
            Assert.Contains("mapaUdajeTextBlock: Tradiční: 1, Multi: 1, Unknown: 1, Earth: 1", mapa);
            Assert.Contains("pushpin [0] 50.09000, 14.40000", mapa);
            Assert.Contains("pushpin [1] 50.08000, 14.42000", mapa);
            Assert.DoesNotContain("pushpin [2]", mapa);
            Assert.Contains("detailyListBox: \n  [0] Hrad | GC1BBBB", t.Udelej("tap mapa 0"));
            Assert.Contains("== AktKeska ==", t.Udelej("tap detailyListBox 0"));
            Assert.Contains("| Parkoviště | N50° 5.460', E14° 24.060' | 1.83 km", t.Udelej("wait 0.5", "tap GPSPivot 4"));
            Assert.Equal("GC1BBBB", App.aktkeska.gckod);
            t.Udelej("quit");
            string bezFixu = Telefon.Restartuj().Udelej("tap seznamyListBox 0", "tap seznamKesekPivot 1", "bar skryj nalezené kešky", "bar mapa");
            // With no fix, the list map centres on a fixed default point.
            Assert.Contains("centre 49.74370, 15.33860", bezFixu);
        }

        [Fact]
        public void U19_MapaKesky_PushpinyCilCentrovaniKruhTrasaAMod()
        {
            Telefon t = Telefon.Zapni();
            t.Importuj();
            t.OtevriKesku(Hrad);
            string mapa = t.Udelej("bar mapa");
            Assert.Contains("KeskaWaypointImage: /Images/kesky/multi.png", mapa);
            Assert.Contains("mapaUdajeTextBlock: Hrad (O:3/T:2.5)", mapa);
            // The centre is the midpoint of the cache at 50.09, 14.40 and the position at 50.08,
            // 14.42.
            Assert.Contains("centre 50.08500, 14.41000", mapa);
            // The ring has 361 points, so its first point is repeated at the end.
            Assert.Contains("pushpin [0] 50.09000, 14.40000\npushpin [1] 50.09100, 14.40100\npushpin [2] 50.08000, 14.42000\nMapPolygon of 361 points", mapa);
            Assert.Contains("mapaUdajeTextBlock: Parkoviště (Parking Area)", t.Udelej("tap mapa 1"));
            Assert.Equal(new GeoCoordinate(50.091, 14.401), App.aktkeska.aktivniwaypoint);
            // With the parking active, the midpoint is (50.091 + 50.08) / 2 = 50.0855 and (14.401
            // + 14.42) / 2 = 14.4105.
            Assert.Contains("centre 50.08550, 14.41050", t.Udelej("bar vycentrovat"));
            // The route line appears only after a new fix.
            Assert.Contains("pushpin [2] 50.08050, 14.42050\nMapPolygon of 361 points\nMapPolyline of 1 points", t.Udelej("gps 50.0805 14.4205 5", "wait 0.5"));
            Assert.Contains("1.80 km", t.Udelej("tap mapa 0", "wait 0.5"));
            string letecka = t.Udelej("bar Foto-mapa");
            Assert.Contains("AerialMode", letecka);
            Assert.Contains("Mapa ulic", letecka);
            t.Udelej("quit");
            t = Telefon.Restartuj();
            t.OtevriKesku(Hrad);
            // Before a new fix after a restart, the map centres on the cache itself.
            Assert.Contains("centre 50.09000, 14.40000", t.Udelej("bar mapa"));
            Assert.Contains("pushpin [2] 50.08050, 14.42050", t.Udelej("gps 50.0805 14.4205 5", "wait 0.5"));
            Assert.InRange(App.aktkeska.azimut, 295, 320);
        }

        [Fact]
        public void U20_Nastaveni_PresnostAPrahPohybuUlozeneIPoRestartu()
        {
            Telefon t = Telefon.Zapni();
            string presnost = t.Udelej("bar nastavení", "tap vysokaCiVychoziPresnost");
            Assert.Contains("[x] přesnost GPS: vysoká přesnost", presnost);
            Assert.Contains("Varování! změna se projeví až po restartu programu", presnost);
            // Toggling back to the starting value removes the warning.
            Assert.DoesNotContain("Varování!", t.Udelej("tap vysokaCiVychoziPresnost", "tap vysokaCiVychoziPresnost"));
            t.Udelej("tap pozadovanaPresnost 2");
            // The movement threshold takes effect at once, but accuracy changes only after a
            // restart.
            Assert.Equal(30, App.gps.MovementThreshold);
            t.Udelej("quit");

            Telefon.Restartuj();
            Assert.Equal(GeoPositionAccuracy.High, App.gps.DesiredAccuracy);
            Assert.Equal(30, App.gps.MovementThreshold);
        }

        [Fact]
        public void U21_TlacitkoZpet_PanelyNejdrivPakDotaz()
        {
            // The answers are: cancel the quit, accept leaving without saving, then accept the
            // final quit.
            Telefon t = Telefon.Zapni("cancel\nok\nok");
            t.Importuj();
            t.Udelej("hold seznamyListBox 0 Přejmenovat", "type prejmenujTextBox brno", "back");
            // Back first closes the rename panel, without renaming.
            Assert.DoesNotContain("prejmenujButton", t.Obrazovka);
            Assert.Contains("[0] praha ", t.Obrazovka);
            Assert.Contains("Ukončit aplikaci? chcete opravdu ukončit aplikaci?", t.Udelej("back"));
            Assert.Equal("MainPage", t.Stranka.GetType().Name);
            t.OtevriKesku(Hrad);
            Assert.Contains("Zpět vrátit se bez uložení?", t.Udelej("bar přidat waypoint", "back"));
            Assert.Equal("AktKeska", t.Stranka.GetType().Name);
            t.Udelej("bar mapa", "tap mapa 1", "back");
            Assert.Equal("Mapa", t.Stranka.GetType().Name);
            // Back on the map first hides the detail panel instead of leaving the page.
            Assert.Equal(Visibility.Collapsed, t.Prvek<StackPanel>("detailyWaypointStackPanel").Visibility);
            t.Udelej("back", "back", "back", "back");
            Assert.True(t.Zavrena);
        }
    }
}
