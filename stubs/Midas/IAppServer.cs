// Stand-in for the MIDAS type library's IAppServer interface, which no registry serves: only the
// seven members that KNmPrple implements, written from KNmPrple's own signatures.
using System.Runtime.InteropServices;

namespace Midas
{
    public interface IAppServer
    {
        object AS_ApplyUpdates([MarshalAs(UnmanagedType.BStr), In] string ProviderName, [In] object Delta, [In] int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords([MarshalAs(UnmanagedType.BStr), In] string ProviderName, [In] int Count, out int RecsOut, [In] int Options, [MarshalAs(UnmanagedType.BStr), In] string CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest([MarshalAs(UnmanagedType.BStr), In] string ProviderName, [In] object Data);
        object AS_GetProviderNames();
        object AS_GetParams([MarshalAs(UnmanagedType.BStr), In] string ProviderName, ref object OwnerData);
        object AS_RowRequest([MarshalAs(UnmanagedType.BStr), In] string ProviderName, [In] object Row, [In] int RequestType, ref object OwnerData);
        void AS_Execute([MarshalAs(UnmanagedType.BStr), In] string ProviderName, [MarshalAs(UnmanagedType.BStr), In] string CommandText, ref object Params, ref object OwnerData);
    }
}
