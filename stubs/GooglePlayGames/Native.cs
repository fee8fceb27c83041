// Stand-in for Google Play Games plugin native layer (PInvoke holders, C wrapper): not the package itself; only the members this project calls.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.Cwrapper
{
    public static class CommonErrorStatus
    {
        /// <summary>Success codes are positive, errors negative.</summary>
        public enum ResponseStatus
        {
            VALID = 1,
            VALID_BUT_STALE = 2,
            ERROR_LICENSE_CHECK_FAILED = -1,
            ERROR_INTERNAL = -2,
            ERROR_NOT_AUTHORIZED = -3,
            ERROR_VERSION_UPDATE_REQUIRED = -4,
            ERROR_TIMEOUT = -5
        }
    }

    /// <summary>
    /// The video manager's C functions over a handle table in place of the native library.
    /// Host API: StandInAddResponse(status, capabilities) puts a capture-capabilities response in the
    /// table and returns its handle (capabilities: any record, null for none); StandInRecord(handle)
    /// gives the record a live handle refers to (null when unknown or disposed); StandInLiveHandles
    /// counts the handles not yet disposed.
    /// </summary>
    public static class VideoManager
    {
        private sealed class Response
        {
            public CommonErrorStatus.ResponseStatus Status;
            public object Capabilities;
        }

        private static readonly Dictionary<long, object> table = new Dictionary<long, object>();
        private static long nextHandle;

        public static IntPtr StandInAddResponse(CommonErrorStatus.ResponseStatus status, object capabilities)
        {
            return Add(new Response { Status = status, Capabilities = capabilities });
        }

        public static object StandInRecord(IntPtr handle)
        {
            lock (table)
            {
                object record;
                return table.TryGetValue(handle.ToInt64(), out record) ? record : null;
            }
        }

        public static int StandInLiveHandles
        {
            get
            {
                lock (table)
                {
                    return table.Count;
                }
            }
        }

        public static void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self)
        {
            Release(self.Handle);
        }

        public static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self)
        {
            return Get(self.Handle).Status;
        }

        /// <summary>A new handle to the response's capabilities, owned by the caller; zero when there are none.</summary>
        public static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self)
        {
            object capabilities = Get(self.Handle).Capabilities;
            return capabilities == null ? IntPtr.Zero : Add(capabilities);
        }

        internal static void Release(IntPtr handle)
        {
            lock (table)
            {
                table.Remove(handle.ToInt64());
            }
        }

        private static IntPtr Add(object record)
        {
            lock (table)
            {
                nextHandle++;
                table[nextHandle] = record;
                return new IntPtr(nextHandle);
            }
        }

        private static Response Get(IntPtr handle)
        {
            Response response = StandInRecord(handle) as Response;
            if (response == null)
            {
                throw new ArgumentException("No capture-capabilities response at handle " + handle);
            }
            return response;
        }
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    /// <summary>Owns one native handle and frees it once, on Dispose or finalization.</summary>
    public abstract class BaseReferenceHolder : IDisposable
    {
        private readonly HandleRef selfPointer;
        private bool disposed;

        public BaseReferenceHolder(IntPtr pointer)
        {
            if (pointer == IntPtr.Zero)
            {
                throw new InvalidOperationException("Attempted to wrap a null native pointer");
            }
            selfPointer = new HandleRef(this, pointer);
        }

        ~BaseReferenceHolder()
        {
            Dispose();
        }

        public HandleRef SelfPtr()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            return selfPointer;
        }

        protected abstract void CallDispose(HandleRef selfPointer);

        public void Dispose()
        {
            if (!disposed)
            {
                CallDispose(selfPointer);
                disposed = true;
                GC.SuppressFinalize(this);
            }
        }
    }

    public class NativeVideoCapabilities : BaseReferenceHolder
    {
        public NativeVideoCapabilities(IntPtr pointer) : base(pointer)
        {
        }

        protected override void CallDispose(HandleRef selfPointer)
        {
            GooglePlayGames.Native.Cwrapper.VideoManager.Release(selfPointer.Handle);
        }

        public static NativeVideoCapabilities FromPointer(IntPtr pointer)
        {
            return pointer == IntPtr.Zero ? null : new NativeVideoCapabilities(pointer);
        }
    }
}
