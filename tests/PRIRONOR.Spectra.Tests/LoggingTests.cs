/*
 * Checks LogTargetManager in three ways. Its default factory writes "type LEVEL - message" to
 * Trace. A replaced factory serves later GetLogger calls. A null factory is refused. The
 * process-wide factory and the added Trace listener are restored in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRONOR.Spectra.OperatingSystemInterface;
using Xunit;

namespace PRIRONOR.Spectra.Tests
{
    /// <summary>
    /// Tests in the "Log targets" collection run one at a time, because they swap the process-wide
    /// factory.
    /// </summary>
    [Collection("Log targets")]
    public class LoggingTests
    {
        private class RecordingTarget : ILogTarget
        {
            public string Last;
            public void Error(string message) { Last = "E:" + message; }
            /// <summary>
            /// The exception is dropped; only the message is recorded.
            /// </summary>
            public void Error(string message, Exception exception) { Last = "E:" + message; }
            public void Info(string message) { Last = "I:" + message; }
        }

        private class RecordingFactory : ILogTargetFactory
        {
            public readonly RecordingTarget Target = new RecordingTarget();
            /// <summary>
            /// Every type gets the same target, so Last holds the most recent call.
            /// </summary>
            public ILogTarget GetLogger(Type type) { return Target; }
        }

        [Fact]
        public void TraceTargetWritesTypeLevelAndMessage_ReplacedFactoryIsUsed_NullIsRefused()
        {
            ILogTargetFactory original = LogTargetManager.Factory;
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            try
            {
                LogTargetManager.GetLogger(typeof(LoggingTests)).Info("hello");
                // Flushed before reading, so buffered trace text reaches the StringWriter.
                Trace.Flush();
                Assert.Contains("PRIRONOR.Spectra.Tests.LoggingTests INFO - hello", writer.ToString());

                var factory = new RecordingFactory();
                LogTargetManager.Factory = factory;
                LogTargetManager.GetLogger(typeof(LoggingTests)).Error("bad");
                Assert.Equal("E:bad", factory.Target.Last);

                Assert.Throws<ArgumentNullException>(() => LogTargetManager.Factory = null);
                // The refused assignment leaves the previous factory in place.
                Assert.Same(factory, LogTargetManager.Factory);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                LogTargetManager.Factory = original;
            }
        }
    }
}
