using System;
using System.Runtime.InteropServices;
using System.Threading;
using PRIRONOR.Spectra.OperatingSystemInterface;
using Xunit;

namespace PRIRONOR.Spectra.Tests
{
    public class FtdiGpioTests
    {
        private const string Serial = "FT4SPEC1";
        private readonly IGpioControlService _service = OperatingSystemServicesLocator.Current.GetInstance<IGpioControlService>();

        private IDynamicGpioControl Request(string serial, int pin, int size)
        {
            return _service.RequestGpioControl("FTDI", 0x0403, 0x6015, serial, pin, size);
        }

        [Fact]
        public void PinsOfTheChipAreWrittenReadBackAndWaitedOn()
        {
            IDynamicGpioControl output = Request(Serial, 3, 2);
            IDynamicGpioControl input = Request(Serial, 3, 2);
            Assert.True(output.Connected);
            Assert.False(Request("NO-SUCH-CHIP", 1, 1).Connected);

            output.ToOutput();
            output.Value = 2;
            Assert.Equal(GpioType.OutIn, input.Type);
            Assert.Equal(2, input.Value);
            Assert.Equal(0, Request(Serial, 1, 2).Value);

            input.InputMask = InputEvent.BothEdges;
            Assert.Equal(InputEvent.RisingEdge, WaitWhile(input, () => output.Value = 3));
            Assert.Equal(InputEvent.FallingEdge, WaitWhile(input, () => output.Value = 1));

            input.InputMask = InputEvent.RisingEdge;
            Assert.Equal(InputEvent.None, WaitWhile(input, () => input.InputMask = InputEvent.None));

            output.ToInput();
            Assert.Equal(GpioType.InOut, input.Type);
        }

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateMutex(IntPtr attributes, bool initialOwner, string name);

        [DllImport("coredll.dll")]
        private static extern int WaitForSingleObject(IntPtr handle, int milliseconds);

        [DllImport("coredll.dll")]
        private static extern bool ReleaseMutex(IntPtr handle);

        [Fact]
        public void WritesOfTwoControlsWaitingForTheChipAreBothKept()
        {
            IDynamicGpioControl first = Request(Serial, 1, 1);
            IDynamicGpioControl second = Request(Serial, 2, 1);
            first.ToOutput();
            second.ToOutput();
            first.Value = 0;
            second.Value = 0;

            // Another program holds the chip's mutex while both controls write.
            IntPtr mutex = CreateMutex(IntPtr.Zero, false, "FtdiMutexObject");
            Assert.Equal(0, WaitForSingleObject(mutex, -1));
            var writers = new[] { new Thread(() => first.Value = 1), new Thread(() => second.Value = 1) };
            foreach (Thread writer in writers)
            {
                writer.Start();
            }
            Thread.Sleep(200);
            ReleaseMutex(mutex);
            foreach (Thread writer in writers)
            {
                Assert.True(writer.Join(5000));
            }

            int firstValue = first.Value, secondValue = second.Value;
            first.ToInput();
            second.ToInput();
            Assert.Equal(1, firstValue);
            Assert.Equal(1, secondValue);
        }

        private static InputEvent WaitWhile(IGpioControl control, Action change)
        {
            InputEvent result = InputEvent.BothEdges;
            var waiter = new Thread(() => result = control.WaitInputEvent());
            waiter.Start();
            Thread.Sleep(200);
            change();
            Assert.True(waiter.Join(5000));
            return result;
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(2, 0)]
        [InlineData(3, 3)]
        public void PinRangeOutsideOneToFourThrows(int pin, int size)
        {
            Assert.Throws<FtdiException>(() => Request(Serial, pin, size));
        }
    }
}
