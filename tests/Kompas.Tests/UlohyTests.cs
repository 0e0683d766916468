using Xunit;

namespace Kompas.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, through the app's pages on the phone.
    /// </summary>
    public class UlohyTests
    {
        [Fact]
        public void Start_UkazeHlavniStrankuBezSeznamu()
        {
            Phone.Phone telefon = Telefon.Zapni();

            string obrazovka = telefon.Screen();
            Assert.StartsWith("== MainPage ==", obrazovka);
            Assert.Contains("nenalezenyTextBlock: žádné seznamy kešek", obrazovka);
            Assert.Contains("GPS: inicializace", obrazovka);
        }
    }
}
