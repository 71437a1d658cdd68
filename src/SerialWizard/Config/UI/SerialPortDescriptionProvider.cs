/*
 * Hides from the property grid each SerialPort property whose getter throws on the instance shown.
 * The provider wraps the default SerialPort provider, and each descriptor it hands out is a
 * WorkingProperties that reads every property of that instance once and keeps only those that
 * return.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Reflection;

namespace SerialWizard.Config.UI
{
    /// <summary>
    /// Leaves out the SerialPort properties whose getters throw, as those that Mono does not
    /// implement do, so that the property grid can show the port.
    /// </summary>
    class SerialPortDescriptionProvider : TypeDescriptionProvider
    {
        /// <summary>
        /// With the default provider as parent, base.GetTypeDescriptor yields the usual SerialPort
        /// descriptor for WorkingProperties to filter.
        /// </summary>
        public SerialPortDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(SerialPort)))
        {
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new WorkingProperties(base.GetTypeDescriptor(objectType, instance), instance);
        }

        private class WorkingProperties : CustomTypeDescriptor
        {
            private object instance_;

            public WorkingProperties(ICustomTypeDescriptor parent, object instance)
                : base(parent)
            {
                instance_ = instance;
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                List<PropertyDescriptor> working = new List<PropertyDescriptor>();
                foreach (PropertyDescriptor property in base.GetProperties(attributes))
                {
                    try
                    {
                        // Only TargetInvocationException drops the property; any other exception
                        // from a getter leaves GetProperties.
                        property.GetValue(instance_);
                        working.Add(property);
                    }
                    catch (TargetInvocationException)
                    {
                    }
                }
                return new PropertyDescriptorCollection(working.ToArray());
            }
        }
    }
}
