// Stand-in for SlimDX.Direct3D9's ResultCode and Direct3D9Exception (SlimDX is not served): the
// result codes SpectrumPC's code compares against, and the exception a failed call raises.
using System;

namespace SlimDX.Direct3D9 {

    /// <summary>
    /// Result codes of Direct3D 9 calls.
    /// </summary>
    public static class ResultCode {
        /// <summary>
        /// S_OK.
        /// </summary>
        public static Result Success {
            get { return new Result(0); }
        }

        /// <summary>
        /// D3DERR_DEVICENOTRESET: the device was lost and can be reset now.
        /// </summary>
        public static Result DeviceNotReset {
            get { return new Result(unchecked((int)0x88760869)); }
        }

        /// <summary>
        /// E_FAIL.
        /// </summary>
        public static Result Failure {
            get { return new Result(unchecked((int)0x80004005)); }
        }
    }

    /// <summary>
    /// Raised when a Direct3D 9 call fails.
    /// </summary>
    public class Direct3D9Exception : Exception {
        private readonly Result resultCode;

        public Direct3D9Exception(string message)
            : base(message) {
            resultCode = SlimDX.Direct3D9.ResultCode.Failure;
        }

        /// <summary>
        /// Gets the result code of the failed call.
        /// </summary>
        public Result ResultCode {
            get { return resultCode; }
        }
    }
}
