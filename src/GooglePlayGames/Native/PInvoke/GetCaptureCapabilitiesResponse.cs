/*
 * Wraps a native pointer to a video capture-capabilities response. It reads the status and
 * capabilities through VideoManager calls and frees the native object through the base class's
 * dispose path.
 */
using System;
using System.Runtime.InteropServices;
using GooglePlayGames.Native.Cwrapper;
namespace GooglePlayGames.Native.PInvoke
{
		internal class GetCaptureCapabilitiesResponse : BaseReferenceHolder
		{
				internal GetCaptureCapabilitiesResponse (System.IntPtr selfPointer) :
						base (selfPointer)
				{
				}

				protected override void CallDispose(System.Runtime.InteropServices.HandleRef selfPointer)
				{
						VideoManager.VideoManager_GetCaptureCapabilitiesResponse_Dispose(SelfPtr());
				}

				internal CommonErrorStatus.ResponseStatus GetStatus()
				{
						return VideoManager.VideoManager_GetCaptureCapabilitiesResponse_GetStatus(SelfPtr());
				}

				internal bool RequestSucceeded ()
				{
						// Success is any status whose value is above zero; zero and negative
						// statuses count as failures.
						return GetStatus() > 0;
				}

				internal NativeVideoCapabilities GetData ()
				{
						return NativeVideoCapabilities.FromPointer (
								VideoManager.VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(
										SelfPtr()));
				}

				internal static GetCaptureCapabilitiesResponse FromPointer (IntPtr pointer)
				{
						// A zero native pointer gives null rather than a wrapper, so callers must
						// check the result.
						if (pointer.Equals (IntPtr.Zero))
						{
								return null;
						}
						return new GetCaptureCapabilitiesResponse (pointer);
				}
		}
}
