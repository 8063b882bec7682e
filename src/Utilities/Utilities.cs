using System;
using QuanoVio.Models;
using Xamarin.Forms;

namespace QuanoVio.Utilities
{
    public static class Utilities
    {
        /// <summary>
        /// Subscribes to the message named after the event, sent with MessagingCenter.Send&lt;object, T&gt;.
        /// </summary>
        public static void Subscribe<T>(object subscriber, Events message, Action<T> callback)
        {
            MessagingCenter.Subscribe<object, T>(subscriber, message.ToString(), (sender, args) => callback(args));
        }
    }
}
