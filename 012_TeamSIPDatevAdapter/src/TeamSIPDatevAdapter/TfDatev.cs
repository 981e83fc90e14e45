/*
 * Exposes the adapter to the DATEV CTI control through COM, forwarding Dial, Drop and GetCallData
 * to the TfAdapter passed to the constructor.
 */
using Datev.Cti.Buddylib;
using log4net;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.Marshal;

namespace TeamSIPDatevAdapter
{
    /**
     * @brief Diese Klasse implementiert die Schnittstelle vom DATEV CTI Buddy-Control zum TeamSIP Adapter. Die Methodennamen der bereitzustellenden Schnittstelle sind festgelegt und können nicht
     * verändert werden.
    **/
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D8CA0C15-8585-494A-93DF-07D706629793")]
    [ProgId("TeamSIPDatevAdapter.TfDatev")]
    class TfDatev : IDatevCtiControl, IDatevCtiHistory
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private TfAdapter Adapter;

        public TfDatev(TfAdapter adapter)
        {
            log.Debug("");
            Adapter = adapter;
        }

        public void Dial(object pCallData)
        {
            log.Debug("");
            // The as-cast yields null when another type is passed, and that null is forwarded
            // unchanged.
            IDatevCtiData callData = pCallData as IDatevCtiData;
            Adapter.OnDial(ref callData);
        }
        public void Drop(object pCallData)
        {
            log.Debug("");
            IDatevCtiData callData = pCallData as IDatevCtiData;
            Adapter.OnDrop(ref callData);
        }
        public void GetCallData(object pCallData)
        {
            log.Debug("");
            // Here the object must be the concrete CallData class, not only the interface, or null
            // is passed on.
            CallData callData = pCallData as CallData;
            Adapter.OnGetCallData(ref callData);
        }
    }
}
