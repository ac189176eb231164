// Stand-in for the Windows Mobile platform assembly Microsoft.WindowsMobile.Status, which only a
// device's operating system has. It keeps the device's values in memory; Store plays the device.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.Status
{
    /// <summary>
    /// The system properties that can be watched or read
    /// </summary>
    public enum SystemProperty
    {
        OwnerName,
        PhoneSignalStrength,
        LastSMSReceived,
        LastSMSSent
    }

    /// <summary>
    /// Handler of a property's change
    /// </summary>
    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

    /// <summary>
    /// The value a property changed to
    /// </summary>
    public class ChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the property's new value
        /// </summary>
        public ChangeEventArgs(object newValue)
        {
            this.NewValue = newValue;
        }

        /// <summary>
        /// The property's new value
        /// </summary>
        public object NewValue { get; private set; }
    }

    /// <summary>
    /// Watches one system property; its static properties read the device's current values
    /// </summary>
    public class SystemState : IDisposable
    {
        private static readonly Dictionary<SystemProperty, object> values = new Dictionary<SystemProperty, object>();
        private static event Action<SystemProperty, object> stored;

        /// <summary>
        /// Watches the given property until disposed
        /// </summary>
        public SystemState(SystemProperty property)
        {
            this.Property = property;
            stored += this.onstored;
        }

        /// <summary>
        /// Raised when the watched property's value changes
        /// </summary>
        public event ChangeEventHandler Changed;

        /// <summary>
        /// The watched property
        /// </summary>
        public SystemProperty Property { get; private set; }

        /// <summary>
        /// The watched property's current value, null until set
        /// </summary>
        public object CurrentValue
        {
            get { return read(this.Property); }
        }

        public static object OwnerName { get { return read(SystemProperty.OwnerName); } }
        public static object PhoneSignalStrength { get { return read(SystemProperty.PhoneSignalStrength); } }
        public static object LastSMSReceived { get { return read(SystemProperty.LastSMSReceived); } }
        public static object LastSMSSent { get { return read(SystemProperty.LastSMSSent); } }

        /// <summary>
        /// The device's side: sets a property's value and tells every undisposed watcher of it
        /// </summary>
        public static void Store(SystemProperty property, object value)
        {
            lock (values)
            {
                values[property] = value;
            }
            Action<SystemProperty, object> handlers = stored;
            if (handlers != null)
            {
                handlers(property, value);
            }
        }

        /// <summary>
        /// Ends this instance's notifications
        /// </summary>
        public void Dispose()
        {
            stored -= this.onstored;
        }

        private static object read(SystemProperty property)
        {
            object value;
            lock (values)
            {
                values.TryGetValue(property, out value);
            }
            return value;
        }

        private void onstored(SystemProperty property, object value)
        {
            ChangeEventHandler handler = this.Changed;
            if (property == this.Property && handler != null)
            {
                handler(this, new ChangeEventArgs(value));
            }
        }
    }
}
