/*
 * Checks that SystemWaitHandle.WaitAny rejects a null array, an empty array and an array holding a
 * null handle, each with its own argument exception type.
 */
using System;
using PRIRONOR.Spectra.OperatingSystemInterface;
using Xunit;

namespace PRIRONOR.Spectra.Tests
{
    public class WaitHandleTests
    {
        [Fact]
        public void WaitAnyRefusesBadArgumentsBeforeAnyNativeCall()
        {
            Assert.Throws<ArgumentNullException>(() => SystemWaitHandle.WaitAny(null));
            Assert.Throws<ArgumentOutOfRangeException>(() => SystemWaitHandle.WaitAny(new SystemWaitHandle[0]));
            Assert.Throws<ArgumentNullException>(() => SystemWaitHandle.WaitAny(new SystemWaitHandle[1]));
        }
    }
}
