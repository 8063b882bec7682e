/*
 * Looks up the platform's IListenToSmsRetriever through DependencyService and calls it, doing
 * nothing when none is registered.
 */
using Xamarin.Forms;

namespace QuanoVio.Services
{
    public static class ListenToSMSRetriever
    {
        public static void ListenToSmsRetriever()
        {
            DependencyService.Get<IListenToSmsRetriever>()?.ListenToSmsRetriever();
        }

    }
}
