/*
 * Stores some device values, then watches PhoneSignalStrength by name through the wrapper and
 * prints each change, the current state, and three properties read by name, one of which is not a
 * real property.
 */
using System;
using Microsoft.WindowsMobile.Status;
using Device = Microsoft.WindowsMobile.Status.SystemState;

// The device's part, played through the stand-in.
Device.Store(SystemProperty.OwnerName, "Ann Example");
Device.Store(SystemProperty.PhoneSignalStrength, 60);
Device.Store(SystemProperty.LastSMSSent, DateTime.Now.AddHours(-1));

// The caller's part.
using (SystemState.SystemState state = new SystemState.SystemState("PhoneSignalStrength"))
{
    state.StateChanged += (sender, args) => Console.WriteLine("changed: " + state.NewState);
    // Only these two stores come after a wrapper exists and its handler is attached. The earlier
    // stores reach no watcher.
    Device.Store(SystemProperty.PhoneSignalStrength, 75);
    Device.Store(SystemProperty.PhoneSignalStrength, 90);
    Console.WriteLine("current: " + state.CurrentState + " of " + state.Property);
    Console.WriteLine("OwnerName: " + state.GetState("OwnerName"));
    Console.WriteLine("LastSMSSent: " + state.GetState("LastSMSSent"));
    Console.WriteLine("NoSuchProperty: " + state.GetState("NoSuchProperty"));
}
