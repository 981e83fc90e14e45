using System.ComponentModel;

namespace XMPPMessenger.Model.DTO
{
    /// <summary>
    /// One status text in the presence menu; Active marks the one in use.
    /// </summary>
    public class PresenceMenuItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Label { get; set; }

        private bool active;
        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Active)));
            }
        }

        public PresenceMenuItem(string label, bool active)
        {
            Label = label;
            this.active = active;
        }
    }
}
