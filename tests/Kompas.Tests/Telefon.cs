using System.IO;
using System.IO.IsolatedStorage;
using Kompas;
using Xunit;

// The app's static state is shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Kompas.Tests
{
    /// <summary>
    /// Starts the app on the phone (stubs/Phone) as its start command does.
    /// </summary>
    static class Telefon
    {
        /// <summary>
        /// A first start: a clean isolated store. Answers are the lines that OK/Cancel boxes read.
        /// </summary>
        public static Phone.Phone Zapni(string odpovedi = "")
        {
            using (IsolatedStorageFile uloziste = IsolatedStorageFile.GetUserStoreForApplication()) uloziste.Remove();
            return Restartuj(odpovedi);
        }

        /// <summary>
        /// A new run of the app over what the last one stored, with App's statics as a new process has them.
        /// </summary>
        public static Phone.Phone Restartuj(string odpovedi = "")
        {
            App.gps = null;
            App.aktPozice = new GPSPozice_Class();
            App.aktSeznam = new SeznamKesek_Class();
            App.aktkeska = new Keska_Class();
            App.ZmenaNastala = false;
            var telefon = new Phone.Phone(new StringReader(odpovedi), TextWriter.Null);
            telefon.Start();
            return telefon;
        }
    }
}
