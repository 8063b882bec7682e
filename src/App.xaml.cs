using QuanoVio.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    public partial class App : Application
    {
        static QuanoVioDatabase database;
        public static double ScreenWidth, ScreenHeight;
        public App()
        {
            InitializeComponent();

            // The app always opens on the splash screen.
            MainPage = new SplashScreen();
        }

        public static QuanoVioDatabase Database
        {
            get
            {
                // Built on first use and then reused, so every caller shares one QuanoVioDatabase
                // over QuanoVioDb.db3 in the app's local data folder.
                if (database == null)
                {
                    database = new QuanoVioDatabase(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "QuanoVioDb.db3"));
                }
                return database;
            }
        }
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
