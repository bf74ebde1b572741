/*
 * Declares the card library's entry points as static extern methods. Each byte[] reaches the
 * library as a pointer to the pinned array, so whatever the library writes lands in the caller's
 * buffer. Every call returns an int code except selectReaderRD, which returns the card handle that
 * the card-level calls take.
 */
using System;
using System.Runtime.InteropServices;

namespace RDNIDWRAPPER
{
    /// <summary>
    /// Binding to the card library: the *RD and *DD calls are in RDNIDLib.dll, the *ZD calls in
    /// ZDNIDLib.dll. Text goes in and out as code page 874 bytes.
    /// </summary>
    class RDNID
    {
        const string RD = "RDNIDLib.dll";
        const string ZD = "ZDNIDLib.dll";

        [DllImport(RD)] public static extern int openNIDLibRD(byte[] licFile);
        [DllImport(RD)] public static extern int closeNIDLibRD();
        /// <summary>
        /// Passed by reference so that the library can write the handle into the caller's variable.
        /// </summary>
        [DllImport(RD)] public static extern int getNIDLibHandleDD(ref IntPtr libHandle);
        [DllImport(RD)] public static extern int getReaderListRD(byte[] readerList, int size);
        [DllImport(RD)] public static extern IntPtr selectReaderRD(byte[] readerName);
        [DllImport(RD)] public static extern int deselectReaderRD(IntPtr card);
        [DllImport(RD)] public static extern int connectCardRD(IntPtr card);
        [DllImport(RD)] public static extern int disconnectCardRD(IntPtr card);
        [DllImport(RD)] public static extern int getNIDNumberRD(IntPtr card, byte[] number);
        [DllImport(RD)] public static extern int getNIDTextRD(IntPtr card, byte[] text, int size);
        [DllImport(RD)] public static extern int getATextDD(IntPtr card, byte[] text, int size);
        /// <summary>
        /// The library reports the photo's length through size, which the caller need not set
        /// beforehand.
        /// </summary>
        [DllImport(RD)] public static extern int getNIDPhotoRD(IntPtr card, byte[] photo, out int size);
        [DllImport(RD)] public static extern int getSoftwareInfoRD(byte[] info);
        [DllImport(RD)] public static extern int getLicenseInfoRD(byte[] info);
        [DllImport(RD)] public static extern int updateLicenseFileRD(byte[] licFile);
        [DllImport(RD)] public static extern int getRidDD(IntPtr card, byte[] rid);
        [DllImport(ZD)] public static extern int attachLibZD(IntPtr libHandle);
        [DllImport(ZD)] public static extern int getSoftwareInfoZD(byte[] info);
        [DllImport(ZD)] public static extern int getSTextZD(IntPtr card, byte[] request, byte[] text);
    }
}
