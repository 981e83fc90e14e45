// Stands in for the Outlook add-in runtime (Microsoft.Office.Tools.Outlook): Outlook loads an
// add-in through it, hands it the running Application, asks it for its ribbon and raises Startup
// and Shutdown. Outlook is a host program that isn't here; examples/OutlookHost does its part.
using System;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Outlook
{
    public class OutlookAddIn
    {
        public Microsoft.Office.Interop.Outlook.Application Application { get; private set; }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>
        /// The add-in's ribbon; null when it has none.
        /// </summary>
        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        /// <summary>
        /// What Outlook does when it loads the add-in; gives the ribbon the add-in hands out.
        /// </summary>
        public IRibbonExtensibility Load(Microsoft.Office.Interop.Outlook.Application application)
        {
            Application = application;
            IRibbonExtensibility ribbon = CreateRibbonExtensibilityObject();
            Startup?.Invoke(this, EventArgs.Empty);
            return ribbon;
        }

        /// <summary>
        /// What Outlook does when it quits.
        /// </summary>
        public void Unload()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }
}
