/*
 * Creates notices and keeps them in an ObservableCollection that views can bind to. Add and Remove
 * change that collection through RunOnUi, so callers on any thread only touch it on the WPF
 * dispatcher thread, or inline when there is no application.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// The notices shown at the top of the main window.
    /// </summary>
    public class AppInformationManager
    {
        public enum AppInformationType
        {
            Info,
            Warning,
            Error
        }

        /// <summary>
        /// Manual: the notice stays until it is removed (clicked).
        /// </summary>
        public enum AppInformationDestructMode
        {
            Manual
        }

        public ObservableCollection<IAppInformation> AppInformations { get; } = new ObservableCollection<IAppInformation>();

        /// <summary>
        /// With unique set, a notice of the same text already shown is not added again.
        /// </summary>
        public IAppInformation Add(string text, AppInformationType type, bool unique, AppInformationDestructMode destructMode)
        {
            // Matching is by Text alone with ordinal ==, so an already shown notice of another
            // type or mode is returned in place of a new one.
            if (unique)
            {
                var shown = AppInformations.FirstOrDefault(a => a.Text == text);
                if (shown != null)
                    return shown;
            }

            // Warnings become AppWarning; Info and Error become AppInformationBase, with Type
            // overriding its Warning default.
            IAppInformation info = type == AppInformationType.Warning
                ? new AppWarning(text, destructMode)
                : new AppInformationBase(text, destructMode) { Type = type };
            RunOnUi(() => AppInformations.Add(info));
            return info;
        }

        public void Remove(IAppInformation appInformation)
        {
            RunOnUi(() => AppInformations.Remove(appInformation));
        }

        private static void RunOnUi(Action action)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            // Dispatcher.Invoke blocks until the UI thread has run the action, so the notice is
            // already in the collection when Add returns.
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }
    }

    public class AppInformationBase : IAppInformation
    {
        public string Text { get; set; }
        public DateTime CreationTime { get; set; } = DateTime.Now;
        public AppInformationManager.AppInformationDestructMode DestructMode { get; set; }
        public AppInformationManager.AppInformationType Type { get; set; } = AppInformationManager.AppInformationType.Warning;

        public AppInformationBase(string text, AppInformationManager.AppInformationDestructMode destructMode)
        {
            Text = text;
            DestructMode = destructMode;
        }
    }
}
