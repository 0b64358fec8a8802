/*
 * Callback type that reports the outcome of a share as a completed flag.
 */
namespace iOSNativeShare {
	public delegate void ShareHandler( bool completed );
}
