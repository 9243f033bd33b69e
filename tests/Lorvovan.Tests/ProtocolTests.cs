/*
 * Fixes the byte layout of drone frames. ToTransferDataBlock writes the DataType byte first and
 * then the fields, with multi-byte values in little-endian order. parse takes a body without the
 * type byte and returns null unless the body is exactly the type's size.
 */
using Core.Lorvovan.Firmware;
using Core.Lorvovan.Protocol;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Drone frames as the app sends them and as it parses what the drone sends back.
    /// </summary>
    public class ProtocolTests
    {
        [Fact]
        public void ControlFrameIsTypeThenRollPitchYawThrottle()
        {
            Control control = new Control { roll = -1, pitch = 20, yaw = -128, throttle = 127 };

            // Type byte 0x10 is Control; signed values are written as two's-complement bytes: -1
            // as 0xFF, -128 as 0x80, 127 as 0x7F.
            Assert.Equal(new byte[] { 0x10, 0xFF, 20, 0x80, 0x7F }, control.ToTransferDataBlock());
        }

        [Fact]
        public void LedEventCommandFrameCarriesLedEventThenCommand()
        {
            LedEventCommand landing = new LedEventCommand();
            landing.ledEvent.ledEvent = Light.Mode.ArmHold;
            landing.ledEvent.color = Light.Colors.Red;
            landing.ledEvent.interval = 3;
            landing.ledEvent.repeat = 2;
            landing.command.commandType = CommandType.FlightEvent;
            landing.command.option = (byte)FlightEvent.Landing;

            // Type 0x28, then the LED event's four bytes (mode, colour, interval, repeat), then
            // the command type and its option; 7 here is the value of FlightEvent.Landing.
            Assert.Equal(
                new byte[] { 0x28, (byte)Light.Mode.ArmHold, 114, 3, 2, (byte)CommandType.FlightEvent, 7 },
                landing.ToTransferDataBlock());
        }

        [Fact]
        public void UpdateLookupTargetFrameIsTypeThenLittleEndianDevice()
        {
            UpdateLookupTarget lookup = new UpdateLookupTarget { deviceType = Updater.DeviceType.LorvovanSub };

            // The device type takes four bytes, so LorvovanSub (2) becomes 2, 0, 0, 0. The round
            // trip uses ToArray, which is the body without the type byte that parse expects.
            Assert.Equal(new byte[] { 0x90, 2, 0, 0, 0 }, lookup.ToTransferDataBlock());
            Assert.Equal(Updater.DeviceType.LorvovanSub, UpdateLookupTarget.parse(lookup.ToArray()).deviceType);
        }

        [Fact]
        public void StateParsesSevenBytesInOrder()
        {
            // Bytes 1 and 5 are zero here and are not checked; byte 6 is the battery level.
            State state = State.parse(new byte[]
            {
                (byte)ModeLorvovan.Drive, 0, (byte)ModeFlight.Landing, (byte)ModeDrive.Drive,
                (byte)SensorOrientation.Normal, 0, 87
            });

            Assert.Equal(ModeLorvovan.Drive, state.modeLorvovan);
            Assert.Equal(ModeFlight.Landing, state.modeFlight);
            Assert.Equal(ModeDrive.Drive, state.modeDrive);
            Assert.Equal(SensorOrientation.Normal, state.sensorOrientation);
            Assert.Equal(87, state.battery);
        }

        [Fact]
        public void AckRoundTripsAndNamesTheAcknowledgedType()
        {
            Ack ack = new Ack { systemTime = 0x01020304, dataType = DataType.Control };

            // 0x01020304 is written low byte first as 4, 3, 2, 1, followed by the acknowledged
            // type.
            Assert.Equal(new byte[] { 0x02, 4, 3, 2, 1, 0x10 }, ack.ToTransferDataBlock());
            Ack parsed = Ack.parse(ack.ToArray());
            Assert.Equal(0x01020304u, parsed.systemTime);
            Assert.Equal(DataType.Control, parsed.dataType);
        }

        [Fact]
        public void UpdateInformationReadsDeviceAsFourBytes()
        {
            // Eleven bytes: the update mode, the device as four little-endian bytes (1 is
            // LorvovanMain), the image type, the version low byte first (0x34, 0x12 gives 0x1234),
            // then year, month and day.
            UpdateInformation info = UpdateInformation.parse(new byte[]
            {
                (byte)ModeUpdate.Complete, 1, 0, 0, 0, (byte)Updater.ImageType.ImageB, 0x34, 0x12, 24, 12, 31
            });

            Assert.Equal(ModeUpdate.Complete, info.modeUpdate);
            Assert.Equal(Updater.DeviceType.LorvovanMain, info.deviceType);
            Assert.Equal(Updater.ImageType.ImageB, info.imageType);
            Assert.Equal(0x1234, info.imageVersion);
            Assert.Equal(new byte[] { 24, 12, 31 }, new[] { info.year, info.month, info.day });
        }

        [Fact]
        public void IrMessageRoundTripsThroughItsFrame()
        {
            IrMessage hit = new IrMessage { direction = Direction.Left, irData = 0xA1B2C3D4 };
            byte[] frame = hit.ToTransferDataBlock();

            Assert.Equal(new byte[] { 0x40, (byte)Direction.Left, 0xD4, 0xC3, 0xB2, 0xA1 }, frame);
            // The range frame[1..] drops the type byte before the body is parsed.
            IrMessage parsed = IrMessage.parse(frame[1..]);
            Assert.Equal(Direction.Left, parsed.direction);
            Assert.Equal(0xA1B2C3D4u, parsed.irData);
        }

        [Theory]
        [InlineData(-1)]
        [InlineData(1)]
        public void ReceivedBodiesOfAnotherLengthAreRefused(int delta)
        {
            // A body one byte too short or one byte too long is refused, whichever type is parsed.
            Assert.Null(State.parse(new byte[State.size + delta]));
            Assert.Null(Ack.parse(new byte[Ack.size + delta]));
            Assert.Null(UpdateInformation.parse(new byte[UpdateInformation.size + delta]));
            Assert.Null(IrMessage.parse(new byte[IrMessage.size + delta]));
        }
    }
}
