/*
 * Tests the name-based SystemState wrapper against the in-memory device store. They cover change
 * events, the text that CurrentState and GetState produce, the raw values from GetValue, rejection
 * of bad names, and silence after Dispose. The store's values persist between tests, so each test
 * writes every property it reads before reading it.
 */
using System;
using System.Drawing;
using Xunit;
using Device = Microsoft.WindowsMobile.Status.SystemState;
using Microsoft.WindowsMobile.Status;

namespace SystemState.Tests
{
    // One class, so the tests never run at once against the stand-in's shared store.
    public class SystemStateTests
    {
        [Fact]
        public void WatchedPropertyRaisesStateChangedWithItsNewValue()
        {
            // The name is given in lower case, yet Property is expected back with the enum's
            // spelling, so name matching ignores case.
            using (SystemState state = new SystemState("phonesignalstrength"))
            {
                object sender = null;
                EventArgs args = EventArgs.Empty;
                object newValue = null;
                string newState = null;
                state.StateChanged += (s, e) => { sender = s; args = e; newValue = state.NewValue; newState = state.NewState; };

                Device.Store(SystemProperty.PhoneSignalStrength, 73);

                // The sender is expected to be an object array holding the wrapper and the event
                // name, with null in place of EventArgs, rather than the usual sender and args
                // pair.
                Assert.Equal(new object[] { state, "StateChanged" }, (object[])sender);
                Assert.Null(args);
                Assert.Equal(73, newValue);
                Assert.Equal("73", newState);
                Assert.Equal("73", state.CurrentState);
                Assert.Equal("PhoneSignalStrength", state.Property);
            }
        }

        [Fact]
        public void CurrentStateReadsSmsTimesAsTicks()
        {
            long filetime = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc).ToFileTimeUtc();
            // The eight bytes of a UTC file time are expected to read back as the tick count of
            // that instant after FromFileTime converts it to local time. A two-byte array is
            // expected to fall back to its type name, and null to an empty string.
            Device.Store(SystemProperty.LastSMSReceived, BitConverter.GetBytes(filetime));
            Device.Store(SystemProperty.OwnerName, new byte[] { 1, 2 });
            Device.Store(SystemProperty.LastSMSSent, null);

            using (SystemState received = new SystemState("LastSMSReceived"))
            using (SystemState owner = new SystemState("OwnerName"))
            using (SystemState sent = new SystemState("LastSMSSent"))
            {
                Assert.Equal(DateTime.FromFileTime(filetime).Ticks.ToString(), received.CurrentState);
                Assert.Equal("System.Byte[]", owner.CurrentState);
                Assert.Equal("", sent.CurrentState);
            }
        }

        [Fact]
        public void GetStateAndGetValueReadAnyPropertyByName()
        {
            DateTime when = new DateTime(2025, 1, 2, 3, 4, 5);
            // Alpha 128 is expected to be dropped from the text, giving "R255,G0,B0".
            Device.Store(SystemProperty.OwnerName, Color.FromArgb(128, 255, 0, 0));
            Device.Store(SystemProperty.LastSMSSent, when);
            Device.Store(SystemProperty.LastSMSReceived, null);
            Device.Store(SystemProperty.PhoneSignalStrength, 42);

            using (SystemState state = new SystemState("OwnerName"))
            {
                Assert.Equal("R255,G0,B0", state.GetState("ownername"));
                Assert.Equal(when.Ticks.ToString(), state.GetState("LASTSMSSENT"));
                Assert.Equal("", state.GetState("LastSMSReceived"));
                Assert.Equal("42", state.GetState("PhoneSignalStrength"));
                // An unknown name gives "Invalid" here and null from GetValue, while the
                // constructor below throws for the same name.
                Assert.Equal("Invalid", state.GetState("NoSuchProperty"));
                Assert.Equal(when, state.GetValue("lastsmssent"));
                Assert.Null(state.GetValue("NoSuchProperty"));
            }
        }

        [Fact]
        public void UnknownOrEmptyPropertyNameThrows()
        {
            Assert.Throws<ArgumentException>(() => new SystemState("NoSuchProperty"));
            Assert.Throws<ArgumentException>(() => new SystemState(""));
        }

        [Fact]
        public void DisposedWrapperHearsNoMoreChanges()
        {
            SystemState state = new SystemState("OwnerName");
            int raised = 0;
            state.StateChanged += (s, e) => raised++;
            // Dispose comes before the store, so the handler must never run and the count stays at
            // zero.
            state.Dispose();

            Device.Store(SystemProperty.OwnerName, "Ann");

            Assert.Equal(0, raised);
        }
    }
}
