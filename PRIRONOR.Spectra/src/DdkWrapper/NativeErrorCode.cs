/*
 * Named integer error codes that native call results can be compared against instead of bare
 * numbers; Success is 0, and the list is not in numeric order.
 */
namespace PRIRONOR.Spectra.DdkWrapper {

    internal static class NativeErrorCode {
        public const int Success = 0;
        public const int OutOfMemory = 14;
        public const int NoMoreFiles = 18;
        public const int InsufficientBuffer = 122;
        public const int InvalidHandle = 6;
        public const int PipeNotConnected = 233;
        public const int WaitTimeout = 258;
        public const int NoMoreItems = 259;
        public const int Timeout = 1460;
        public const int NotSupported = 50;
        public const int AlreadyExists = 183;
    }
}
