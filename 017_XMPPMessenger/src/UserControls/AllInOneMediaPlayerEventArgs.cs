/*
 * Event data that carries a file path and an arbitrary tag object, both set after construction.
 */
using System;

namespace XMPPMessenger.UserControls
{
    public class AllInOneMediaPlayerEventArgs : EventArgs
    {
        public AllInOneMediaPlayerEventArgs()
        {
        }

        public string Filepath { get; set; }

        public object Tag { get; set; }
    }
}
