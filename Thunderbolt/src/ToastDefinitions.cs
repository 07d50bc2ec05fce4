/*
 * Defines the status codes exchanged with the toast helper process, grouped in hundreds by stage,
 * and decides which exit codes count as the toast being activated.
 */
namespace Thunderbolt
{
  static class ToastDefinitions
  {
    public static bool WasToastActivated(int result)
    {
      // Accepts 0 (Ok) or ToastActivated, which counts up from ToastOk = 200 to 211.
      return ((result == (int)TPStatus.ToastActivated) || (result == (int)TPStatus.Ok));
    }

    public enum TPStatus
    {
      Ok = 0,
      ErrGeneral = 99,

      StageLaunching = 0,
      LaunchingOk = 0,
      LaunchingErrBadAction,
      LaunchingErrNoResponse,
      LaunchingErrGeneral = 99,
      StageProxy = 100,
      ProxyErrGeneral = 199,
      StageToast = 200,
      ToastOk = 200,
      ToastErrData,
      ToastErrSending,
      ToastSent,
      ToastSentError,
      ToastSentFailed,
      ToastSentOk,
      ToastResponseFirst,
      ToastApplicationHidden,
      ToastUserCancelled,
      ToastTimedOut,
      ToastActivated,
      ToastResponseLast,
      ToastErrGeneral = 299,
    };
  } ;
}
