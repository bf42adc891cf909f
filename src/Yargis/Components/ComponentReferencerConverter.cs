/*
 * Lets TypeDescriptor-based editors such as property grids turn a typed component name into a
 * ComponentReferencer and show a referencer as text. Strings and name-only IEntityComponent
 * referencers both become a new referencer of the edited property's own component type. That
 * referencer is built from the name alone, so it looks up the component against an owner later.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Yargis.Components
{
    /// <summary>
    /// Converts component referencers to and from the name of the component they reference.
    /// </summary>
    public class ComponentReferencerConverter : TypeConverter
    {
        public ComponentReferencerConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            if (sourceType == typeof(ComponentReferencer<>))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // This needs a context whose PropertyDescriptor has a generic property type, because
            // its first type argument picks the referencer to build. For a
            // ComponentReferencer<WorldComponent> property and the text "World", this yields new
            // ComponentReferencer<WorldComponent>("World").
            if (value is string)
            {
                Type propertyType = context.PropertyDescriptor.PropertyType;
                Type componentType = propertyType.GetGenericArguments()[0];
                Type referencerType = typeof(ComponentReferencer<>).MakeGenericType(new Type[] { componentType });
                return Activator.CreateInstance(referencerType, new object[] { value.ToString() });
            }

            // Only the name carries over; the new referencer finds its component again later
            // through its own owner.
            if (value is ComponentReferencer<IEntityComponent>)
            {
                Type propertyType = context.PropertyDescriptor.PropertyType;
                Type componentType = propertyType.GetGenericArguments()[0];
                Type referencerType = typeof(ComponentReferencer<>).MakeGenericType(new Type[] { componentType });
                return referencerType.GetConstructor(new Type[] { typeof(string) }).Invoke(new object[] { (value as ComponentReferencer<IEntityComponent>).Name });
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A null referencer shows as an empty string. Otherwise ToString is used, which
                // for referencers returns the referenced Name.
                if (value == null)
                    return string.Empty;

                return value.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
