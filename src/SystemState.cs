using System;
using System.Collections.Generic;
using Microsoft.WindowsMobile.Status;
using System.Reflection;
using System.Drawing;

namespace SystemState
{
    public class SystemState : IDisposable
    {
        private Microsoft.WindowsMobile.Status.SystemState st;
        private EventHandler stateChangedHandler;
        private object[] eventObject;
        private object newvalue;
        /// <summary>
        /// StateChanged event handler
        /// </summary>
        public event EventHandler StateChanged
        {
            // Synchronized makes add and remove lock on this instance, so concurrent subscriptions
            // do not lose handlers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                stateChangedHandler = (EventHandler)Delegate.Combine(stateChangedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                stateChangedHandler = (EventHandler)Delegate.Remove(stateChangedHandler, value);
            }
        }
        /// <summary>
        /// Current system state as a string
        /// </summary>
        public string CurrentState
        {
            get { return this.valuehelper(this.st.CurrentValue); }
        }
        /// <summary>
        /// Current system state when event was triggered as a string
        /// </summary>
        public string NewState
        {
            get 
            { 
                return this.valuehelper(this.newvalue); 
            }
        }

        public object CurrentValue
        {
            get { return this.st.CurrentValue; }
        }
        public object NewValue
        {
            get { return this.newvalue; }
        }
        /// <summary>
        /// Constructor that takes the requested system property to get the state of
        /// </summary>
        /// <param name="systemproperty">The system property you need the system state of</param>
        public SystemState(string systemproperty)
        {
            // Name match ignores case; an unknown or empty name throws from Enum.Parse before any
            // handler is attached.
            this.st = new Microsoft.WindowsMobile.Status.SystemState((SystemProperty)Enum.Parse(typeof(SystemProperty), systemproperty, true));
            this.eventObject = new object[] {this, "StateChanged"};
            this.st.Changed += new ChangeEventHandler(this.statechangedevent);
        }

        private void statechangedevent(object sender, ChangeEventArgs args)
        {
            // Stored before handlers run so NewValue and NewState reflect this change while they
            // execute; a later change overwrites it.
            this.newvalue = args.NewValue;
            if (this.stateChangedHandler != null)
            {
                // Sender is an array of this wrapper and the event name rather than this object,
                // and args are always null; handlers must read NewValue or NewState instead.
                this.stateChangedHandler(this.eventObject, null);
            }
        }

        private string propertyhelper(object pvalue)
        { 
              if(pvalue == null)
                   {
                       return "";
                   }
            if(pvalue.GetType() == typeof(Color))
            {
                // Colours become "R<r>,G<g>,B<b>", e.g. pure red gives "R255,G0,B0"; alpha is
                // dropped.
                return "R" + ((Color)pvalue).R + ",G" + ((Color)pvalue).G + ",B" + ((Color)pvalue).B;
            }
            else if( pvalue.GetType() == typeof(DateTime))
            {
                // Dates are returned as raw .NET ticks, not a formatted date.
                return ((DateTime)pvalue).Ticks.ToString();
            }
            else
            {
                return pvalue.ToString();
            }
        }

        // Format value to return to WIDE representation
        //
        private string valuehelper(object value)
        {
            // If value is null, return blank
            if (value == null)
            {
                return "";
            }
            //
            // Byte array?
            //
            if (value.GetType() == typeof(Byte[]))
            {
                //
                // Special handling for date-based state values
                //
                if (this.st.Property == SystemProperty.LastSMSReceived ||
                    this.st.Property == SystemProperty.LastSMSSent)
                {
                    // The byte array holds a Windows FILETIME as a little-endian 64-bit count;
                    // fewer than 8 bytes makes BitConverter throw ArgumentException.
                    Int64 filetimevalue = BitConverter.ToInt64((byte[])value, 0);
                    // Converted through local time and returned as .NET ticks, the same text form
                    // propertyhelper uses for DateTime values, so both paths give comparable
                    // numbers.
                    return DateTime.FromFileTime(filetimevalue).Ticks.ToString();
                }
            }            
            //
            // Return the object's custom string value...
            //
            return value.ToString();
        }
        /// <summary>
        /// Gets the value of a system property
        /// </summary>
        /// <param name="systemproperty">Name of a system property to retrieve a value from</param>
        /// <returns>Returns the value as a string, or Invalid, if the property requested isn't supported</returns>
        public string GetState(string systemproperty)
        {
            // Only public static properties of the platform SystemState class match, ignoring
            // case, so any property name can be read regardless of which property this instance
            // watches.
            PropertyInfo prop = this.st.GetType().GetProperty(systemproperty, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (prop != null)
            {
                // The instance argument is ignored for static properties; a property that throws
                // on read propagates to the caller.
                return this.propertyhelper(prop.GetValue(this.st, null));
            }
            else
            {
                // Unknown names give the literal "Invalid", which cannot be told apart from a
                // property whose value text is "Invalid".
                return ("Invalid");
            }
        }
        /// <summary>
        /// Gets the object associated with the state give
        /// </summary>
        /// <param name="systemproperty">name of the system property</param>
        /// <returns>The object associated with the system state passed</returns>
        public object GetValue(string systemproperty)
        {
            PropertyInfo prop = this.st.GetType().GetProperty(systemproperty, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (prop != null)
            {
                return prop.GetValue(this.st, null);
            }
            else
            {
                // Null here means either an unknown name or a property whose value is null.
                return null;
            }
        }
        /// <summary>
        /// Gets the dll version
        /// </summary>
        public double DllVersion
        {
            get { return 1.0; }
        }
        /// <summary>
        /// Gets the system property in use
        /// </summary>
        public string Property
        {
            get
            {
                return this.st.Property.ToString();
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (this.st != null)
            {
                // Unhooked before disposal so no change arrives on a disposed wrapper; a second
                // Dispose repeats both calls.
                this.st.Changed -= new ChangeEventHandler(this.statechangedevent);
                this.st.Dispose();
            }
        }
    }
}
