using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Carto {

	/// <summary>
	/// COM interop view of a layer that is backed by a feature class; it redeclares Name with `new`
	/// to satisfy interface dispatch ordering.
	/// </summary>
	[Guid("40A9E885-5533-11D0-98BE-00805F7CED21")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeIdentifier]
	[ComImport]
	public interface IFeatureLayer : ILayer {
		[DispId(1610678272)]
		new string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}

		/// <summary>
		/// Gives access to the layer's feature class, which can be read or replaced.
		/// </summary>
		[DispId(1610743808)]
		IFeatureClass FeatureClass
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: MarshalAs(UnmanagedType.Interface), In]
			set;
		}
	}
}
