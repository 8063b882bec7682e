// Stand-in for the Acr.UserDialogs package: a loading state that others can read (IsLoading,
// LoadingTitle), and alerts and confirms shown through Application.Current.MainPage.DisplayAlert,
// so whoever answers Xamarin.Forms alerts answers these too.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
    }

    public interface IProgressDialog : IDisposable
    {
    }

    public interface IUserDialogs
    {
        bool IsLoading { get; }
        string LoadingTitle { get; }
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading(string title = null, MaskType? maskType = null);
        IDisposable Alert(AlertConfig config);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new FormsUserDialogs();
    }

    internal class FormsUserDialogs : IUserDialogs
    {
        public bool IsLoading { get; private set; }
        public string LoadingTitle { get; private set; }

        /// <summary>
        /// Only records the title and sets IsLoading, and maskType is ignored; unlike
        /// Acr.UserDialogs, which shows a loading dialog, nothing is drawn on screen.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            LoadingTitle = title;
            IsLoading = true;
        }

        public void HideLoading()
        {
            IsLoading = false;
            LoadingTitle = null;
        }

        public IProgressDialog Loading(string title = null, MaskType? maskType = null)
        {
            ShowLoading(title, maskType);
            return new Disposer(HideLoading);
        }

        public IDisposable Alert(AlertConfig config)
        {
            // Not awaited: the caller goes on while the alert waits for its answer. A Forms alert
            // cannot be closed from code, so disposing the result does nothing.
            _ = Application.Current.MainPage.DisplayAlert(config.Title, config.Message, config.OkText);
            return new Disposer(() => { });
        }

        /// <summary>
        /// The cancel token is ignored here, whereas Acr.UserDialogs closes the confirm when the
        /// token is cancelled.
        /// </summary>
        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            return Application.Current.MainPage.DisplayAlert(config.Title, config.Message, config.OkText, config.CancelText);
        }

        class Disposer : IProgressDialog
        {
            readonly Action onDispose;

            public Disposer(Action onDispose)
            {
                this.onDispose = onDispose;
            }

            public void Dispose()
            {
                onDispose();
            }
        }
    }
}
