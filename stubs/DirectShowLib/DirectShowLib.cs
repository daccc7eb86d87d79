// Small replacement for DirectShowLib (open-source .NET interop for Windows DirectShow, not served by the
// registry): only the members Ixtelin.GameCaster calls for capture-card input routing. The interfaces are
// the DirectShow COM interfaces (IIDs and vtable order as in the Windows SDK headers); the devices are
// enumerated through the system device enumerator. Works on Windows only, where DirectShow exists.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    public enum PhysicalConnectorType
    {
        Video_Tuner = 1,
        Video_Composite,
        Video_SVideo,
        Video_RGB,
        Video_YRYBY,
        Video_SerialDigital,
        Video_ParallelDigital,
        Video_SCSI,
        Video_AUX,
        Video_1394,
        Video_USB,
        Video_VideoDecoder,
        Video_VideoEncoder,
        Video_SCART,
        Video_Black,
        /// <summary>
        /// Of the audio connector types, this stub names only Audio_Tuner, while DirectShowLib's
        /// enum also names Audio_Line and the other audio kinds. A crossbar pin of those kinds
        /// comes back from get_CrossbarPinInfo as an unnamed numeric value here.
        /// </summary>
        Audio_Tuner = 0x1000,
    }

    /// <summary>A GUID passed by pointer, so that null can be passed too.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public class DsGuid
    {
        [FieldOffset(0)]
        private Guid guid;

        public DsGuid(Guid g)
        {
            guid = g;
        }
    }

    public static class FindDirection
    {
        public static readonly DsGuid UpstreamOnly = new DsGuid(new Guid("AC798BE0-98E3-11d1-B3F1-00AA003761C5"));
    }

    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    /// <summary>
    /// IBaseFilter declares no methods in this stub, unlike DirectShowLib's. It can only be passed
    /// on as an interface pointer, for example to AddFilter or FindInterface, and cannot be called.
    /// </summary>
    [ComImport, Guid("56a86895-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBaseFilter
    {
    }

    [ComImport, Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGraphBuilder
    {
        [PreserveSig]
        int AddFilter([In] IBaseFilter pFilter, [In, MarshalAs(UnmanagedType.LPWStr)] string pName);
    }

    [ComImport, Guid("93E5A4E0-2D50-11d2-ABFA-00A0C9C6E38D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICaptureGraphBuilder2
    {
        [PreserveSig]
        int SetFiltergraph([In] IGraphBuilder pfg);

        [PreserveSig]
        int GetFiltergraph([Out] out IGraphBuilder ppfg);

        [PreserveSig]
        int SetOutputFileName([In, MarshalAs(UnmanagedType.LPStruct)] Guid pType, [In, MarshalAs(UnmanagedType.LPWStr)] string lpstrFile, [Out] out IBaseFilter ppbf, [Out] out IntPtr ppSink);

        [PreserveSig]
        int FindInterface([In, MarshalAs(UnmanagedType.LPStruct)] DsGuid pCategory, [In, MarshalAs(UnmanagedType.LPStruct)] DsGuid pType, [In] IBaseFilter pbf, [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid, [Out, MarshalAs(UnmanagedType.IUnknown)] out object ppint);
    }

    [ComImport, Guid("C6E13380-30AC-11d0-A18C-00A0C9118956"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMCrossbar
    {
        [PreserveSig]
        int get_PinCounts([Out] out int OutputPinCount, [Out] out int InputPinCount);

        [PreserveSig]
        int CanRoute([In] int OutputPinIndex, [In] int InputPinIndex);

        [PreserveSig]
        int Route([In] int OutputPinIndex, [In] int InputPinIndex);

        [PreserveSig]
        int get_IsRoutedTo([In] int OutputPinIndex, [Out] out int InputPinIndex);

        [PreserveSig]
        int get_CrossbarPinInfo([In, MarshalAs(UnmanagedType.Bool)] bool IsInputPin, [In] int PinIndex, [Out] out int PinIndexRelated, [Out] out PhysicalConnectorType PhysicalType);
    }

    [ComImport, Guid("e436ebb3-524f-11ce-9f53-0020af0ba770")]
    public class FilterGraph
    {
    }

    [ComImport, Guid("BF87B6E1-8C27-11d0-B3F0-00AA003761C5")]
    public class CaptureGraphBuilder2
    {
    }

    [ComImport, Guid("62BE5D10-60EB-11d0-BD3B-00A0C911CE86")]
    internal class CreateDevEnum
    {
    }

    [ComImport, Guid("29840822-5B84-11D0-BD3B-00A0C911CE86"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICreateDevEnum
    {
        [PreserveSig]
        int CreateClassEnumerator([In, MarshalAs(UnmanagedType.LPStruct)] Guid pType, [Out] out IEnumMoniker ppEnumMoniker, [In] int dwFlags);
    }

    /// <summary>A DirectShow device of one category, by its moniker.</summary>
    public class DsDevice
    {
        public IMoniker Mon { get; private set; }

        public DsDevice(IMoniker mon)
        {
            Mon = mon;
        }

        /// <summary>The moniker's display name (holds the device path, e.g. with its USB VID/PID).</summary>
        public string DevicePath
        {
            get
            {
                string name = null;
                try
                {
                    Mon.GetDisplayName(null, null, out name);
                }
                catch (Exception)
                {
                }
                return name;
            }
        }

        public static DsDevice[] GetDevicesOfCat(Guid filterCategory)
        {
            var result = new List<DsDevice>();
            var devEnum = (ICreateDevEnum)new CreateDevEnum();
            IEnumMoniker enumMon;
            if (devEnum.CreateClassEnumerator(filterCategory, out enumMon, 0) == 0 && enumMon != null)
            {
                var mons = new IMoniker[1];
                while (enumMon.Next(1, mons, IntPtr.Zero) == 0)
                {
                    result.Add(new DsDevice(mons[0]));
                }
                Marshal.ReleaseComObject(enumMon);
            }
            Marshal.ReleaseComObject(devEnum);
            return result.ToArray();
        }
    }
}
