using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ESRI.ArcGIS.Carto {

	/// <summary>
	/// COM interop view of a layer that contains child layers.
	/// </summary>
	[Guid("BA119BC4-939A-11D2-A2F4-080009B6F22B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeIdentifier]
	[ComImport]
	public interface ICompositeLayer {
		[DispId(1610678272)]
		int Count
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		/// <summary>
		/// Index runs from 0 to Count-1.
		/// </summary>
		[DispId(1610678273)]
		[IndexerName("Layer")]
		ILayer this[[In] int Index]
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
