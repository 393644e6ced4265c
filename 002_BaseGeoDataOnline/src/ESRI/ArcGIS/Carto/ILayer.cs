using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ESRI.ArcGIS.Carto {

	/// <summary>
	/// COM interop view of a map layer, exposing its display name only.
	/// </summary>
	[Guid("34C20002-4D3C-11D0-92D8-00805F7C28B0")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeIdentifier]
	[ComImport]
	public interface ILayer {
		[DispId(1610678272)]
		string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}
	}
}
