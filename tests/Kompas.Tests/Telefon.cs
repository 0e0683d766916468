using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.Phone.Controls;
using Xunit;

// The app's static state is shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Kompas.Tests
{
    /// <summary>
    /// The app on the phone (stubs/Phone), started as its start command does; Udelej types commands
    /// and gives back what the phone printed.
    /// </summary>
    sealed class Telefon
    {
        readonly StringWriter vystup = new StringWriter();
        readonly Phone.Phone telefon;

        Telefon(string odpovedi)
        {
            telefon = new Phone.Phone(new StringReader(odpovedi), vystup);
            telefon.Start();
        }

        /// <summary>
        /// A first start on a clean isolated store; odpovedi are the lines that OK/Cancel boxes read.
        /// </summary>
        public static Telefon Zapni(string odpovedi = "")
        {
            using (IsolatedStorageFile uloziste = IsolatedStorageFile.GetUserStoreForApplication()) uloziste.Remove();
            return Restartuj(odpovedi);
        }

        /// <summary>
        /// A new run over what the last one stored, with App's statics as a new process has them.
        /// </summary>
        public static Telefon Restartuj(string odpovedi = "")
        {
            App.gps = null;
            App.aktPozice = new GPSPozice_Class();
            App.aktSeznam = new SeznamKesek_Class();
            App.aktkeska = new Keska_Class();
            App.ZmenaNastala = false;
            return new Telefon(odpovedi);
        }

        public PhoneApplicationPage Stranka => telefon.Page;
        public bool Zavrena => telefon.Closed;
        public string Obrazovka => telefon.Screen();
        public T Prvek<T>(string nazev) => (T)Stranka.FindName(nazev);

        public string Udelej(params string[] prikazy)
        {
            vystup.GetStringBuilder().Clear();
            foreach (string prikaz in prikazy) telefon.Do(prikaz);
            return vystup.ToString();
        }

        /// <summary>
        /// A fix at 50.08 14.42, then the list NAZEV.gpx imported from the test server.
        /// </summary>
        public string Importuj(string nazev = "praha") =>
            Udelej("gps 50.08 14.42 10", "type adresaTextBox " + Server.Adresa + nazev + ".gpx", "tap importujButton") + CekejNa("importujButton: (importovat)\n");

        /// <summary>
        /// Lets a download end: waits in real time until the screen shows TEXT, so the timers' clock
        /// stays where it was.
        /// </summary>
        public string CekejNa(string text)
        {
            string vse = "";
            for (int i = 0; i < 200 && !vse.Contains(text); i++)
            {
                System.Threading.Thread.Sleep(25);
                vse += Udelej("wait 0");
            }
            return vse;
        }

        /// <summary>
        /// The list "praha" opened and its cache INDEX (by distance: Orloj, Šifra, Hrad, Skála) shown.
        /// </summary>
        public string OtevriKesku(int index) => Udelej("tap seznamyListBox 0", "tap seznamVsechKesekListBox " + index);

        public static bool Existuje(string soubor)
        {
            using (IsolatedStorageFile uloziste = IsolatedStorageFile.GetUserStoreForApplication()) return uloziste.FileExists(soubor);
        }

        public static SeznamKesek_Class Ulozeny(string nazev)
        {
            using (IsolatedStorageFile uloziste = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream soubor = uloziste.OpenFile("kesky/" + nazev + ".xml", FileMode.Open))
                return (SeznamKesek_Class)new XmlSerializer(typeof(SeznamKesek_Class)).Deserialize(soubor);
        }
    }

    /// <summary>
    /// Serves the test list over HTTP on 127.0.0.1, on a free port: any *.gpx name gives Data/praha.gpx,
    /// but nenalezeno.gpx is a 404, rozbity.gpx isn't GPX, pomalu.gpx comes after two seconds and
    /// prerusene.gpx sends its first bytes, then the rest after two seconds.
    /// </summary>
    static class Server
    {
        public static readonly string Adresa = Spust();

        static string Spust()
        {
            var volny = new TcpListener(IPAddress.Loopback, 0);
            volny.Start();
            string adresa = "http://127.0.0.1:" + ((IPEndPoint)volny.LocalEndpoint).Port + "/";
            volny.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(adresa);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext pozadavek = await listener.GetContextAsync();
                    _ = Task.Run(() => Odpovez(pozadavek));
                }
            });
            return adresa;
        }

        static async Task Odpovez(HttpListenerContext pozadavek)
        {
            string soubor = pozadavek.Request.Url.Segments.Last();
            try
            {
                if (soubor == "pomalu.gpx") await Task.Delay(2000);
                if (soubor == "nenalezeno.gpx") pozadavek.Response.StatusCode = 404;
                else
                {
                    byte[] obsah = soubor == "rozbity.gpx" ? Encoding.UTF8.GetBytes("<gpx>") : File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "praha.gpx"));
                    pozadavek.Response.ContentLength64 = obsah.Length;
                    int zacatek = 0;
                    if (soubor == "prerusene.gpx")
                    {
                        await pozadavek.Response.OutputStream.WriteAsync(obsah, 0, zacatek = 100);
                        await Task.Delay(2000);
                    }
                    await pozadavek.Response.OutputStream.WriteAsync(obsah, zacatek, obsah.Length - zacatek);
                }
                pozadavek.Response.Close();
            }
            catch (Exception)
            {
                // The phone cancelled the download.
            }
        }
    }
}
