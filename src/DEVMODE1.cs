/*
 * Declares a value type whose fields follow, in order, the members of the Win32 DEVMODE structure,
 * so that it can be marshalled to native code. The two name fields are marshalled as fixed-width
 * character buffers inside the struct.
 */
using System.Runtime.InteropServices;

public struct DEVMODE1 { 
/// <summary>
/// ByValTStr with SizeConst 32 stores the name inline as a 32-character buffer rather than as a
/// pointer, so the struct keeps a fixed size.
/// </summary>
[MarshalAs(UnmanagedType.ByValTStr,SizeConst=32)] 
public string dmDeviceName; 
public short dmSpecVersion;
public short dmDriverVersion; 
public short dmSize; 
public short dmDriverExtra; 
public int  dmFields;
public short dmOrientation; 
public short dmPaperSize; 
public short dmPaperLength; 
public short dmPaperWidth; 
public short dmScale; 
public short dmCopies; 
public short dmDefaultSource;
/// <summary>
/// These seven shorts sit on one line, but their order still fixes their native offsets, so they
/// must stay in this order.
/// </summary>
public short dmPrintQuality; public short dmColor; public short dmDuplex; public short dmYResolution; public short dmTTOption; public short dmCollate;
[MarshalAs(UnmanagedType.ByValTStr,SizeConst=32)] 
public string dmFormName; 
public  short dmLogPixels; 
public short dmBitsPerPel; 
public int dmPelsWidth; 
public int dmPelsHeight;
public int dmDisplayFlags; 
public int dmDisplayFrequency; 
public int dmICMMethod; 
public int dmICMIntent; 
public int dmMediaType; 
public int dmDitherType; 
public int dmReserved1;
public int dmReserved2; 
public int dmPanningWidth;
public int dmPanningHeight; 
}
