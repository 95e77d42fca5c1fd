// Stand-in for Acr.UserDialogs: the dialog contract and the configs the app fills. The platform head
// (here the phone stand-in) sets UserDialogs.Instance to what shows the dialogs and takes answers.
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// This declares only the members the app calls; the library's IUserDialogs also has others,
    /// such as ActionSheet, Prompt, Login and AlertAsync.
    /// </summary>
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);

        IDisposable Alert(AlertConfig config);

        IDisposable Confirm(ConfirmConfig config);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);

        IDisposable Toast(string title, TimeSpan? dismissTimer = null);

        IDisposable Toast(ToastConfig config);

        void ShowLoading(string title = null);

        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    public enum ToastPosition
    {
        Top,
        Bottom
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }
        public Color? MessageTextColor { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
        public ToastPosition Position { get; private set; } = ToastPosition.Bottom;

        public ToastConfig SetPosition(ToastPosition position)
        {
            Position = position;
            return this;
        }
    }
}
