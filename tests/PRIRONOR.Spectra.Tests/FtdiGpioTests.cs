/*
 * Drives pins of an FTDI chip, found by vendor 0x0403, product 0x6015 and serial, through dynamic
 * GPIO controls from IGpioControlService. Two controls on the same pins act as writer and reader.
 * Edges are waited on from a second thread.
 */
using System;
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
            // An unknown serial still returns a control, which reports Connected as false.
            Assert.False(Request("NO-SUCH-CHIP", 1, 1).Connected);

            output.ToOutput();
            output.Value = 2;
            Assert.Equal(GpioType.OutIn, input.Type);
            Assert.Equal(2, input.Value);
            // Writing 2 to the pair starting at pin 3 leaves the pair starting at pin 1 reading 0.
            Assert.Equal(0, Request(Serial, 1, 2).Value);

            input.InputMask = InputEvent.BothEdges;
            // Going from 2 to 3 sets one bit, a rising edge; going from 3 to 1 clears another bit,
            // a falling edge.
            Assert.Equal(InputEvent.RisingEdge, WaitWhile(input, () => output.Value = 3));
            Assert.Equal(InputEvent.FallingEdge, WaitWhile(input, () => output.Value = 1));

            input.InputMask = InputEvent.RisingEdge;
            // Setting the mask to None while a waiter blocks releases it with None.
            Assert.Equal(InputEvent.None, WaitWhile(input, () => input.InputMask = InputEvent.None));

            output.ToInput();
            Assert.Equal(GpioType.InOut, input.Type);
        }

        private static InputEvent WaitWhile(IGpioControl control, Action change)
        {
            // Starts at BothEdges, which is none of the expected results, so a waiter that never
            // stored a result fails the assertion.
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
            // Pin 0, pin 2 with size 0, and pins 3 to 5 all fall outside pins 1 to 4.
            Assert.Throws<FtdiException>(() => Request(Serial, pin, size));
        }
    }
}
