// Stand-in for the MediaInfoLib wrapper: the members TVToolsLocalDatabase calls, handed on to the
// native MediaInfo library's C interface (libmediainfo.so.0, Debian package libmediainfo0v5),
// whose "A" functions take and give UTF-8 strings.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace MediaInfoLib
{
    public enum StreamKind
    {
        General,
        Video,
        Audio,
        Text,
        Other,
        Image,
        Menu,
    }

    public class MediaInfo : IDisposable
    {
        const string Lib = "libmediainfo.so.0";
        const int InfoText = 1;

        [DllImport(Lib)] static extern IntPtr MediaInfoA_New();
        [DllImport(Lib)] static extern void MediaInfoA_Delete(IntPtr handle);
        [DllImport(Lib)] static extern UIntPtr MediaInfoA_Open(IntPtr handle, byte[] fileName);
        [DllImport(Lib)] static extern void MediaInfoA_Close(IntPtr handle);
        [DllImport(Lib)] static extern IntPtr MediaInfoA_GetI(IntPtr handle, int streamKind, UIntPtr streamNumber, UIntPtr parameter, int kindOfInfo);
        [DllImport(Lib)] static extern IntPtr MediaInfoA_Option(IntPtr handle, byte[] option, byte[] value);

        IntPtr handle;

        public MediaInfo()
        {
            handle = MediaInfoA_New();
        }

        ~MediaInfo()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero) MediaInfoA_Delete(handle);
            handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        // 1 when the file was opened, 0 when not.
        public int Open(string fileName)
        {
            return (int)MediaInfoA_Open(handle, Utf8(fileName)).ToUInt32();
        }

        public void Close()
        {
            MediaInfoA_Close(handle);
        }

        public string Get(StreamKind streamKind, int streamNumber, int parameter)
        {
            return FromUtf8(MediaInfoA_GetI(handle, (int)streamKind, (UIntPtr)(uint)streamNumber, (UIntPtr)(uint)parameter, InfoText));
        }

        public string Option(string option, string value)
        {
            return FromUtf8(MediaInfoA_Option(handle, Utf8(option), Utf8(value)));
        }

        static byte[] Utf8(string s)
        {
            return Encoding.UTF8.GetBytes((s ?? "") + "\0");
        }

        static string FromUtf8(IntPtr p)
        {
            if (p == IntPtr.Zero) return "";
            var bytes = new List<byte>();
            for (int i = 0; ; i++)
            {
                byte b = Marshal.ReadByte(p, i);
                if (b == 0) break;
                bytes.Add(b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
